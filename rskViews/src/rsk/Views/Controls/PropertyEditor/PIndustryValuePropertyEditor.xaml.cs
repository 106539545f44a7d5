/*
 * A property-grid editor that shows its linked property as formatted text and writes typed text
 * back through the property's parse. Enter and loss of focus both commit, and each skips the parse
 * when the text already equals the formatted value. The browse button hosts a
 * PIndustryValuePropertyEditDialog control in a fixed-width tool window and hands it the
 * property's linked object. After the window closes, it raises PropertyChanged for Value so the
 * field re-reads whatever that control changed.
 */
using rsk.Objects;

using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using rsk.Views.Controls.Dialogs;

using telrara.Objects;
using telrara.Common;
using telrara.Buses;
using System.ComponentModel;
using telrara.Controls.PropertyEditors;
using telrara.Info;

namespace rsk.Views.Controls.PropertyEditor
{
    /// <summary>
    /// Interaction logic for PIndustryValuePropertyEditor.xaml
    /// </summary>
    public partial class PIndustryValuePropertyEditor : UserControl, IPropertyEditor, INotifyPropertyChanged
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

        public PIndustryValuePropertyEditor()
        {
            InitializeComponent();

            DataContext = this;
        }

        public void BeforeAddPropertyEditor()
        {
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // A linked property is required here, because its DisplayName and LinkedObject are
            // read without a null check.
            PIndustryValuePropertyEditDialog dlg = new PIndustryValuePropertyEditDialog();
            Window win = new Window();

            win.Title = LocalizerBus.getL("Property") + ": " + _linkedProperty.DisplayName;
            win.Content = dlg;
            win.ResizeMode = ResizeMode.NoResize;
            // Width is fixed at 240 while height follows the content, and the window cannot be
            // resized.
            win.SizeToContent = SizeToContent.Height;
            win.WindowStyle = WindowStyle.ToolWindow;
            win.Width = 240;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.Owner = ParameterBus.getParameter<Window>("MainWindow", null);

            var obj = LinkedProperty.LinkedObject;
            dlg.LinkedObject = obj;

            // Localization is requested before ShowDialog, since ShowDialog blocks until the
            // window closes.
            MessageBus.sendQuery((int)QueryCode.LOCALIZE_WINDOW, "Window", win);

            win.ShowDialog();

            // Raised on every close; there is no dialog result to check.
            OnPropertyChanged("Value");
        }

        private void txtValue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }
            var tb = sender as TextBox;

            if (tb != null)
            {
                // Comparing first means pressing Enter on unchanged text does not parse it again.
                if (Value != tb.Text)
                {
                    Value = tb.Text;
                }
            }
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
        /// Null when there is no property or its ToolTip is blank, so no empty tooltip appears.
        /// </summary>
        public ToolTip PropertyToolTip
        {
            get
            {
                if (_linkedProperty == null)
                {
                    return null;
                }

                string str = _linkedProperty.ToolTip;
                if (string.IsNullOrWhiteSpace(str))
                {
                    return null;
                }

                return new ToolTip { Content = str };
            }
        }

        /// <summary>
        /// Empty when no property is linked; otherwise the property's own formatted string. Setting
        /// parses the text into the property, and does nothing when there is no property.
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

        /// <summary>
        /// Editing is allowed only for a linked property that is not read-only.
        /// </summary>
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
