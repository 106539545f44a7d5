/*
 * Presents a CComboBoxLinkProperty as a combo box of name/object pairs taken from getObjectsList.
 * The current selection is a pair built from the linked object's getName and the object itself.
 * Setting Value passes only the object to setValue and then raises the user-change notification.
 * Data and Value cast the linked property to CComboBoxLinkProperty, so reading them with any other
 * linked type throws InvalidCastException.
 */
using telrara.Objects;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;


namespace telrara.Controls.PropertyEditors
{
    /// <summary>
    /// Logique d'interaction pour ComboBoxLinkPropertyEditor.xaml
    /// </summary>
    public partial class ComboBoxLinkPropertyEditor : UserControl, Controls.PropertyEditors.IPropertyEditor
    {
        /// <summary>
        /// Stays null until LinkedProperty is set; Data then returns null and Value returns an
        /// empty pair.
        /// </summary>
        private IProperty _linkedProperty = null;

        public ComboBoxLinkPropertyEditor()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        public void BeforeAddPropertyEditor()
        {
        }

        #region IPropertyEditor Membres

        public List<KeyValuePair<string,object>> Data
        {
            get
            {
                if (_linkedProperty == null) return null;
                // The list is fetched from the property again on every read.
                return ((CComboBoxLinkProperty)_linkedProperty).getObjectsList();
            }
        }

        public IProperty LinkedProperty
        {
            get { return _linkedProperty; }
            set { this._linkedProperty = value; }
        }

        public string PropertyName
        {
            get
            {
                if (_linkedProperty == null) return string.Empty;

                return _linkedProperty.DisplayName;
            }
        }
        public ToolTip PropertyToolTip
        {
            get
            {
                if (_linkedProperty == null) return null;

                string t = _linkedProperty.ToolTip;
                if (string.IsNullOrWhiteSpace(t)) return null;
                return new ToolTip() { Content = t };
            }
        }
        public KeyValuePair<string,object> Value
        {
            get
            {
                // The default pair has a null key and a null value.
                if (_linkedProperty == null) return new KeyValuePair<string,object>();

                IObject v = ((CComboBoxLinkProperty)_linkedProperty).getValue();
                // A linked property with no object selected also yields the empty pair.
                if (v == null) return new KeyValuePair<string, object>();

                // The key is the object's name, which serves as the text shown for the item.
                return new KeyValuePair<string,object>(v.getName(), v);
            }
            set
            {
                // Only value.Value reaches the property; the key is ignored.
                if (_linkedProperty != null)
                {
                    ((CComboBoxLinkProperty)_linkedProperty).setValue(value.Value);
                    _linkedProperty.onValueChangedByUser();
                }
            }
        }

        public bool IsPropertyEnabled
        {
            get
            {
                if (_linkedProperty == null) return false;

                return !_linkedProperty.IsReadOnly;
            }
        }

        public double WidthEditField
        {
            get
            {
                // Returns -1 while no property is linked.
                if (_linkedProperty == null) return -1;

                return _linkedProperty.WidthEditField;
            }
        }
        #endregion IPropertyEditor Membres

    }
}
