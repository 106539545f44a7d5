/*
 * Builds and fills a read-only grid of calculation points for the current scenario. initialize
 * subscribes to bus message 4099, and each such message runs fullUpdateTable. That method moves to
 * the UI thread, collects the scenario's calculation points, sorts them by Order, wraps each in a
 * PointDataRow and binds the rows. initializeColumns must run first, because it creates the fixed
 * columns with localized headers and captures the brushes that fullUpdateTable swaps. Column
 * visibility and color are chosen by matching header text against the methodic of the scenario's
 * calculation.
 */
using telrara.Buses;
using telrara.Objects;
using telrara.Views;
using rsk.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using rsk.Info;

namespace rsk.Views
{
    public abstract class CPointDataGridView : CDataGridView
    {
        /// <summary>
        /// Foreground of the Name column as it was created, captured in initializeColumns; it
        /// colors the time columns when the methodic is not BUILDINGS_F11.
        /// </summary>
        protected Brush _defaultBrush;
        /// <summary>
        /// Gray (127,127,127) brush put on the time columns under BUILDINGS_F11; like _defaultBrush
        /// it stays null until initializeColumns runs.
        /// </summary>
        protected Brush _disabledBrush;

        /// <summary>
        /// Base setup runs before the subscription, so a message can only trigger a refresh once
        /// the grid exists.
        /// </summary>
        public override void initialize()
        {
            base.initialize();

            MessageBus.subscribeToMessage(4099, onUpdateTableView);
        }

        /// <summary>
        /// The message payload is ignored; every message causes a full rebuild from the current
        /// object.
        /// </summary>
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

            // Bus messages may arrive off the UI thread; the method reschedules itself on the
            // grid's dispatcher and returns, so grid access happens only on the UI thread. The
            // rescheduled run calls base.fullUpdateTable again.
            if (!_dataGrid.Dispatcher.CheckAccess())
            {
                _dataGrid.Dispatcher.BeginInvoke(new Action(fullUpdateTable));
                return;
            }

            // Clearing first leaves the grid empty whenever one of the early returns below fires,
            // e.g. when the current object is not a scenario.
            _dataGrid.ItemsSource = null;

            IObject currentObject = getCurrentObject();

            if (currentObject == null)
            {
                return;
            }

            IScenario scenario = currentObject.getObjectCast<IScenario>();

            if (scenario == null)
            {
                return;
            }

            List<ICalculationPoint> calcPoints = new List<ICalculationPoint>();
            scenario.getAllChildsCast(calcPoints);

            // Ascending by Order; List.Sort is not stable, so points with equal Order can come out
            // in any order.
            calcPoints.Sort((x, y) => x.Order.CompareTo(y.Order));

            // Rows are bound before the calculation check, so a scenario without an ICalculation
            // still shows its points while the columns keep their previous visibility and colors.
            _dataGrid.ItemsSource = convertToRowsData(calcPoints);

            ICalculation calc = scenario.getObjectCast<ICalculation>();

            if (calc == null)
            {
                return;
            }

            CalculationMethodic methodic = calc.getCalculationMethodic();
            Brush mainBrush = methodic == CalculationMethodic.BUILDINGS_F11 ? _disabledBrush : _defaultBrush;

            // Columns are recognized by header text, so these checks must stay in step with the
            // headers built in initializeColumns. Headers that carry a ", unit" suffix are matched
            // with StartsWith, and the bare headers are matched with equality.
            for (int colIndex = 0; colIndex < _dataGrid.Columns.Count; colIndex++)
            {
                var columnObj = _dataGrid.Columns[colIndex];
                
                DataGridTextColumn column = columnObj as DataGridTextColumn;

                if (column == null) continue;

                string headerName = column.Header as string;

                if (string.IsNullOrWhiteSpace(headerName))
                    continue;

                var isF11 = methodic == CalculationMethodic.BUILDINGS_F11;

                // Ni and Nineev appear only under BUILDINGS_F11. Hidden still reserves the
                // column's space in WPF, unlike Collapsed.
                if (headerName == LocalizerBus.getL("Ni"))
                {
                    column.Visibility = isF11 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                    continue;
                }

                if (headerName == LocalizerBus.getL("Nineev"))
                {
                    column.Visibility = isF11 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                    continue;
                }
                // Tsk, Pe and Enj are the opposite case: they are hidden under BUILDINGS_F11 and
                // shown otherwise.
                if (headerName.StartsWith(LocalizerBus.getL("Tsk")))
                {
                    column.Visibility = isF11 ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
                    continue;
                }
                if (headerName == LocalizerBus.getL("Pe") || headerName == LocalizerBus.getL("Enj"))
                {
                    column.Visibility = isF11 ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
                    continue;
                }

                // The order of these checks matters. The header "0.8*" + Tbl + ", " + unit does
                // not start with Tbl, so it falls past this check and the Te and Tbl checks and is
                // caught by the "0.8*" check.
                if (headerName.StartsWith(LocalizerBus.getL("Tne")))
                {
                    column.Foreground = mainBrush;
                    continue;
                }
                if (headerName.StartsWith(LocalizerBus.getL("Te")))
                {
                    column.Foreground = mainBrush;
                    continue;
                }
                if (headerName.StartsWith(LocalizerBus.getL("Tbl")))
                {
                    column.Foreground = mainBrush;
                    continue;
                }
                if (headerName.StartsWith("0.8*" + LocalizerBus.getL("Tbl")))
                {
                    column.Foreground = mainBrush;
                    continue;
                }
                if (headerName.StartsWith(LocalizerBus.getL("Tsk")))
                {
                    column.Foreground = mainBrush;
                    continue;
                }
            }
        }
        
