/*
 * An editor for a CStringListProperty that shows its ItemsObject list and reads and writes the
 * value as a plain string. Each write goes through setValue and then onValueChangedByUser, in that
 * order. With no linked property, the getters return an empty name and value, the disabled state
 * and width -1.
 */
using System.Windows.Controls;
using telrara.Objects;

namespace telrara.Controls.PropertyEditors
{
    /// <summary>
    /// Interaction logic for StringListLocalizationPropertyEditor.xaml
    /// </summary>
    public partial class StringListLocalizationPropertyEditor : UserControl, IPropertyEditor
    {
        private IProperty _linkedProperty;
        public StringListLocalizationPropertyEditor()
        {
            this.InitializeComponent();
            this.DataContext = this;
            Data = null;
        }

        public void BeforeAddPropertyEditor()
        {
        }

        #region Свойства

        public System.Collections.Generic.List<object> Data { get; set; }

        public IProperty LinkedProperty
        {
            get { return _linkedProperty; }
            set
            {
                // This requires a non-null CStringListProperty: null fails at p.ItemsObject and
                // another type fails the cast.
                _linkedProperty = value;
                CStringListProperty p = (CStringListProperty)_linkedProperty;
                Data = p.ItemsObject;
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
        public string Value
        {

            get
            {
                if (_linkedProperty == null)
                    return string.Empty;
                return ((CStringListProperty)_linkedProperty).getValue();
            }
            set
            {
                if (_linkedProperty != null)
                {
                    // The value is stored before onValueChangedByUser runs, so that call already
                    // sees the new value.
                    CStringListProperty p = (CStringListProperty)_linkedProperty;
                    p.setValue(value);
                    p.onValueChangedByUser();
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
