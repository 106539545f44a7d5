/*
 * A modal yes/no dialog over a string-keyed dictionary: the key
 * "RegulatoryRequirementsAreRespected" being present means the first option, and an empty
 * dictionary means the second. Setting Value checks the radio buttons by that rule. The click
 * handlers rewrite the caller's dictionary in place, so OK only confirms the close.
 */
using System.Collections.Generic;

using System.Windows;
using telrara.Buses;
using telrara.Info;

namespace rsk.Views.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for FireDocsKoefficientPropertyDialog.xaml
    /// </summary>
    public partial class FireDocsKoefficientPropertyDialog : Window
    {
        private Dictionary<string, object> _value;

        public FireDocsKoefficientPropertyDialog()
        {
            InitializeComponent();
            // Показывать окно посередине родительского 
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Owner comes from ParameterBus under "MainWindow", so CenterOwner has a window to
            // center on.
            Owner = ParameterBus.getParameter<Window>("MainWindow", null);

            DataContext = this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MessageBus.sendQuery((int)QueryCode.LOCALIZE_WINDOW, "Window", this);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        public Dictionary<string, object> Value
        {
            get { return _value; }
            set
            {
                _value = value;
                rbtnValue_1.IsChecked = _value == null ? false : _value.ContainsKey("RegulatoryRequirementsAreRespected");
                // A dictionary that has other keys but not the one above checks neither button; a
                // null one checks button 2.
                rbtnValue_2.IsChecked = _value == null ? true : (_value.Count == 0);
            }
        }

        private void rbtnValue_2_Click(object sender, RoutedEventArgs e)
        {
            if (_value != null)
            {
                // Clearing is the whole encoding of the second option; no key is added.
                _value.Clear();
            }
        }

        private void rbtnValue_1_Click(object sender, RoutedEventArgs e)
        {
            if (_value != null)
            {
                _value.Clear();
                _value.Add("RegulatoryRequirementsAreRespected", true);
            }
        }

        public string DescriptionLabel
        {
            set
            {
                lblDescription.Text = value;
            }
        }
    }
}
