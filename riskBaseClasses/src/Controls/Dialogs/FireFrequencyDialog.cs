/*
 * Builds a WPF window for choosing a fire-frequency table and a row in it, then writes the result
 * back to the scenario. The constructor makes one QjSourceData per entry of _tablePaths, gives
 * each its own read-only, single-selection DataGrid, and keeps them all in _source, which also
 * feeds the combo box. Picking a table in the combo sets _source's current table number and
 * refreshes it through Update. onLoaded restores the scenario's stored table and row. OK asks
 * _source for the key, value and Qj at the scenario's Square.
 */
namespace rsk.Controls.Dialogs
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using telrara.Buses;
    using telrara.Objects;
    using telrara.Info;

    /// <summary>
    /// Choice of an industrial scenario's fire frequency Qj from a table: the kind of table in a
    /// list, its rows in a grid. OK writes the chosen row (QjKey), Qj for the scenario's Square and
    /// the table number to the scenario that owns LinkedProperty.
    /// </summary>
    public class FireFrequencyDialog : Window
    {
        /// <summary>
        /// The data file of each table number 1..4 (QjSourceData reads each in its own format).
        /// </summary>
        private static readonly string[] _tablePaths = { "/DB/FireFrequencyElectrical.txt", "/DB/FireFrequencyTableA.txt", "/DB/StatDataFireInBuildingIndustrial.txt", "/DB/FireFrequencyCategoryA.txt" };

        private readonly QjSource _source = new QjSource();
        private readonly ComboBox _cmbTables = new ComboBox() { Margin = new Thickness(5) };
        private readonly TextBlock _txtDescription = new TextBlock() { Margin = new Thickness(5), TextWrapping = TextWrapping.Wrap };

        public IProperty LinkedProperty { get; set; }

        public string Description
        {
            get { return _txtDescription.Text; }
            set { _txtDescription.Text = value; }
        }

        public FireFrequencyDialog()
        {
            Title = LocalizerBus.getL("Qj");
            Width = 600;
            Height = 500;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Owner = ParameterBus.getParameter<Window>("MainWindow", null);

            Grid grids = new Grid();
            for (int i = 0; i < _tablePaths.Length; i++)
            {
                // Table numbers are 1-based positions in _tablePaths: index 0 is table 1, with
                // name key "FireFrequencyTable1". Stored scenario numbers are matched against
                // these, so reordering _tablePaths changes which table a saved number means.
                QjSourceData data = new QjSourceData() { NameKey = "FireFrequencyTable" + (i + 1), DBPath = _tablePaths[i], DBFireFrequencyTableNumber = i + 1 };
                data.DataGrid = new DataGrid() { IsReadOnly = true, SelectionMode = DataGridSelectionMode.Single };
                data.init();
                // With no row or column set, every grid sits in the same cell of the shared Grid,
                // one on top of another.
                grids.Children.Add(data.DataGrid);
                _source.Add(data);
            }
            _cmbTables.ItemsSource = _source;
            _cmbTables.SelectionChanged += (sender, e) =>
            {
                _source.DBFireFrequencyTableNumberCurrent = _source.FindTableNumber(_cmbTables.SelectedItem);
                _source.Update();
            };

            Button btnOk = new Button() { Content = LocalizerBus.getL("OK"), Margin = new Thickness(5), Padding = new Thickness(10, 2, 10, 2), HorizontalAlignment = HorizontalAlignment.Right };
            btnOk.Click += onOkClick;

            DockPanel panel = new DockPanel();
            DockPanel.SetDock(_txtDescription, Dock.Top);
            DockPanel.SetDock(_cmbTables, Dock.Top);
            DockPanel.SetDock(btnOk, Dock.Bottom);
            panel.Children.Add(_txtDescription);
            panel.Children.Add(_cmbTables);
            panel.Children.Add(btnOk);
            // Added last, the grids fill whatever space the docked description, combo and button
            // leave.
            panel.Children.Add(grids);
            Content = panel;
            // LinkedProperty is first read in onLoaded, so it must be set before the window is
            // shown.
            Loaded += onLoaded;
        }

        /// <summary>
        /// Shows the scenario's table with its stored row selected.
        /// </summary>
        private void onLoaded(object sender, RoutedEventArgs e)
        {
            MessageBus.sendQuery((int)QueryCode.LOCALIZE_WINDOW, "Window", this);
            IObject scenario = LinkedProperty.LinkedObject;
            // The property must hold a boxed int, or the cast throws. If no table has that number,
            // FirstOrDefault gives null and the combo is left with nothing selected.
            int table = (int)scenario.getProperty("FireFrequencyTableNumber").getValueAsObject();
            // Setting SelectedItem raises SelectionChanged, which sets the current table before
            // the stored row is selected on the next line.
            _cmbTables.SelectedItem = _source.FirstOrDefault(data => data.DBFireFrequencyTableNumber == table);
            _source.UpdateItemInSelectItemInDataGridtaGrid(((KeyValuePair<string, double>)scenario.getProperty("QjKey").getValueAsObject()).Key);
        }

        /// <summary>
        /// With no row selected the scenario keeps its values.
        /// </summary>
        private void onOkClick(object sender, RoutedEventArgs e)
        {
            IObject scenario = LinkedProperty.LinkedObject;
            // Square must hold a boxed double.
            double square = (double)scenario.getProperty("Square").getValueAsObject();
            string key;
            double value, qj;
            // When GetValuesQj returns false, nothing is written but DialogResult is still set to
            // true.
            if (_source.GetValuesQj(square, out key, out value, out qj))
            {
                scenario.setPropertyValue("QjKey", new KeyValuePair<string, double>(key, value));
                scenario.setPropertyValue("Qj", qj);
                scenario.setPropertyValue("FireFrequencyTableNumber", _source.DBFireFrequencyTableNumberCurrent);
            }
            DialogResult = true;
        }
    }
}