        /// <summary>
        /// Turning auto-generation off and clearing first means only these nine columns appear, in
        /// a fixed order: Name, Tne, Te, Tbl, 0.8*Tbl, Tsk, Ni, Nineev, Pe. Calling this again does
        /// not add duplicates.
        /// </summary>
        protected override void initializeColumns()
        {
            base.initializeColumns();

            _dataGrid.AutoGenerateColumns = false;
            _dataGrid.Columns.Clear();

            DataGridTextColumn colName = new DataGridTextColumn();
            colName.Header = LocalizerBus.getL("Name");
            colName.Binding = new Binding("Name");
            colName.MinWidth = 100;
            colName.IsReadOnly = true;

            _dataGrid.Columns.Add(colName);

            // Taken from the freshly built column, so _defaultBrush is the stock
            // DataGridTextColumn foreground that fullUpdateTable restores.
            _defaultBrush = colName.Foreground;
            _disabledBrush = new SolidColorBrush(Color.FromRgb(127, 127, 127));
            
            DataGridTextColumn colTne = new DataGridTextColumn();
            colTne.Header = LocalizerBus.getL("Tne") + ", " + LocalizerBus.getL("MeasureUnitSeconds");
            colTne.Binding = new Binding("Tne");
            // IsTimeInMinutes is read each time a column is built, so changing the setting only
            // takes effect after the columns are rebuilt.
            if (ConfigBus.getParameter("IsTimeInMinutes", false))
            {
                colTne.Binding.StringFormat = "0.##";
            }
            else
            {
                colTne.Binding.StringFormat = "0.";
            }
            colTne.MinWidth = 50;
            colTne.IsReadOnly = true;

            _dataGrid.Columns.Add(colTne);

            DataGridTextColumn colTe = new DataGridTextColumn();
            colTe.Header = LocalizerBus.getL("Te") + ", " + LocalizerBus.getL("MeasureUnitSeconds");
            colTe.Binding = new Binding("Te");
            if (ConfigBus.getParameter("IsTimeInMinutes", false))
            {
                colTe.Binding.StringFormat = "0.##";
            }
            else
            {
                colTe.Binding.StringFormat = "0.";
            }
            colTe.MinWidth = 50;
            colTe.IsReadOnly = true;

            _dataGrid.Columns.Add(colTe);

            DataGridTextColumn colTbl = new DataGridTextColumn();
            colTbl.Header = LocalizerBus.getL("Tbl") + ", " + LocalizerBus.getL("MeasureUnitSeconds");
            colTbl.Binding = new Binding("Tbl");
            if (ConfigBus.getParameter("IsTimeInMinutes", false))
            {
                colTbl.Binding.StringFormat = "0.##";
            }
            else
            {
                colTbl.Binding.StringFormat = "0.";
            }
            colTbl.MinWidth = 50;
            colTbl.IsReadOnly = true;

            _dataGrid.Columns.Add(colTbl);

            DataGridTextColumn colTbl08 = new DataGridTextColumn();
            colTbl08.Header = "0.8*" + LocalizerBus.getL("Tbl") + ", " + LocalizerBus.getL("MeasureUnitSeconds");
            colTbl08.Binding = new Binding("Tbl08");
            if (ConfigBus.getParameter("IsTimeInMinutes", false))
            {
                colTbl08.Binding.StringFormat = "0.##";
            }
            else
            {
                colTbl08.Binding.StringFormat = "0.";
            }
            colTbl08.MinWidth = 50;
            colTbl08.IsReadOnly = true;

            _dataGrid.Columns.Add(colTbl08);

            DataGridTextColumn colTsk = new DataGridTextColumn();
            colTsk.Header = LocalizerBus.getL("Tsk") + ", " + LocalizerBus.getL("MeasureUnitSeconds");
            colTsk.Binding = new Binding("Tsk");
            if (ConfigBus.getParameter("IsTimeInMinutes", false))
            {
                colTsk.Binding.StringFormat = "0.##";
            }
            else
            {
                colTsk.Binding.StringFormat = "0.";
            }
            colTsk.MinWidth = 50;
            colTsk.IsReadOnly = true;

            _dataGrid.Columns.Add(colTsk);

            DataGridTextColumn colNi = new DataGridTextColumn();
            colNi.Header = LocalizerBus.getL("Ni");
            colNi.Binding = new Binding("Ni");
            colNi.Binding.StringFormat = "0.###";
            colNi.MinWidth = 50;
            colNi.IsReadOnly = true;

            _dataGrid.Columns.Add(colNi);


            DataGridTextColumn colNineev = new DataGridTextColumn();
            colNineev.Header = LocalizerBus.getL("Nineev");
            colNineev.Binding = new Binding("Nineev");
            colNineev.Binding.StringFormat = "0.###";
            colNineev.MinWidth = 50;
            colNineev.IsReadOnly = true;

            _dataGrid.Columns.Add(colNineev);

            DataGridTextColumn colPe = new DataGridTextColumn();
            colPe.Header = LocalizerBus.getL("Pe");
            colPe.Binding = new Binding("Pe");
            colPe.Binding.StringFormat = "0.###";
            colPe.MinWidth = 50;
            colPe.IsReadOnly = true;

            _dataGrid.Columns.Add(colPe);
        }

        /// <summary>
        /// Produces one PointDataRow per point in the same order; an empty list gives an empty
        /// result.
        /// </summary>
        protected List<PointDataRow> convertToRowsData(List<ICalculationPoint> points)
        {
            List<PointDataRow> rows = new List<PointDataRow>();

            for (int rowIndex = 0; rowIndex < points.Count; rowIndex++)
            {
                PointDataRow row = new PointDataRow(points[rowIndex]);

                rows.Add(row);
            }

            return rows;
        }
    }
}
