/*
 * A user control that edits a boolean property. It takes the name, checked state, enabled state,
 * width and tooltip from the linked IProperty, and its own properties act as the binding source.
 * While no property is linked, each getter returns a fixed default: empty text, false, -1 or no
 * tooltip.
 */
namespace telrara.Controls
{
    using telrara.Controls.PropertyEditors;
    using telrara.Objects;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for BoolPropertyEditor.xaml
    /// </summary>
    public partial class BoolPropertyEditor : UserControl, IPropertyEditor
    {
        /// <summary>
        /// The property being edited; it stays null until LinkedProperty is assigned.
        /// </summary>
        private IProperty _linkedProperty = null;

        public BoolPropertyEditor()
        {
            this.InitializeComponent();

            // Pointing DataContext at the control itself lets the markup bind straight to
            // PropertyName, Value and the other properties below.
            this.DataContext = this;
        }

        /// <summary>
        /// Nothing needs preparing here. The composite editor, by contrast, builds its child
        /// editors in this hook.
        /// </summary>
        public void BeforeAddPropertyEditor()
        {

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

        public bool Value
        {
            get
            {
                // An unlinked editor, or one linked to something other than a CProperty<bool>,
                // shows as false instead of throwing.
                if (_linkedProperty == null)
                    return false;
                CProperty<bool> prop = _linkedProperty as CProperty<bool>;
                return prop == null ? false : prop.getValue();
            }

            set
            {
                // The value is stored first and only then reported as a user change. With no
                // linked property the write is dropped.
                if (_linkedProperty != null)
                {
                    _linkedProperty.setValue(value);
                    _linkedProperty.onValueChangedByUser();
                }
            }
        }

        public bool IsPropertyEnabled
        {
            get
            {
                // Enabled only when a property is linked and it is not read-only.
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
                // No tooltip when unlinked or when the text is null, empty or whitespace, so no
                // empty popup appears. A new ToolTip is built on each read.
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
