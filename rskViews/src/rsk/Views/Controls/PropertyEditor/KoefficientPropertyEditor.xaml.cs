/*
 * A property-grid editor for a CComboBoxMultiProperty whose stored value is a dictionary and whose
 * shown number is computed. The browse button opens a KoefficientPropertyDialog on that dictionary
 * and then raises PropertyChanged for Value, so the bound text re-reads the computed number. It
 * reports a user change to the property only when the dialog returns true. The numeric Value comes
 * from the property's getCalcValue delegate, and the other IPropertyEditor members fall back to
 * neutral values when no property is linked.
 */
using rsk.Views.Controls.Dialogs;
using rsk.Objects;

using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

using telrara.Objects;
using telrara.Common;
using telrara.Buses;
using System.ComponentModel;
using telrara.Controls.PropertyEditors;

namespace rsk.Views.Controls.PropertyEditor
{
    /// <summary>
    /// Interaction logic for KoefficientPropertyEditor.xaml
    /// </summary>
    public partial class KoefficientPropertyEditor : UserControl, IPropertyEditor, INotifyPropertyChanged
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

        public KoefficientPropertyEditor()
        {
            InitializeComponent();

            DataContext = this;
        }

        public void BeforeAddPropertyEditor()
        {
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // Any other property type makes the button do nothing.
            var prop = _linkedProperty as CComboBoxMultiProperty;

            if (prop == null)
            {
                return;
            }

            var dlg = new KoefficientPropertyDialog();
            
            dlg.Title = LocalizerBus.getL(prop.DisplayName);
            dlg.Value = prop.getValue();
            dlg.DescriptionLabel = prop.ToolTip;
            if (prop.LinkedObject != null)
            {
                // For linked objects that cast to IRoomManager, the second option is hidden.
                var room = prop.LinkedObject.getObjectCast<IRoomManager>();
                if (room != null)
                {
                    dlg.rbtnValue_2.Visibility = Visibility.Collapsed;
                }
            }

            // When the property has no dictionary yet, an empty one is stored first and then read
            // back through getValue, so the dialog works on what the property returns.
            if (dlg.Value == null)
            {
                prop.setValue(new System.Collections.Generic.Dictionary<string, object>());
                dlg.Value = prop.getValue();
            }

            bool? dialogResult = dlg.ShowDialog();

            // Raised whatever the dialog result, so the shown number is refreshed on every close.
            OnPropertyChanged("Value");

            if (dialogResult == true)
            {
                _linkedProperty.onValueChangedByUser();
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
        /// Returns 0 when the linked property is not a CComboBoxMultiProperty or has no
        /// getCalcValue delegate; otherwise returns the delegate's result. The setter has no body,
        /// so the number shown comes only from getCalcValue.
        /// </summary>
        public double Value
        {
            get
            {
                CComboBoxMultiProperty prop = _linkedProperty as CComboBoxMultiProperty;

                if (prop == null)
                {
                    return 0;
                }

                if (prop.getCalcValue == null)
                {
                    return 0;
                }

                return prop.getCalcValue();
            }
            set
            { }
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

        /// <summary>
        /// Returns no tooltip object when there is no property or its ToolTip is empty or
        /// whitespace.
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
        #endregion
        /// <summary>
        /// Acts only on the Return key; other keys pass through.
        /// </summary>
        private void txtValue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                double d = 0;
                // Text that TryStrToDouble rejects is skipped without any message.
                if (CCommonFunctions.TryStrToDouble(tb.Text, out d))
                {
                    Value = d;
                }
            }
        }

        private void txtValue_LostFocus(object sender, RoutedEventArgs e)
        {

            double d = 0;
            if (CCommonFunctions.TryStrToDouble(txtValue.Text, out d))
            {
                // Assigns only when the parsed number differs from the current one.
                if (Value != d)
                {
                    Value = d;
                }
            }
        }
    }
}
