/*
 * A user control that holds one child editor for each sub-property of a CCompositeProperty,
 * stacked in a panel. The caller supplies a factory that maps an IProperty to an editor element.
 * BeforeAddPropertyEditor runs that factory, so LinkedProperty must be set before it is called.
 * The panel is never cleared, so each further call appends another full set of child editors.
 */
namespace telrara.Controls
{
    using telrara.Controls.PropertyEditors;
    using telrara.Objects;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for CompositePropertyEditor.xaml
    /// </summary>
    public partial class CompositePropertyEditor : UserControl, IPropertyEditor
    {
        /// <summary>
        /// Factory that returns the editor element for a sub-property. If it is null, no child
        /// editors are built.
        /// </summary>
        private Func<IProperty, UIElement> _getPropertyEditor;
        private IProperty _linkedProperty = null;

        public CompositePropertyEditor(Func<IProperty, UIElement> getPropertyEditor)
        {
            this.InitializeComponent();

            this.DataContext = this;

            _getPropertyEditor = getPropertyEditor;
        }

        public void BeforeAddPropertyEditor()
        {
            // Does nothing unless the linked property is a CCompositeProperty and a factory was
            // given.
            var compProp = _linkedProperty as CCompositeProperty;
            if ((compProp != null) && (_getPropertyEditor != null))
            {
                var getPropEditor = _getPropertyEditor;
                // Child editors are added in the order GetProperties returns them.
                foreach (IProperty prop in compProp.GetProperties())
                {
                    UIElement pe = getPropEditor(prop);
                    IPropertyEditor ipe = pe as IPropertyEditor;
                    // Only elements that implement IPropertyEditor get their label adjusted and
                    // their property linked. Any other element is still added to the panel
                    // unchanged.
                    if (ipe != null)
                    {
                        var uc = pe as UserControl;
                        if (uc != null)
                        {
                            // Looks up a Label named propName inside the child. A width of 0
                            // removes the label space when the sub-property has no display name,
                            // and NaN restores automatic sizing.
                            Label label = uc.FindName("propName") as Label;
                            if (label != null)
                            {
                                if (string.IsNullOrEmpty(prop.DisplayName))
                                    label.Width = 0;
                                else label.Width = double.NaN;
                            }
                        }

                        ipe.LinkedProperty = prop;
                    }
                    // Every element the factory returns is appended to the panel, whether or not
                    // it is an IPropertyEditor.
                    this.spnlProperties.Children.Add(pe);
                }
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

        #region IPropertyEditor Members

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
                // -1 when unlinked; otherwise the property's own width.
                return _linkedProperty == null ? -1 : _linkedProperty.WidthEditField;
            }
        }


        public ToolTip PropertyToolTip
        {
            get
            {
                // A blank or whitespace tooltip gives no tooltip.
                if (_linkedProperty == null)
                    return null;
                string propTip = _linkedProperty.ToolTip;
                return string.IsNullOrWhiteSpace(propTip) ? null : new ToolTip()
                {
                    Content = propTip
                };
            }
        }
        #endregion
    }
}
