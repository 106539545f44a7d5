/*
 * Shows the current calculation's rooms in a table with fixed Name and Pn columns. A bus message
 * rebuilds it through fullUpdateTable, which moves itself onto the grid's dispatcher thread,
 * clears the old source and binds freshly built rows sorted by Order and then by name. Unlike the
 * people table, it refreshes without a visibility check and without cancelling pending edits.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using telrara.Buses;
using telrara.Objects;
using telrara.Views;
using rsk.Objects;

namespace rsk.Views
{
  /// <summary>
  /// Представление данных в виде таблицы (конкретный класс)
  /// </summary>
  public abstract class CRoomManagerDataGridView : CDataGridView
  {
    /// <summary>
    /// Внутренняя инициализация представления
    /// </summary>
    public override void initialize()
    {
      base.initialize();
      MessageBus.subscribeToMessage((int)ObjectBusMessages.v01, onUpdateTableView);
    }

    /// <summary>
    /// Обновление таблицы
    /// </summary>
    /// <param name="args">Данные об объекте</param>
    private void onUpdateTableView(object args)
    {
      fullUpdateTable();
    }

    protected override void fullUpdateTable()
    {
      base.fullUpdateTable();
      if (_dataGrid == null)
        return;

      // From another thread, the same method is queued on the UI thread and rerun there, including
      // the base update.
      if (!_dataGrid.Dispatcher.CheckAccess())
      {
        _dataGrid.Dispatcher.BeginInvoke(new Action(fullUpdateTable));
        return;
      }

      // Cleared first, so the grid stays empty when there is no current object or the object is
      // not a calculation.
      _dataGrid.ItemsSource = null;

      IObject current_object = getCurrentObject();
      if (current_object == null)
        return;

      ICalculation rsk_calculation = current_object.getObjectCast<ICalculation>();
      if (rsk_calculation == null)
        return;

      List<IRoom> rooms = new List<IRoom>();
      rsk_calculation.getAllChildsCast(rooms);
      // Equal Order falls back to name comparison; for example, (1,"B"), (0,"C"), (1,"A") sorts to
      // C, A, B.
      rooms.Sort((x, y) => { return (x.Order == y.Order) ? x.getName().CompareTo(y.getName()) : x.Order.CompareTo(y.Order); });

      _dataGrid.ItemsSource = convertToRowsData(rooms);
    }

    protected override void initializeColumns()
    {
      base.initializeColumns();

      _dataGrid.AutoGenerateColumns = false;
      // Columns are defined here rather than generated, and both are read-only.
      _dataGrid.Columns.Clear();

      DataGridTextColumn column = new DataGridTextColumn();

      column.Header = LocalizerBus.getL("Name");
      column.Binding = new Binding("Name");
      column.MinWidth = 100;
      column.IsReadOnly = true;

      addColumnTooltip(column, LocalizerBus.getL("Name"));
      _dataGrid.Columns.Add(column);

      column = new DataGridTextColumn();

      column.Header = LocalizerBus.getL("Pn");
      column.Binding = new Binding("Pn");
      column.MinWidth = 50;
      column.IsReadOnly = true;

      addColumnTooltip(column, LocalizerBus.getL("PnToolTip"));
      _dataGrid.Columns.Add(column);
    }

    /// <summary>
    /// Получить данные для таблицы из объекта
    /// </summary>
    /// <param name="rooms">Помещения для отображения</param>
    /// <returns></returns>
    private List<RoomManagerDataRow> convertToRowsData(List<IRoom> rooms)
    {
      List<RoomManagerDataRow> result = new List<RoomManagerDataRow>();

      for (int i = 0; i < rooms.Count; i++)
      {
        RoomManagerDataRow line = new RoomManagerDataRow(rooms[i]);
        result.Add(line);
      }

      return result;
    }
  }
}
