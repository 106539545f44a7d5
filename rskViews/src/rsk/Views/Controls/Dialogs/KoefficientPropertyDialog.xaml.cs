/*
 * A modal window lets the user pick one of four choices and stores that choice in a dictionary
 * supplied by the caller, each choice shown as a radio button. Setting Value checks the button
 * whose key is present. Each click clears that same dictionary, then adds the clicked choice's key
 * with true, or leaves it empty for rbtnValue_5. The OK button then closes with DialogResult true.
 */
namespace rsk.Views.Controls.Dialogs
{
    using System.Collections.Generic;
    using System.Windows;
    using telrara.Buses;

    /// <summary>
    /// Логика взаимодействия для KoefficientPropertyDialog.xaml
    /// </summary>
    public partial class KoefficientPropertyDialog : Window
    {
        private Dictionary<string, object> _value;

        public KoefficientPropertyDialog()
        {
            InitializeComponent();

            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // CenterOwner needs an Owner to centre on, so the window is fetched from the parameter
            // bus under "MainWindow".
            this.Owner = telrara.Buses.ParameterBus.getParameter<Window>("MainWindow");
            this.DataContext = this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MessageBus.sendQuery((int)telrara.Info.QueryCode.LOCALIZE_WINDOW, "Window", this);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        public Dictionary<string, object> Value
        {
            get { return _value; }
            set
            {
                _value = value;

                // Example: {"EquipmentBuildingNotRequired": true} checks only rbtnValue_2, while a
                // null or empty dictionary checks only rbtnValue_5.
                this.rbtnValue_1.IsChecked = _value != null && _value.ContainsKey("BuildingEquippedWithSystem");
                this.rbtnValue_2.IsChecked = _value != null && _value.ContainsKey("EquipmentBuildingNotRequired");
                this.rbtnValue_4.IsChecked = _value != null && _value.ContainsKey("BuildingSystemEfficiency");
                this.rbtnValue_5.IsChecked = _value == null || _value.Count == 0;
            }
        }

        private void rbtnValue_5_Click(object sender, RoutedEventArgs e)
        {
            // Without an assigned dictionary, clicks record nothing.
            if(_value!=null)
                _value.Clear();
        }

        private void rbtnValue_4_Click(object sender, RoutedEventArgs e)
        {
            if (_value != null)
            {
                // Clearing first leaves at most one key, which the setter can map back to a single
                // button.
                _value.Clear();
                _value.Add("BuildingSystemEfficiency", true);
            }
        }

        private void rbtnValue_2_Click(object sender, RoutedEventArgs e)
        {
            if (_value != null)
            {
                _value.Clear();
                _value.Add("EquipmentBuildingNotRequired", true);
            }
        }

        private void rbtnValue_1_Click(object sender, RoutedEventArgs e)
        {
            if (_value != null)
            {
                _value.Clear();
                _value.Add("BuildingEquippedWithSystem", true);
            }
        }

        public string DescriptionLabel
        {
            // Write-only, it just sets lblDescription's text.
            set { this.lblDescription.Text = value; }
        }
    }
}
