using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace rsk.Controls
{
    /// <summary>
    /// The critical-value override table: rows of OverrideFDSDeviceData grouped by scenario, each
    /// with the value in use, the value offered and a check box that takes it. Shown alone in a
    /// window it has its own OK button; the 4- and 5-column forms sit in an
    /// OverrideMaxParameterValueDialog, which has the button.
    /// </summary>
    public class OverrideMaxParameterUserControl : UserControl
    {
        private readonly DataGrid _grid = new DataGrid() { AutoGenerateColumns = false, CanUserAddRows = false, CanUserDeleteRows = false, Margin = new Thickness(5) };
        private readonly DataGridTextColumn _oldValueColumn = new DataGridTextColumn() { Header = "Старое значение", Binding = new Binding("MaxParameterValue"), IsReadOnly = true };
        private readonly DataGridTextColumn _newValueColumn = new DataGridTextColumn() { Header = "Новое значение", Binding = new Binding("OverrideMaxParameterValue"), IsReadOnly = true };
        private readonly DataGridCheckBoxColumn _doOverrideColumn = new DataGridCheckBoxColumn() { Header = "Применить", Binding = new Binding("IsOverrideMaxParameterValue") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged } };

        public OverrideMaxParameterUserControl() : this(true, true)
        {
        }

        protected OverrideMaxParameterUserControl(bool hasQuantityColumn, bool hasOkButton)
        {
            _grid.Columns.Add(new DataGridTextColumn() { Header = "Устройство", Binding = new Binding("Description"), IsReadOnly = true });
            if (hasQuantityColumn)
                _grid.Columns.Add(new DataGridTextColumn() { Header = "Свойство", Binding = new Binding("Quantity"), IsReadOnly = true });
            _grid.Columns.Add(_oldValueColumn);
            _grid.Columns.Add(_newValueColumn);
            _grid.Columns.Add(_doOverrideColumn);

            FrameworkElementFactory header = new FrameworkElementFactory(typeof(TextBlock));
            header.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            header.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            _grid.GroupStyle.Add(new GroupStyle() { HeaderTemplate = new DataTemplate() { VisualTree = header } });

            DockPanel panel = new DockPanel();
            if (hasOkButton)
            {
                Button btnOk = new Button() { Content = "OK", MinWidth = 75, Margin = new Thickness(5), HorizontalAlignment = HorizontalAlignment.Right };
                btnOk.Click += (sender, e) => Window.GetWindow(this).DialogResult = true;
                DockPanel.SetDock(btnOk, Dock.Bottom);
                panel.Children.Add(btnOk);
            }
            panel.Children.Add(_grid);
            Content = panel;
        }

        public ListCollectionView OverrideDevices
        {
            get { return (ListCollectionView)_grid.ItemsSource; }
            set { _grid.ItemsSource = value; }
        }

        public string OldValueColumnName
        {
            get { return (string)_oldValueColumn.Header; }
            set { _oldValueColumn.Header = value; }
        }

        public string NewValueColumnName
        {
            get { return (string)_newValueColumn.Header; }
            set { _newValueColumn.Header = value; }
        }

        public string DoOverrideValueColumnName
        {
            get { return (string)_doOverrideColumn.Header; }
            set { _doOverrideColumn.Header = value; }
        }

        /// <summary>
        /// Shows or hides the column of the offered value.
        /// </summary>
        public Visibility VisibilityOverrideMaxParameterValue
        {
            get { return _newValueColumn.Visibility; }
            set { _newValueColumn.Visibility = value; }
        }
    }

    /// <summary>
    /// Device, quantity, value in use, offered value, take it.
    /// </summary>
    public class OverrideMaxParameterUserControl_5Columns : OverrideMaxParameterUserControl
    {
        public OverrideMaxParameterUserControl_5Columns() : base(true, false)
        {
        }
    }

    /// <summary>
    /// Device, value in use, offered value, take it: the quantity is the same in every row.
    /// </summary>
    public class OverrideMaxParameterUserControl_4Columns : OverrideMaxParameterUserControl
    {
        public OverrideMaxParameterUserControl_4Columns() : base(false, false)
        {
        }
    }

    /// <summary>
    /// Stacks the tables and notes it is given above an OK button that confirms the window.
    /// </summary>
    public class OverrideMaxParameterValueDialog : UserControl
    {
        private readonly StackPanel _elements = new StackPanel();

        public OverrideMaxParameterValueDialog()
        {
            Button btnOk = new Button() { Content = "OK", MinWidth = 75, Margin = new Thickness(5), HorizontalAlignment = HorizontalAlignment.Right };
            btnOk.Click += (sender, e) => Window.GetWindow(this).DialogResult = true;
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(btnOk, Dock.Bottom);
            panel.Children.Add(btnOk);
            panel.Children.Add(new ScrollViewer() { Content = _elements, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            Content = panel;
        }

        public void AddUIElement(UIElement element)
        {
            _elements.Children.Add(element);
        }
    }
}
