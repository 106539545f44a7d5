/*
 * A modal dialog that edits a property value held as a string-keyed dictionary, in which one of
 * five keys marks the chosen radio option. Setting Value keeps the caller's dictionary reference
 * and checks the radio buttons from its keys. Each radio click then clears that same dictionary
 * and adds its own key with true, so after a click it holds exactly that one entry. The OK button
 * only sets DialogResult to true and closes, because the choice has already been written to the
 * dictionary by then.
 */
using System.Collections.Generic;

using System.Windows;
using telrara.Buses;
using telrara.Info;

namespace rsk.Views.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for FireDocsKfKoefficientPropertyDialog.xaml
    /// </summary>
    public partial class FireDocsKfKoefficientPropertyDialog : Window
    {
        private Dictionary<string, object> _value;

        public FireDocsKfKoefficientPropertyDialog()
        {
            InitializeComponent();
            // Показывать окно посередине родительского 
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The owner is the window stored on ParameterBus under "MainWindow"; CenterOwner above
            // positions the dialog against it.
            Owner = ParameterBus.getParameter<Window>("MainWindow", null);

            DataContext = this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Sends a LOCALIZE_WINDOW query with this window as payload once it has loaded.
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
                rbtnValue_1.IsChecked = _value == null ? false : _value.ContainsKey("F11RegulatoryRequirementsAreRespected");
                // A null dictionary checks only button 2, and so does an empty one; e.g.
                // {"F13RegulatoryRequirementsAreNotRespected": true} checks only button 4, since
                // its Count is 1 and it lacks the F11 "not respected" key.
                rbtnValue_2.IsChecked = _value == null ? true : (_value.Count == 0 || _value.ContainsKey("F11RegulatoryRequirementsAreNotRespected"));
                rbtnValue_3.IsChecked = _value == null ? false : _value.ContainsKey("F13RegulatoryRequirementsAreRespected");
                rbtnValue_4.IsChecked = _value == null ? false : _value.ContainsKey("F13RegulatoryRequirementsAreNotRespected");
                rbtnValue_5.IsChecked = _value == null ? false : _value.ContainsKey("F14RegulatoryRequirementsAreRespected");
            }
        }

        private void rbtnValue_1_Click(object sender, RoutedEventArgs e)
        {
            // With no dictionary, the click changes only the radio button and not any data.
            if (_value != null)
            {
                _value.Clear();
                _value.Add("F11RegulatoryRequirementsAreRespected", true);
            }
        }

        private void rbtnValue_2_Click(object sender, RoutedEventArgs e)
        {
            if (_value != null)
            {
                _value.Clear();
                _value.Add("F11RegulatoryRequirementsAreNotRespected", true);
            }
        }

        private void rbtnValue_3_Click(object sender, RoutedEventArgs e)
        {
            if (_value != null)
            {
                _value.Clear();
                _value.Add("F13RegulatoryRequirementsAreRespected", true);
            }
        }

        private void rbtnValue_4_Click(object sender, RoutedEventArgs e)
        {
            if (_value != null)
            {
                _value.Clear();
                _value.Add("F13RegulatoryRequirementsAreNotRespected", true);
            }
        }

        private void rbtnValue_5_Click(object sender, RoutedEventArgs e)
        {
            if (_value != null)
            {
                _value.Clear();
                _value.Add("F14RegulatoryRequirementsAreRespected", true);
            }
        }

        /// <summary>
        /// Write-only; the text goes straight to lblDescription.
        /// </summary>
        public string DescriptionLabel
        {
            set
            {
                lblDescription.Text = value;
            }
        }
    }
}
