/*
 * An editor for a CStringListProperty whose items can be any objects. The value is handed back as
 * the matching item object when one exists, otherwise as the stored string, so the combo box can
 * select the actual list instance. When the property has no tooltip of its own, the combo box
 * shows the selected item's ToolTip instead. PropertyToolTip supplies the property's own tooltip
 * when there is one. Writes go through setValue and then onValueChangedByUser.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using telrara.Objects;

namespace telrara.Controls.PropertyEditors
{
    /// <summary>
    /// Interaction logic for StringListPropertyEditor.xaml
    /// </summary>
    public partial class StringListPropertyEditor : UserControl, IPropertyEditor
    {
        private IProperty _linkedProperty;
        public StringListPropertyEditor()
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
                _linkedProperty = value;
                CStringListProperty p = (CStringListProperty)_linkedProperty;
                // The binding is added only when items exist and the property has no tooltip text.
                // It reads SelectedItem.ToolTip from the combo box itself, one way, so items
                // without a ToolTip property show none.
                if (p.ItemsObject != null && string.IsNullOrWhiteSpace(_linkedProperty.ToolTip))
                {
                    Binding binding = new Binding
                    {
                        Path = new System.Windows.PropertyPath("(0).ToolTip", System.Windows.Controls.Primitives.Selector.SelectedItemProperty),
                        RelativeSource = new RelativeSource(RelativeSourceMode.Self),
                        Mode = BindingMode.OneWay,
                    };
                    cb.SetBinding(System.Windows.Controls.Primitives.Selector.ToolTipProperty, binding);
                }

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
        public object Value
        {
            get
            {
                if (_linkedProperty == null)
                    return string.Empty;

                CStringListProperty prop = (CStringListProperty)_linkedProperty;
                string val = prop.getValue();

                if (prop.ItemsObject != null)
                {
                    // Equals is called on each item with the string, so string items match by
                    // text. Other item types match only if their Equals accepts a string.
                    object obj = prop.ItemsObject.Find(x => x.Equals(val));
                    if (obj != null)
                        return obj;
                }
                // When no item matches, or there is no list, the raw string is returned instead.
                return val;
            }
            set
            {
                if (_linkedProperty != null)
                {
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

        public ToolTip PropertyToolTip
        {
            get
            {
                if (_linkedProperty == null)
                    return null;
                string tooltipString = _linkedProperty.ToolTip;

                // Returning null leaves the editor without a tooltip rather than with an empty
                // one.
                if (string.IsNullOrWhiteSpace(tooltipString))
                    return null;

                return new ToolTip { Content = tooltipString };
            }
        }

        #endregion
    }
}
