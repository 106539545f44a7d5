/*
 * A property-grid editor that shows its linked property as formatted text and parses typed text
 * back into it on Enter or loss of focus. It also offers a browse button that derives the value
 * from hours per day. The browse window is built in code from a label, a text box and an OK
 * button. Every path writes through the Value setter, and after the browse window closes
 * PropertyChanged for Value is raised so the bound text shows the new formatted value.
 */
using rsk.Objects;

using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

using telrara.Objects;
using telrara.Common;
using telrara.Buses;
using System.ComponentModel;
using telrara.Controls.PropertyEditors;
using telrara.Info;

namespace rsk.Views.Controls.PropertyEditor
{
    /// <summary>
    /// Interaction logic for PValuePropertyEditor.xaml
    /// </summary>
    public partial class PValuePropertyEditor : UserControl, IPropertyEditor, INotifyPropertyChanged
    {
        private IProperty _linkedProperty;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler ev = PropertyChanged;
            if (ev != null)
            {
                PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
                ev(this, e);
            }
        }
        public PValuePropertyEditor()
        {
            InitializeComponent();

            DataContext = this;
        }

        public void BeforeAddPropertyEditor()
        {

        }

        private void txtValue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }
            TextBox tb = sender as TextBox;

            if (tb != null)
            {
                // Only Return commits, and only when the text differs from the formatted value, so
                // unchanged text is not parsed again.
                if (Value != tb.Text)
                {
                    Value = tb.Text;
                }
            }
        }

        /// <summary>
        /// Ppr from the hours a day that people are in the building: Ppr = t / 24 (12 h gives
        /// 0.5). Text that is not a number leaves the value unchanged.
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // Each child gets a margin of 5 and the OK button is right-aligned; the label text is
            // the localized "HiD" key.
            TextBox txtHours = new TextBox() { Margin = new Thickness(5) };
            Button btnOk = new Button() { Content = LocalizerBus.getL("OK"), Margin = new Thickness(5), HorizontalAlignment = HorizontalAlignment.Right };
            StackPanel panel = new StackPanel();
            panel.Children.Add(new Label() { Content = LocalizerBus.getL("HiD") });
            panel.Children.Add(txtHours);
            panel.Children.Add(btnOk);
            // Fixed width of 240, height sized to the panel, centered on the window stored under
            // "MainWindow".
            Window win = new Window()
            {
                Title = LocalizerBus.getL("Property") + ": " + PropertyName,
                Content = panel,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.Height,
                WindowStyle = WindowStyle.ToolWindow,
                Width = 240,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = ParameterBus.getParameter<Window>("MainWindow", null),
            };
            // The handler closes over txtHours and win, so it must be attached before ShowDialog,
            // which blocks until the window closes. Hours are not bounded: 36 gives 1.5 and -6
            // gives -0.25.
            btnOk.Click += (s, args) =>
            {
                double hours;
                if (CCommonFunctions.TryStrToDouble(txtHours.Text, out hours))
                    Value = (hours / 24).ToString();
                // The window closes on OK even when parsing fails.
                win.Close();
            };
            MessageBus.sendQuery((int)QueryCode.LOCALIZE_WINDOW, "Window", win);
            win.ShowDialog();
            // Raised after any close, including a title-bar close that never runs the OK handler.
            OnPropertyChanged("Value");
        }

        private void txtValue_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Value != txtValue.Text)
            {
                Value = txtValue.Text;
            }
        }

        #region IPropertyEditor

        public IProperty LinkedProperty
        {
            get
            {
                return _linkedProperty;
            }
            set
            {
                _linkedProperty = value;
            }
        }

        public string PropertyName
        {
            get
            {
                if (_linkedProperty == null)
                {
                    return string.Empty;
                }

                return _linkedProperty.DisplayName;
            }
        }

        /// <summary>
        /// Empty with no linked property; otherwise the property's formatted string. The setter
        /// hands the raw text to parse, and does nothing when there is no property.
        /// </summary>
        public string Value
        {
            get
            {
                if (_linkedProperty == null)
                {
                    return string.Empty;
                }
                return _linkedProperty.ToFormattedString();
            }
            set
            {
                string val = value;
                if (_linkedProperty != null)
                {
                    _linkedProperty.parse(val);
                }
            }
        }

        public bool IsPropertyEnabled
        {
            get
            {
                if (_linkedProperty == null)
                {
                    return false;
                }

                return !_linkedProperty.IsReadOnly;
            }
        }

        /// <summary>
        /// Returns -1 when no property is linked.
        /// </summary>
        public double WidthEditField
        {
            get
            {
                if (_linkedProperty == null)
                {
                    return -1;
                }

                return _linkedProperty.WidthEditField;
            }
        }
        #endregion
    }
}
