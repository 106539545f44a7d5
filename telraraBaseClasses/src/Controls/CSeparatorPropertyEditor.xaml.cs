/*
 * A user control for a separator row that is bound to a property with an integer value. It exposes
 * the property's display name, value, enabled state, width and tooltip to its own bindings. With
 * no linked property, each getter returns a default.
 */
namespace telrara.Controls
{
    using telrara.Controls.PropertyEditors;
    using telrara.Objects;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for CSeparatorPropertyEditor.xaml
    /// </summary>
    public partial class CSeparatorPropertyEditor : UserControl, IPropertyEditor
    {
        /// <summary>
        /// Null until LinkedProperty is assigned; every getter checks for this.
        /// </summary>
        private IProperty _linkedProperty = null;

        public CSeparatorPropertyEditor()
        {
            this.InitializeComponent();
            // The control binds against itself, so the markup reads the properties below.
            this.DataContext = this;
        }

        /// <summary>
        /// Nothing to prepare before the editor is added.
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
                return _linkedProperty == null ? string.Empty : _linkedProperty.DisplayName;
            }
        }

        public int Value
        {
            get
            {
                // The as-cast yields null both when nothing is linked and when the property is not
                // a CProperty<int>, so either case reads as 0.
                var prop = _linkedProperty as CProperty<int>;
                return prop == null ? 0 : prop.getValue();
            }

            set
            {
                // Stores the value, then reports it as a user change. The write is dropped when
                // unlinked.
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
                // Enabled only for a linked property that is not read-only.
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
                // A blank or whitespace tooltip gives no tooltip at all.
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
