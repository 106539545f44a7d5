/*
 * Shows a name-to-number dictionary as grid rows and returns the chosen pair. refresh copies DB
 * into DBRecord rows, and as each row loads the control tries to select and scroll to
 * PrevDataValue. OK or a double-click copies the selected row into Result and closes OwnerWindow,
 * which must be set by then.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using telrara.Objects;

namespace telrara.Controls.Dialogs
{
    public class DBRecord
    {
        public string Name { get; set; }
        public double Value { get; set; }
    }
    /// <summary>
    /// Interaction logic for DBDialog.xaml
    /// </summary>
    public partial class DBDialog : UserControl
    {
        public DBDialog()
        {
            DB = null;
            InitializeComponent();
            Result = new KeyValuePair<string, double>();
            // Detached again in UserControl_Unloaded.
            dataGrid.LoadingRow += DataGrid_LoadingRow;
        }

        void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            dataGrid.LoadingRow -= DataGrid_LoadingRow;
        }

        void DataGrid_LoadingRow(object sender, System.Windows.Controls.DataGridRowEventArgs e)
        {
            // This runs for every row that loads, so the preselection is retried until it
            // succeeds. After that PrevDataValue is empty, and later calls return at once.
            UpdateDataGrid();
        }

        public void refresh()
        {
            // DB is read only here, so later changes to it need another refresh. A null DB gives
            // an empty grid.
            dataGrid.ItemsSource = LoadCollectionData();
        }

        private List<DBRecord> LoadCollectionData()
        {
            List<DBRecord> data = new List<DBRecord>();
            if (DB != null)
            {
                foreach (KeyValuePair<string, double> rec in DB)
                {
                    data.Add(new DBRecord { Name = rec.Key, Value = rec.Value });
                }
            }
            return data;
        }

        public Dictionary<string, double> DB { get; set; }
        
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Window parent = OwnerWindow;
            if (dataGrid.SelectedItem is DBRecord)
            {
                DBRecord rec = (DBRecord)dataGrid.SelectedItem;
                Result = new KeyValuePair<string, double>(rec.Name, rec.Value);
                parent.DialogResult = true;
            }
            else
            {
                // With no selection the window closes with false, and Result keeps its previous
                // pair.
                parent.DialogResult = false;
            }
            parent.Close();
        }

        internal void UpdateDataGrid()
        {
            SelectItemDataGrid(PrevDataValue);
        }

        public KeyValuePair<string, double> Result { get; private set; }

        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (dataGrid.SelectedIndex >= 0)
            {
                btnOK_Click(sender, e);
            }
        }

        public KeyValuePair<string, double> PrevDataValue { get; set; }

        private void SelectItemDataGrid(KeyValuePair<string, double> value)
        {
            if (dataGrid == null || dataGrid.ItemsSource == null || string.IsNullOrEmpty(value.Key))
                return;

            // A row matches only on an equal name and an exactly equal value. If no row container
            // exists even after scrolling, the loop stops with PrevDataValue kept, so the next row
            // load tries again; after a successful match it is cleared.
            foreach (DBRecord rec in dataGrid.ItemsSource)
            {
                if (rec.Name == value.Key && rec.Value == value.Value)
                {
                    dataGrid.SelectedItem = rec;
                    dataGrid.ScrollIntoView(rec);
                    int index = dataGrid.SelectedIndex;
                    object item = dataGrid.Items[index];
                    DataGridRow row = dataGrid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
                    if (row == null)
                    {
                        dataGrid.ScrollIntoView(item);
                        row = dataGrid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
                    }
                    if (row == null || row.Item == null)
                        break;
                    dataGrid.Focus();
                    PrevDataValue = new KeyValuePair<string, double>();
                    break;
                }
            }
        }

        public Window OwnerWindow { get; set; }
    }
}
