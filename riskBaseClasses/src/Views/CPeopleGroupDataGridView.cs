/*
 * Fills a data grid with one row per room of the calculation that the selected people group
 * belongs to. Each row pairs a room with that room's distribution for the group. fullUpdateTable
 * runs on UPDATE_TABLE_VIEWS but does nothing while setControlsVisible has last reported the
 * controls hidden. It sorts the rooms and builds rows through convertToRowsData, and those rows
 * bind to the read-only and editable columns set up in initializeColumns.
 */
using telrara.Buses;
using telrara.Objects;
using telrara.Views;
using rsk.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace rsk.Views
{
    public abstract class CPeopleGroupDataGridView : CDataGridView
    {
        /// <summary>
        /// Set only by setControlsVisible, and false until the view is first shown, so earlier
        /// updates are skipped entirely, including the base refresh.
        /// </summary>
        private bool _is_visible;

        public override void initialize()
        {
            base.initialize();
            MessageBus.subscribeToMessage(MessageNames.UPDATE_TABLE_VIEWS, onUpdateTableView);
        }
        private void onUpdateTableView(object args)
        {
            this.fullUpdateTable();
        }
        protected override void fullUpdateTable()
        {
            if (!_is_visible) return;
            base.fullUpdateTable();
            if (_dataGrid == null)
                return;
            // Off the UI thread, the whole method is queued with BeginInvoke and run again there,
            // so it returns before the grid is refilled.
            if (!_dataGrid.Dispatcher.CheckAccess())
            {
                _dataGrid.Dispatcher.BeginInvoke(new Action(fullUpdateTable));
                return;
            }
            // The grid is emptied first, so every early return below leaves it blank instead of
            // still showing rows from an earlier selection.
            _dataGrid.ItemsSource = null;
            IObject obj = getCurrentObject();
            if (obj == null)
                return;
            IPeopleGroup peopleGroup = obj as IPeopleGroup;
            if (peopleGroup == null)
                return;
            ICalculation calc = obj.getObjectCast<ICalculation>();
            if (calc == null)
                return;
            List<IRoom> rooms = new List<IRoom>();
            calc.getAllChildsCast(rooms);
            // Rooms are ordered by Order, with ties broken by name. For example, (2,"A"), (1,"C"),
            // (1,"B") becomes (1,"B"), (1,"C"), (2,"A").
            rooms.Sort((x, y) =>
            {
                if (x.Order == y.Order)
                    return x.getName().CompareTo(y.getName());
                return x.Order.CompareTo(y.Order);
            });
            _dataGrid.ItemsSource = convertToRowsData(rooms, peopleGroup);
        }
        protected override void initializeColumns()
        {
            base.initializeColumns();
            this._dataGrid.AutoGenerateColumns = false;
            this._dataGrid.Columns.Clear();
            //создание столбцов
            List<DataGridTextColumn> addColumns = new List<DataGridTextColumn>();
            //Name
            DataGridTextColumn columnName = new DataGridTextColumn();
            addColumns.Add(columnName);
            columnName.Header = LocalizerBus.getL("Name");
            columnName.Binding = new Binding("Name");
            columnName.MinWidth = 100;
            columnName.IsReadOnly = true;
            base.addColumnTooltip(columnName, LocalizerBus.getL("Name"));
            this._dataGrid.Columns.Add(columnName);

            //Pn
            DataGridTextColumn columnPn = new DataGridTextColumn();
            addColumns.Add(columnPn);
            columnPn.Header = LocalizerBus.getL("Pn");
            columnPn.Binding = new Binding("Pn");
            columnPn.MinWidth = 50;
            columnPn.IsReadOnly = true;
            base.addColumnTooltip(columnPn, LocalizerBus.getL("PnToolTip"));
            this._dataGrid.Columns.Add(columnPn);

            //Rm
            DataGridTextColumn columnRm = new DataGridTextColumn();
            addColumns.Add(columnRm);
            columnRm.Header = LocalizerBus.getL("Rm");
            columnRm.Binding = new Binding("Rm");
            columnRm.MinWidth = 50;
            columnRm.IsReadOnly = true;
            base.addColumnTooltip(columnRm, LocalizerBus.getL("RmToolTip"));
            this._dataGrid.Columns.Add(columnRm);

            //Probability q_n_m
            DataGridTextColumn columnProbabilityQnm = new DataGridTextColumn();
            addColumns.Add(columnProbabilityQnm);
            columnProbabilityQnm.Header = LocalizerBus.getL("L_Probability");
            columnProbabilityQnm.Binding = new Binding("Probability");
            columnProbabilityQnm.MinWidth = 50;
            base.addColumnTooltip(columnProbabilityQnm, LocalizerBus.getL("qnmToolTip"));
            this._dataGrid.Columns.Add(columnProbabilityQnm);


            // These three columns have no tooltip and are editable, because IsReadOnly keeps its
            // default of false.
            DataGridTextColumn columnHoursInDay = new DataGridTextColumn();
            addColumns.Add(columnHoursInDay);
            columnHoursInDay.Header = LocalizerBus.getL("Количество рабочих часов в день");
            columnHoursInDay.Binding = new Binding("HoursInDay");
            columnHoursInDay.MinWidth = 50;
            this._dataGrid.Columns.Add(columnHoursInDay);


            DataGridTextColumn columnDaysInYear = new DataGridTextColumn();
            addColumns.Add(columnDaysInYear);
            columnDaysInYear.Header = LocalizerBus.getL("Количество рабочих дней в году");
            columnDaysInYear.Binding = new Binding("DaysInYear");
            columnDaysInYear.MinWidth = 50;
            this._dataGrid.Columns.Add(columnDaysInYear);


            DataGridTextColumn columnHoursInYear = new DataGridTextColumn();
            addColumns.Add(columnHoursInYear);
            columnHoursInYear.Header = LocalizerBus.getL("Количество рабочих часов в год");
            columnHoursInYear.Binding = new Binding("HoursInYear");
            columnHoursInYear.MinWidth = 50;
            this._dataGrid.Columns.Add(columnHoursInYear);


            // Only the columns left with IsReadOnly false get italic bold text and the mouse-over
            // colour, marking the values the user can edit. Here those are Probability and the
            // three working-time columns.
            foreach (var c in addColumns)
            {
                if (c.IsReadOnly == false)   // не только на редактирование, но и на вывод результатов расчетов
                {
                    c.FontStyle = FontStyles.Italic;
                    c.FontWeight = FontWeights.Bold;
                    base.addColorOnMouseOver(c);
                }
            }
        }
        /// <summary>
        /// Builds one row per room, keeping the sorted room order.
        /// </summary>
        private List<RoomDataRow> convertToRowsData(List<IRoom> rooms, IPeopleGroup peopleGroup)
        {
            List<RoomDataRow> result = new List<RoomDataRow>();
            for (int i = 0; i < rooms.Count; i++)
            {
                var room = rooms[i];
                // The matching distribution is the child whose PeopleGroup is the same object as
                // the selected group; == on an interface compares references.
                var dist = room.getChildCast<IPeopleDistribution>(p => p.PeopleGroup == peopleGroup);
                RoomDataRow row = new RoomDataRow(room, dist);
                result.Add(row);
            }
            return result;
        }
        /// <summary>
        /// Records visibility before passing it on, so fullUpdateTable can skip work while the
        /// controls are hidden.
        /// </summary>
        protected override void setControlsVisible(bool isVisible)
        {
            _is_visible = isVisible;
            base.setControlsVisible(isVisible); 
        }
    }
}
