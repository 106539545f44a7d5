/*
 * Shows the current calculation's people groups, one row per group, with one dynamic column per
 * room key between the fixed Name and Rm columns. A bus message triggers fullUpdateTable, which
 * runs only while the view is visible and moves itself onto the grid's dispatcher thread. It then
 * drops pending edits and rebuilds the sorted rows, then the dynamic columns, before rebinding.
 * Committed edits in dynamic cells are pushed straight to their source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using telrara.Buses;
using telrara.Helpers;
using telrara.Objects;
using telrara.Views;
using rsk.Controls;
using rsk.Objects;

namespace rsk.Views
{
  /// <summary>
  /// Представление данных в виде таблицы (конкретный класс)
  /// </summary>
  public abstract class CPeopleManagerDataGridView : CDataGridView
  {
    /// <summary>
    /// Внутренняя инициализация представления
    /// </summary>
    public override void initialize()
    {
      base.initialize();
      // Any v01 message rebuilds the whole table; the message argument is ignored.
      MessageBus.subscribeToMessage((int)ObjectBusMessages.v01, onUpdateTableView);
    }

    public override void linkWithControl(object control)
    {
      base.linkWithControl(control);
      if (_dataGrid != null)
      {
        _dataGrid.CellEditEnding += new EventHandler<DataGridCellEditEndingEventArgs>(DataGrid_CellEditEnding); ;
      }
    }

    void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
    {
      if (e.EditAction == DataGridEditAction.Commit)
      {
        DataGridBoundColumn column = e.Column as DataGridBoundColumn;
        if (column != null && column.Binding != null)
        {
          var bindingPath = (column.Binding as Binding).Path.Path;
          // Matches only the generated columns bound as qnms[key].qnm. The fixed Name and Rm
          // columns are read-only, so they never reach this point with a commit.
          if (bindingPath.StartsWith("qnms[") && bindingPath.EndsWith("].qnm"))
          {
            e.EditingElement.GetBindingExpression(TextBox.TextProperty).UpdateSource();
          }
        }
      }
    }

    /// <summary>
    /// Обновление таблицыы
    /// </summary>
    /// <param name="args">данные об объекте</param>
    private void onUpdateTableView(object args)
    {
      fullUpdateTable();
    }

    protected override void fullUpdateTable()
    {
      // _is_visible starts false and is set only by setControlsVisible, so no rebuild happens
      // until the view has been shown.
      if (!_is_visible)
      {
        return;
      }

      base.fullUpdateTable();
      if (_dataGrid == null)
        return;

      // When called from another thread, the same method is queued on the UI thread and this call
      // returns. The queued call runs the visibility check and the base update again.
      if (!_dataGrid.Dispatcher.CheckAccess())
      {
        _dataGrid.Dispatcher.BeginInvoke(new Action(fullUpdateTable));
        return;
      }

      // Cancelling and then committing drops any cell still in edit, so nothing is written into
      // the old rows while they are replaced.
      _dataGrid.CancelEdit();
      _dataGrid.CommitEdit();
      _dataGrid.Focus();
      ThreadHelper.DoEvents();

      _dataGrid.ItemsSource = null;

      IObject current_object = getCurrentObject();
      if (current_object == null)
        return;

      ICalculation rsk_calculation = current_object.getObjectCast<ICalculation>();
      if (rsk_calculation == null)
        return;

      List<IPeopleGroup> groups = new List<IPeopleGroup>();
      rsk_calculation.getAllChildsCast(groups);

      // Orders groups by Order, then by name within equal Order. For example, (1,"B"), (0,"C"),
      // (1,"A") sorts to C, A, B.
      groups.Sort((x, y) => { return (x.Order == y.Order) ? x.getName().CompareTo(y.getName()) : x.Order.CompareTo(y.Order); });

      List<PeopleGroupDataRow> itemsSource = convertToRowsData(groups);

      // Must run after the rows exist, because it fills each row's qnms and derives the columns
      // from them.
      Create_qnmsColumns(itemsSource);

      _dataGrid.ItemsSource = itemsSource;
    }

    protected override void initializeColumns()
    {
      base.initializeColumns();

      _dataGrid.AutoGenerateColumns = false;
      _dataGrid.Columns.Clear();

      DataGridTextColumn column = new DataGridTextColumn();

      column.Header = LocalizerBus.getL("Name");
      column.Binding = new Binding("Name");
      column.MinWidth = 100;
      column.IsReadOnly = true;

      addColumnTooltip(column, LocalizerBus.getL("Name"));
      _dataGrid.Columns.Add(column);

      column = new DataGridTextColumn();

      column.Header = LocalizerBus.getL("Rm");
      column.Binding = new Binding("Rm");
      column.MinWidth = 50;
      column.IsReadOnly = true;

      addColumnTooltip(column, LocalizerBus.getL("RmToolTip"));

      if (column.CellStyle == null)
        column.CellStyle = new Style(typeof(DataGridCell));

      column.CellStyle.Setters.Add(new Setter(Control.ForegroundProperty,
          new Binding("Rm") { Converter = new QValueColoredConverter() }));

      _dataGrid.Columns.Add(column);
    }

    /// <summary>
    /// Получить данные для таблицы из объекта
    /// </summary>
    /// <param name="groups">Группы для отображения</param>
    /// <returns></returns>
    private List<PeopleGroupDataRow> convertToRowsData(List<IPeopleGroup> groups)
    {
      List<PeopleGroupDataRow> result = new List<PeopleGroupDataRow>();

      for (int i = 0; i < groups.Count; i++)
      {
        PeopleGroupDataRow line = new PeopleGroupDataRow(groups[i]);
        result.Add(line);
      }

      return result;
    }

    /// <summary>
    /// Формирование колонок и строк для отображения qnm
    /// </summary>
    /// <param name="itemsSource">Строки обрабатываемых групп</param>
    private void Create_qnmsColumns(List<PeopleGroupDataRow> itemsSource)
    {
      // Removes the column at index 1 until two remain. This clears the previous dynamic columns
      // while keeping Name first and Rm last.
      while (_dataGrid.Columns.Count > 2)
        _dataGrid.Columns.RemoveAt(1);

      Dictionary<string, DataGridTextColumn> columns =
        new Dictionary<string, DataGridTextColumn>();

      foreach (var item in itemsSource)
      {
        foreach (IRoomPeopleDistribution dist in item.PeopleGroup.getChildsCast<IRoomPeopleDistribution>())
        {
          var key = dist.getId();

          // A distribution linked to a room is keyed by that room's id, so distributions from
          // different groups linked to the same room share one column. An unlinked distribution
          // gets a column keyed by its own id. The header comes from whichever distribution first
          // creates the column.
          if (dist.LinkedRoom != null)
            key = dist.LinkedRoom.getId();

          item.qnms.Add(key, new RoomPeopleDistributionModelView(dist));
          if (!columns.ContainsKey(key))
            columns.Add(key, null);

          DataGridTextColumn column = columns[key];
          if (column==null)
          {
            column = new DataGridTextColumn();
            columns[key] = column;

            column.Header = dist.getName();
            column.Binding = new Binding("qnms[" + key + "].qnm");
            column.MinWidth = 50;
            column.FontStyle = FontStyles.Italic;
            column.FontWeight = FontWeights.Bold;

            addColumnTooltip(column, LocalizerBus.getL("qnmToolTip"));

            addColorOnMouseOver(column);

            // Inserting before the last column keeps Rm at the end. For example, starting from
            // Name, Rm, keys K1 then K2 give Name, K1, K2, Rm.
            _dataGrid.Columns.Insert(_dataGrid.Columns.Count-1, column);
          }
        }
      }
    }

    protected override void setControlsVisible(bool isVisible)
    {
      _is_visible = isVisible;
      base.setControlsVisible(isVisible);
    }

    private bool _is_visible;
  }
}
