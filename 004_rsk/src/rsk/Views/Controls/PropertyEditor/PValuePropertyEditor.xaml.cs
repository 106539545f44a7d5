using rsk.Objects;

using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

using telrara.Objects;
using telrara.Common;
using telrara.Buses;
using System.ComponentModel;
using telrara.Controls.PropertyEditors;
using telrara.Controls.Views;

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
        /// <summary>
        /// The DataContext is the control itself, so PropertyName, Value and IsPropertyEnabled in
        /// the XAML bind to the members below.
        /// </summary>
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
                // Only text that differs from the formatted value is written, so pressing Return
                // on an unedited field does nothing.
                if (Value != tb.Text)
                {
                    Value = tb.Text;
                }
            }
        }

        private void txtValue_LostFocus(object sender, RoutedEventArgs e)
        {
            // This is the same guard as for Return: leaving an unedited field writes nothing.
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
        /// Writes only parse the text into the property. Unlike QjPropertyEditor, this setter does
        /// not call onValueChangedByUser.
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
