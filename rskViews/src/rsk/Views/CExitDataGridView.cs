/*
 * A grid view of the exit doors under the selected door manager. fullUpdateTable moves itself onto
 * the grid's dispatcher thread, empties the grid and, when the grid is visible, calls
 * convertToRowsDataV3. That method takes MakeTable's list of string rows, where row 0 holds the
 * column titles and each later row holds one exit. It turns them into a read-only DataTable and
 * lets the grid generate columns from it.
 */
using telrara.Objects;
using telrara.Buses;
using rsk.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using rsk.Objects;

namespace rsk.Views
{
    /// <summary>
    /// Класс представления для выходов в табличном виде
    /// </summary>
    public class CExitDataGridView : telrara.Views.CDataGridView
    {
        /// <summary>
        /// Инициализация объекта
        /// </summary>
        public override void initialize()
        {
            base.initialize();

            addComponentName("grdExits");

            // Registers rskPFDoorManager as an object class for which this view is made visible.
            addSetVisibleClassName("rskPFDoorManager");
        }

        /// <summary>
        /// Можно ли создавать этот объект
        /// </summary>
        /// <returns></returns>
        public override bool isCreatable()
        {
            return true;
        }

        protected override void fullUpdateTable()
        {
            if (_dataGrid == null)
            {
                return;
            }
            // When called from another thread, the update is queued on the UI thread and this call
            // returns at once.
            if (!_dataGrid.Dispatcher.CheckAccess())
            {
                _dataGrid.Dispatcher.BeginInvoke(new Action(fullUpdateTable), new object[0]);
                return;
            }
            if (_dataGrid.ItemsSource != null)
            {
                _dataGrid.ItemsSource = null;
            }

            if (_dataGrid.Columns.Count > 0)
            {
                _dataGrid.Columns.Clear();
            }
            // Auto-generation stays off while the grid is empty and is turned back on only after
            // the new ItemsSource is set.
            _dataGrid.AutoGenerateColumns = false;

            // A hidden grid is left empty; the table is built only while it is visible.
            if (_dataGrid.Visibility != System.Windows.Visibility.Visible)
            {
                return;
            }
            convertToRowsDataV3();
        }

        protected void convertToRowsDataV3()
        {
            DataTable table = new DataTable();

            List<List<string>> arrayOfAllProperties = MakeTable();
            
            // Данный способ позволяет установить названия колонок, когда в таблице доступны только значения
            for (int i = 0; i < arrayOfAllProperties.Count; i++)
            {
                // Runs for row 0 alone because of the break below; an empty list adds no columns.
                foreach (var columnName in arrayOfAllProperties[i])
                {
                    // Underscores are doubled because WPF headers read a single one as an
                    // access-key marker. Dots become commas because generated column bindings
                    // would read a dot as a property path step. Titles that become equal after
                    // these changes make Columns.Add throw.
                    table.Columns.Add(columnName.Replace("_", "__").Replace(".", ",").Trim());
                }
                break;
            }

            // Data rows start at index 1, after the title row; a row with more values than there
            // are columns makes the ItemArray assignment throw.
            for (int i = 1; i < arrayOfAllProperties.Count; i++)
            {
                DataRow row = table.NewRow();
                row.ItemArray = arrayOfAllProperties[i].ToArray();
                table.Rows.Add(row);
            }

            // The view is bound first and then made unsorted and non-editable, with no adding or
            // deleting of rows.
            _dataGrid.ItemsSource = table.DefaultView;
            table.DefaultView.ApplyDefaultSort = false;
            table.DefaultView.AllowDelete = false;
            table.DefaultView.AllowNew = false;
            table.DefaultView.AllowEdit = false;
       

            _dataGrid.AutoGenerateColumns = true;
        }

        /// <summary>
        /// Builds the title row and one row per exit. With no current object, or one that is not an
        /// IPFDoorManager, it returns an empty list and the grid gets no columns.
        /// </summary>
        private List<List<string>> MakeTable()
        {
            List<List<string>> result = new List<List<string>>();

            IObject menager = getCurrentObject();
            if (menager == null) return result;
            IPFDoorManager rightManager = menager as IPFDoorManager;
            if (rightManager == null) return result;
            // Получение списка всех выходов
            List<IPFDoor> doorList = new List<IPFDoor>();
            // Fills doorList with the descendants whose IsExit is true.
            menager.getAllChildsCast(doorList, (x) => {return x.IsExit; });

            // Запись заглавия 
            List<string> titleLine = new List<string>();
                titleLine.Add(LocalizerBus.getL("Exit"));
                titleLine.Add(LocalizerBus.getL("PeopleCountDoors"));
                // IsTimeInMinutes, false when unset, picks the minute or the plain caption for
                // both time columns; the same setting is read twice.
                if (ConfigBus.getParameter<bool>("IsTimeInMinutes", false) == true)
                {
                    titleLine.Add(LocalizerBus.getL("ReportTableTeMinutes"));
                }
                else
                {
                    titleLine.Add(LocalizerBus.getL("ReportTableTe"));
                }
                if (ConfigBus.getParameter<bool>("IsTimeInMinutes", false) == true)
                {
                    titleLine.Add(LocalizerBus.getL("ReportTableJamTimeExitMinutes"));
                }
                else
                {
                    titleLine.Add(LocalizerBus.getL("ReportTableJamTimeExit"));
                }
            result.Add(titleLine);


            // Запись данных
            foreach (IPFDoor door in doorList)
            {
                List<string> currentLine = new List<string>();
                currentLine.Add(door.getName());
                currentLine.Add(door.TotalPeopleCount.ToString());
                // Both times are passed in seconds and formatted by TableHelpers in the selected
                // time unit.
                currentLine.Add(TableHelpers.SecondsToSelectedTimeUnitString(door.EvacuationTime));
                currentLine.Add(TableHelpers.SecondsToSelectedTimeUnitString(door.JamTimeExit));
                result.Add(currentLine);
            }
            return result;
        }
    }
}
