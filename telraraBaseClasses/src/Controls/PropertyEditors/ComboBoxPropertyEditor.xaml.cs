/*
 * An editor for a CComboBoxProperty that binds to itself, exposes the property's items as Data,
 * and reads and writes the selected key-value pair straight through the linked property. Without a
 * linked property, the getters return neutral values: an empty name, a default pair, the disabled
 * state and width -1.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using telrara.Objects;

namespace telrara.Controls.PropertyEditors
{
    /// <summary>
    /// Interaction logic for ComboBoxPropertyEditor.xaml
    /// </summary>
    public partial class ComboBoxPropertyEditor : UserControl, IPropertyEditor
    {
        private IProperty _linkedProperty;
        public ComboBoxPropertyEditor()
        {
            InitializeComponent();
            this.DataContext = this;
            Data = null;
        }
        public void BeforeAddPropertyEditor()
        {
        }

        #region Свойства

        public Dictionary<string, object> Data { get; set; }

        public IProperty LinkedProperty
        {
            get { return _linkedProperty; }
            set
            {
                // The value must be a CComboBoxProperty: another type fails the cast and null
                // fails at p.Items. Data is set only here, so each relink replaces it.
                _linkedProperty = value;
                CComboBoxProperty p = (CComboBoxProperty)_linkedProperty;
                Data = p.Items;
            }
        }
        public string PropertyName
        {
            get
            {
                if (_linkedProperty == null)
                    return string.Empty;
                return _linkedProperty.DisplayName;
            }
        }
        public KeyValuePair<string, object> Value
        {

            get
            {
                if (_linkedProperty == null)
                    return new KeyValuePair<string,object>();
                return ((CComboBoxProperty)_linkedProperty).getValue();
            }
            set
            {
                // This setter stores the pair without calling onValueChangedByUser, unlike the
                // string-list editors.
                if (_linkedProperty != null)
                {
                    ((CComboBoxProperty)_linkedProperty).setValue(value);
                }
            }
        }
        public bool IsPropertyEnabled
        {
            get
            {
                if (_linkedProperty == null)
                    return false;
                return !_linkedProperty.IsReadOnly;
            }
        }
        public double WidthEditField
        {
            get
            {
                if (_linkedProperty == null)
                    return -1;
                return _linkedProperty.WidthEditField;
            }
        }
        #endregion
    }
}
