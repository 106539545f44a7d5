/*
 * Fills a data grid for the selected room with one row per scenario of its calculation. Each row
 * is built from the scenario and that scenario's entry for the room. On UPDATE_TABLE_VIEWS,
 * fullUpdateTable moves itself to the grid's dispatcher, clears the grid and rebuilds it from the
 * sorted scenarios. initializeColumns binds read-only columns to the row values, and the Dnj
 * column also takes its colour and tooltip from the two Dnj converters.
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
using System.Windows;
using rsk.Controls;

namespace rsk.Views
{
    public abstract class CRoomDataGridView : CDataGridView
    {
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
            base.fullUpdateTable();
            if (_dataGrid == null)
                return;
            // BeginInvoke queues the rerun on the grid's thread and returns at once, so the refill
            // happens later.
            if (!_dataGrid.Dispatcher.CheckAccess())
            {
                _dataGrid.Dispatcher.BeginInvoke(new Action(fullUpdateTable));
                return;
            }
            // The grid is cleared before any checks, so a selection without a room or calculation
            // leaves it empty.
            _dataGrid.ItemsSource = null;
            IObject obj = getCurrentObject();
            if (obj == null)
                return;
            // room and calc both come from getObjectCast on the same selected object; if either is
            // missing, no rows are shown.
            IRoom room = obj.getObjectCast<IRoom>();
            if (room == null)
                return;
            ICalculation calc = obj.getObjectCast<ICalculation>();
            if (calc == null)
                return;
            List<IScenario> scenarios = new List<IScenario>();
            calc.getAllChildsCast(scenarios);
            // Scenarios are ordered by Order, with ties broken by name, so scenarios with the same
            // Order appear alphabetically.
            scenarios.Sort((x, y) =>
            {
                if (x.Order == y.Order)
                    return x.getName().CompareTo(y.getName());
                return x.Order.CompareTo(y.Order);
            });
            _dataGrid.ItemsSource = convertToRowsData(scenarios, room);
        }
        protected override void initializeColumns()
        {
            base.initializeColumns();
            this._dataGrid.AutoGenerateColumns = false;
            this._dataGrid.Columns.Clear();
            //создание столбцов
            //Name
            DataGridTextColumn columnName = new DataGridTextColumn();
            columnName.Header = LocalizerBus.getL("Name");
            columnName.Binding = new Binding("Name");
            columnName.MinWidth = 100;
            columnName.IsReadOnly = true;
            base.addColumnTooltip(columnName, LocalizerBus.getL("Name"));
            this._dataGrid.Columns.Add(columnName);
            //Qj
            DataGridTextColumn columnQj = new DataGridTextColumn();
            columnQj.Header = LocalizerBus.getL("Qj");
            columnQj.Binding = new Binding("Qj");
            columnQj.MinWidth = 50;
            columnQj.IsReadOnly = true;
            base.addColumnTooltip(columnQj, LocalizerBus.getL("QjToolTip"));
            this._dataGrid.Columns.Add(columnQj);
            //Enj
            DataGridTextColumn columnEnj = new DataGridTextColumn();
            columnEnj.Header = LocalizerBus.getL("Enj");
            columnEnj.Binding = new Binding("Enj");
            columnEnj.MinWidth = 50;
            columnEnj.IsReadOnly = true;
            base.addColumnTooltip(columnEnj, LocalizerBus.getL("EnjToolTip"));
            this._dataGrid.Columns.Add(columnEnj);
           //Snj
            DataGridTextColumn columnSnj = new DataGridTextColumn();
            columnSnj.Header = LocalizerBus.getL("Snj");
            columnSnj.Binding = new Binding("Snj");
            columnSnj.MinWidth = 50;
            columnSnj.IsReadOnly = true;
            base.addColumnTooltip(columnSnj, LocalizerBus.getL("SnjToolTip"));
            this._dataGrid.Columns.Add(columnSnj);
            //Peij
            DataGridTextColumn columnPeij = new DataGridTextColumn();
            columnPeij.Header = LocalizerBus.getL("Peij");
            columnPeij.Binding = new Binding("Peij");
            columnPeij.MinWidth = 50;
            columnPeij.IsReadOnly = true;
            // Peij is bound and has a tooltip but starts collapsed, so it is not shown unless its
            // Visibility changes.
            columnPeij.Visibility = Visibility.Collapsed;
            base.addColumnTooltip(columnPeij, LocalizerBus.getL("PeijToolTip"));
            this._dataGrid.Columns.Add(columnPeij);
            //Dnj
            DataGridTextColumn columnDij = new DataGridTextColumn();
            columnDij.Header = LocalizerBus.getL("Dnj");
            columnDij.Binding = new Binding("Dnj");
            columnDij.MinWidth = 50;
            columnDij.IsReadOnly = true;
            base.addColumnTooltip(columnDij, LocalizerBus.getL("DnjToolTip"));
                // An existing cell style is kept and extended; a new one is made only when the
                // column has none.
                if (columnDij.CellStyle == null)
                    columnDij.CellStyle = new Style(typeof(DataGridCell));
                // Foreground and tooltip bind to the row's Room property rather than to Dnj,
                // because the converters read an IScenarioRoom from it. They compare its
                // DevicesWorkPosiibility with the room's base value: a match gives black text with
                // the tooltip Dnj, and anything else gives blue text with an explanatory note.
                columnDij.CellStyle.Setters.Add(new Setter(Control.ForegroundProperty, new Binding("Room") { Converter = new DnjValueColoredConverter() }));
                columnDij.CellStyle.Setters.Add(new Setter(Control.ToolTipProperty, new Binding("Room") { Converter = new DnjValueToolTipConverter() }));
                this._dataGrid.Columns.Add(columnDij);

            //Lnj
            DataGridTextColumn columnLij = new DataGridTextColumn();
            columnLij.Header = LocalizerBus.getL("Lnj");
            columnLij.Binding = new Binding("Lnj");
            columnLij.MinWidth = 50;
            columnLij.IsReadOnly = true;
            base.addColumnTooltip(columnLij, LocalizerBus.getL("LnjToolTip"));
            this._dataGrid.Columns.Add(columnLij);

            // This column's tooltip uses the localized ReportPotencialRisk text rather than a
            // PnToolTip key.
            DataGridTextColumn columnPn = new DataGridTextColumn();
            columnPn.Header = LocalizerBus.getL("Pn");
            columnPn.Binding = new Binding("Pn");
            columnPn.MinWidth = 50;
            columnPn.IsReadOnly = true;
            base.addColumnTooltip(columnPn, LocalizerBus.getL("ReportPotencialRisk"));
            _dataGrid.Columns.Add(columnPn);
        }
        private List<ScenarioRoomDataRow> convertToRowsData(List<IScenario> scenarios, IRoom room)
        {
            List<ScenarioRoomDataRow> result = new List<ScenarioRoomDataRow>();
            for (int i = 0; i < scenarios.Count; i++)
            {
                var scenario = scenarios[i];
                List<IScenarioRoom> scenarioRooms = new List<IScenarioRoom>();
                scenario.getAllChildsCast(scenarioRooms);
                // Each scenario gives exactly one row. If none of its scenario rooms is linked to
                // this room (a reference comparison), FirstOrDefault returns null and the row is
                // built with a null scenario room.
                var scenarioRoom = scenarioRooms.FirstOrDefault(r => r.LinkedRoom == room);
                ScenarioRoomDataRow row = new ScenarioRoomDataRow(scenario, scenarioRoom);
                result.Add(row);
            }
            return result;
        }
    }
}
