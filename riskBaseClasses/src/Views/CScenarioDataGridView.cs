/*
 * Lists the scenarios of the current calculation in a read-only grid, together with the composite
 * fire-door variants defined under it. On message 4099 it collects all scenario descendants and
 * sorts them. It then calls UpdateQ on each variant and builds the rows: plain scenarios first,
 * greyed when they belong to some variant, then one row per variant. After the rows are set, some
 * coefficient columns are shown or hidden according to the calculation methodic.
 * additionalVisibleCheck accepts only calculations using UNIVERSAL or BUILDINGS_F11.
 */
using telrara.Buses;
using telrara.Views;
using rsk.Controls;
using rsk.Info;
using rsk.Objects;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace rsk.Views
{
    public abstract class CScenarioDataGridView : CDataGridView
    {
        public override void initialize()
        {
            base.initialize();
            // Any 4099 message rebuilds the table, whatever its argument.
            MessageBus.subscribeToMessage(4099, onUpdateTableView);
        }

        private void onUpdateTableView(object args)
        {
            fullUpdateTable();
        }

        protected override void fullUpdateTable()
        {
            base.fullUpdateTable();

            if (_dataGrid == null)
            {
                return;
            }
            // Re-posted asynchronously to the grid's dispatcher when reached off the UI thread.
            if (!_dataGrid.Dispatcher.CheckAccess())
            {
                _dataGrid.Dispatcher.BeginInvoke(new Action(fullUpdateTable));
                return;
            }

            // Cleared before the checks, so an object that is not a calculation leaves an empty
            // grid.
            _dataGrid.ItemsSource = null;

            telrara.Objects.IObject cobj = getCurrentObject();
            if (cobj == null)
            {
                return;
            }

            ICalculation calc = cobj.getObjectCast<ICalculation>();
            if (calc == null)
            {
                return;
            }

            List<IScenario> scenarios = new List<IScenario>();

            calc.getAllChildsCast(scenarios);

            // Sorted by Order, with name as the tie-breaker. For example, B (Order 2), C (Order 1)
            // and A (Order 1) become A, C, B. Names are compared with string.CompareTo, which is
            // culture-sensitive.
            scenarios.Sort((x, y) => (x.Order == y.Order) ? x.getName().CompareTo(y.getName()) : x.Order.CompareTo(y.Order));

            //Просчитаем варианты
            List<IFireDoorsCompositeScenario> variants = new List<IFireDoorsCompositeScenario>();
            calc.getAllChildsCast(variants);

            List<IScenario> scenarios_in_variants = new List<IScenario>();

            foreach (IFireDoorsCompositeScenario variant in variants)
            {
                // Each variant is updated before its scenarios are read and before its row is
                // built later on.
                variant.UpdateQ();
                foreach (IScenario sc in variant.Scenarios)
                {
                    // A scenario shared by several variants is listed once. This list only decides
                    // which scenario rows are greyed.
                    if (!scenarios_in_variants.Contains(sc))
                    {
                        scenarios_in_variants.Add(sc);
                    }
                }
            }


            _dataGrid.ItemsSource = convertToRowsData(scenarios, scenarios_in_variants, variants);

            // Columns below are found by their localized header text, so this step relies on
            // initializeColumns using the same localization keys.
            CalculationMethodic am = calc.getCalculationMethodic();

            for (int i = 0; i < _dataGrid.Columns.Count; i++)
            {
                DataGridTextColumn col = _dataGrid.Columns[i] as DataGridTextColumn;
                if (col != null)
                {
                    // A null header is read as empty text, so ToString is never called on null.
                    string h = col.Header == null ? string.Empty : col.Header.ToString();
                    // Kfps
                    if (h == LocalizerBus.getL("Kfps"))
                    {
                        // Kfps, Kf, Kev and Psp appear only under BUILDINGS_F11. Hidden keeps a
                        // column's width in the layout, unlike Collapsed.
                        col.Visibility = (am == CalculationMethodic.BUILDINGS_F11) ? Visibility.Visible : Visibility.Hidden;
                    }
                    else
                    // Kf
                    if (h == LocalizerBus.getL("Kf"))
                    {
                        col.Visibility = (am == CalculationMethodic.BUILDINGS_F11) ? Visibility.Visible : Visibility.Hidden;
                    }
                    else
                    // Kev
                    if (h == LocalizerBus.getL("Kev"))
                    {
                        col.Visibility = (am == CalculationMethodic.BUILDINGS_F11) ? Visibility.Visible : Visibility.Hidden;
                    }
                    else
                    // Psp
                    if (h == LocalizerBus.getL("Psp"))
                    {
                        col.Visibility = (am == CalculationMethodic.BUILDINGS_F11) ? Visibility.Visible : Visibility.Hidden;
                    }
                    else
                    // Ppr
                    if (h == LocalizerBus.getL("Ppr"))
                    {
                        // Ppr and Kap appear only under UNIVERSAL. Under the two methodics that
                        // additionalVisibleCheck accepts, exactly one of the two groups is
                        // visible. Columns with any other header keep their visibility.
                        col.Visibility = (am == CalculationMethodic.UNIVERSAL) ? Visibility.Visible : Visibility.Hidden;
                    }
                    else
                    // Kap
                    if (h == LocalizerBus.getL("Kap"))
                    {
                        col.Visibility = (am == CalculationMethodic.UNIVERSAL) ? Visibility.Visible : Visibility.Hidden;
                    }


                }

            }

        }

        protected override void initializeColumns()
        {
            base.initializeColumns();

            // The column set is built by hand, so the old columns are cleared first.
            _dataGrid.AutoGenerateColumns = false;
            _dataGrid.Columns.Clear();

            DataGridTextColumn c = new DataGridTextColumn();
            c.Header = LocalizerBus.getL("Name");
            c.Binding = new Binding("Name");
            c.MinWidth = 100;
            c.IsReadOnly = true;
            _dataGrid.Columns.Add(c);

            c = new DataGridTextColumn();
            c.Header = LocalizerBus.getL("Qp");
            c.Binding = new Binding("Qp");
            c.MinWidth = 50;
            c.IsReadOnly = true;
            _dataGrid.Columns.Add(c);

            c = new DataGridTextColumn();
            c.Header = LocalizerBus.getL("Ppr");
            c.Binding = new Binding("Ppr");
            // "0.##" shows at most two decimals, so 0.1234 becomes "0.12". Pe below uses "0.###",
            // giving "0.123".
            c.Binding.StringFormat = "0.##";
            c.MinWidth = 50;
            c.IsReadOnly = true;
            _dataGrid.Columns.Add(c);

            c = new DataGridTextColumn();
            c.Header = LocalizerBus.getL("Kap");
            c.Binding = new Binding("Kap");
            c.MinWidth = 50;
            c.IsReadOnly = true;
            _dataGrid.Columns.Add(c);

            c = new DataGridTextColumn();
            c.Header = LocalizerBus.getL("Pe");
            c.Binding = new Binding("Pe");
            c.Binding.StringFormat = "0.###";
            c.MinWidth = 50;
            c.IsReadOnly = true;
            _dataGrid.Columns.Add(c);

            c = new DataGridTextColumn();
            c.Header = LocalizerBus.getL("Kobn");
            c.Binding = new Binding("Kobn");
            c.MinWidth = 50;
            c.IsReadOnly = true;
            _dataGrid.Columns.Add(c);

            c = new DataGridTextColumn();
            c.Header = LocalizerBus.getL("Ksoue");
            c.Binding = new Binding("Ksoue");
            c.MinWidth = 50;
            c.IsReadOnly = true;
            _dataGrid.Columns.Add(c);

            c = new DataGridTextColumn();
            c.Header = LocalizerBus.getL("Kpdz");
            c.Binding = new Binding("Kpdz");
            c.MinWidth = 50;
            c.IsReadOnly = true;
            _dataGrid.Columns.Add(c);

            c = new DataGridTextColumn();
            c.Header = LocalizerBus.getL("Kpz");
            c.Binding = new Binding("Kpz");
            c.MinWidth = 50;
            c.IsReadOnly = true;
            _dataGrid.Columns.Add(c);

            c = new DataGridTextColumn();
            c.Header = LocalizerBus.getL("Kfps");
            c.Binding = new Binding("Kfps");
            c.MinWidth = 50;
            c.IsReadOnly = true;
            _dataGrid.Columns.Add(c);

            c = new DataGridTextColumn();
            c.Header = LocalizerBus.getL("Kf");
            c.Binding = new Binding("Kf");
            c.MinWidth = 50;
            c.IsReadOnly = true;
            _dataGrid.Columns.Add(c);

            c = new DataGridTextColumn();
            c.Header = LocalizerBus.getL("Kev");
            c.Binding = new Binding("Kev");
            c.MinWidth = 50;
            c.IsReadOnly = true;
            _dataGrid.Columns.Add(c);

            c = new DataGridTextColumn();
            c.Header = LocalizerBus.getL("Psp");
            c.Binding = new Binding("Psp");
            c.MinWidth = 50;
            c.IsReadOnly = true;
            _dataGrid.Columns.Add(c);

            c = new DataGridTextColumn();
            // The header reads R but the text is bound to Q; the cell colour comes from Q_double.
            c.Header = LocalizerBus.getL("R");
            c.Binding = new Binding("Q");
            c.MinWidth = 50;
            c.IsReadOnly = true;

            c.CellStyle = new Style(typeof(DataGridCell));
            // The cell's foreground is bound to the row's Q_double through
            // QDoubleValueColoredConverter, so each cell's colour follows that numeric value
            // rather than the displayed Q text.
            c.CellStyle.Setters.Add(new Setter(DataGridCell.ForegroundProperty,
                                           new Binding("Q_double")
                                               {
                                                   Converter = new QDoubleValueColoredConverter()
                                               }));

            _dataGrid.Columns.Add(c);

            // A column with no header, also bound to Q_double; being collapsed, it takes no layout
            // space.
            c = new DataGridTextColumn();
            c.Binding = new Binding("Q_double");
            c.IsReadOnly = true;
            c.Visibility = Visibility.Collapsed;
            _dataGrid.Columns.Add(c);
        }

        /// <summary>
        /// Returns true only for an object that casts to a calculation using the UNIVERSAL or
        /// BUILDINGS_F11 methodic. Null objects and non-calculations give false.
        /// </summary>
        protected override bool additionalVisibleCheck(telrara.Objects.IObject obj)
        {
            if (obj == null)
            {
                return false;
            }

            ICalculation calc = obj.getObjectCast<ICalculation>();
            if (calc == null)
            {
                return false;
            }
            return ((calc.getCalculationMethodic() == CalculationMethodic.UNIVERSAL ||
                    calc.getCalculationMethodic() == CalculationMethodic.BUILDINGS_F11));

        }

        /// <summary>
        /// Scenario rows keep the sorted order and come before all variant rows, which follow in
        /// the order the variants were found. A greyed row is a scenario that belongs to at least
        /// one variant.
        /// </summary>
        private List<ScenarioDataRow> convertToRowsData(List<IScenario> scenarios, List<IScenario> grayed_scenarios, List<IFireDoorsCompositeScenario> variants)
        {
            List<ScenarioDataRow> rows = new List<ScenarioDataRow>();

            for (int i = 0; i < scenarios.Count; i++)
            {
                IScenario scenario = scenarios[i];
                ScenarioDataRow row = new ScenarioDataRow(scenario);
                // A null greyed list means no scenario row is greyed.
                if ((grayed_scenarios != null) && grayed_scenarios.Contains(scenario))
                {
                    row.IsGray = true;
                }
                rows.Add(row);
            }

            for (int i = 0; i < variants.Count; i++)
            {
                rows.Add(new ScenarioDataRow(variants[i]));
            }

            return rows;
        }

    }
}
