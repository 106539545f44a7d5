/*
 * A user control that edits a CSelectDBPropery, whose value is a pair of a string key and a
 * number. The user can type the number or pick an entry in a database dialog. A typed number is
 * committed on Return or on losing focus and is stored with an empty key, while a dialog result is
 * stored exactly as returned. Each write through Value raises PropertyChanged for ValueProperty,
 * the number-only view, so its bindings refresh.
 */
namespace telrara.Controls
{
    using telrara.Controls.Dialogs;
    using telrara.Controls.PropertyEditors;
    using telrara.Objects;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using telrara.Common;
    /// <summary>
    /// Interaction logic for DBPropertyEditor.xaml
    /// </summary>
    public partial class DBPropertyEditor : UserControl, IPropertyEditor, INotifyPropertyChanged
    {
        private IProperty _linkedProperty = null;

        /// <summary>
        /// Raised only from the Value setter, and only with the name ValueProperty.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so an unsubscribe between the check and the
            // call cannot leave it null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {

                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public DBPropertyEditor()
        {
            this.InitializeComponent();
            this.DataContext = this;
        }

        public void BeforeAddPropertyEditor()
        {

        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return commits; the rule below decides whether the stored pair changes.
            if (e.Key != Key.Return) return;
            System.Windows.Controls.TextBox el = sender as System.Windows.Controls.TextBox;
            if (el != null)
            {
                // Text that does not parse leaves the value as it is. A changed number carries an
                // empty key; an unchanged one keeps the key picked in the database dialog.
                double d = 0.0;
                if (CCommonFunctions.TryStrToDouble(el.Text, out d) && this.Value.Value != d)
                {
                    this.Value = new KeyValuePair<string, double>("", d);
                }
            }
        }

        /// <summary>
        /// Applies the same rule as Return when focus leaves the box. The comparison is numeric, so
        /// typing "2.50" over a stored 2.5 changes nothing and keeps the key.
        /// </summary>
        private void txtValue_LostFocus(object sender, RoutedEventArgs e)
        {
            double d = 0.0;
            if (CCommonFunctions.TryStrToDouble(this.txtValue.Text, out d))
            {
                if (this.Value.Value != d)
                {
                    this.Value = new KeyValuePair<string, double>("", d);
                }
            }
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // The dialog's description is taken from the property's tooltip.
            DBDialogWindow dbDialog = new DBDialogWindow();
            dbDialog.Description = this._linkedProperty.ToolTip;
            // The database path and the current pair go to the dialog only when the property is a
            // CSelectDBPropery; otherwise the dialog opens without them.
            var dbProp = _linkedProperty as CSelectDBPropery;
            if(dbProp != null)
            {
                dbDialog.DBFilePath = dbProp.DBFilePath;
                dbDialog.getDBDialog().PrevDataValue = this.Value;
            }
            // ShowDialog returns a nullable bool. Only true applies the result; a false or null
            // return leaves the value as it was.
            if (dbDialog.ShowDialog() == true)
            {
                this.Value = dbDialog.getDBDialog().Result;
            }
        }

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
                return _linkedProperty == null ? "" : _linkedProperty.DisplayName;
            }
        }

        /// <summary>
        /// The number part of Value. Writing it throws the key away and stores an empty one.
        /// </summary>
        public double ValueProperty
        {
            get
            {
                return this.Value.Value;
            }

            set
            {
                this.Value = new KeyValuePair<string, double>("", value);
            }
        }

        public KeyValuePair<string, double> Value
        {
            get
            {
                // Unlinked, this returns a default pair: a null key and 0. Linked, the property is
                // cast to CSelectDBPropery, and any other type throws.
                return this._linkedProperty == null ? new KeyValuePair<string,double>() :
                    ((CSelectDBPropery)this._linkedProperty).getValue();
            }

            set
            {
                // A write to an unlinked editor is dropped and raises no notification.
                if (_linkedProperty != null)
                {
                    ((CSelectDBPropery)this._linkedProperty).setValue(value);
                    // The notification names ValueProperty rather than Value, so bindings on the
                    // number refresh.
                    this.OnPropertyChanged("ValueProperty");
                }
            }
        }

        public bool IsPropertyEnabled
        {
            get
            {
                return _linkedProperty == null ? false : !_linkedProperty.IsReadOnly;
            }
        }

        public double WidthEditField
        {
            get
            {
                return _linkedProperty == null ? -1 : _linkedProperty.WidthEditField;
            }
        }

        #region IPropertyEditor Members


        public ToolTip PropertyToolTip
        {
            get
            {
                if (_linkedProperty == null)
                    return null;
                string tipText = _linkedProperty.ToolTip;
                return string.IsNullOrWhiteSpace(tipText) ? null : new ToolTip()
                {
                    Content = tipText
                };
            }
        }
        #endregion
    }
}
