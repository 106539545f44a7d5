/*
 * A user control that shows a property as text and has an action button beside it. Pressing Return
 * in the text box passes the text to the property's parse through Value. Clicking the button, or
 * calling EmulateClick, runs the linked CButtonActionProperty's ClickAction. Each assignment to
 * LinkedProperty also decides whether the button is shown. The top margin comes from the
 * property's UpMargin.
 */
namespace telrara.Controls
{
    using telrara.Controls.PropertyEditors;
    using telrara.Objects;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for CButtonActionPropertyEditor.xaml
    /// </summary>
    public partial class CButtonActionPropertyEditor : UserControl, IPropertyEditor
    {
        private IProperty _linkedProperty = null;

        public CButtonActionPropertyEditor()
        {
            this.InitializeComponent();
            this.DataContext = this;
        }

        public void BeforeAddPropertyEditor()
        {

        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return commits the text, so typing alone does not change the property.
            if (e.Key != Key.Return) return;
            TextBox el = sender as TextBox;
            if (el != null)
                this.Value = el.Text;
        }


        /// <summary>
        /// Runs the button's action from code as if the user had clicked. The null event args are
        /// never read by button_Click.
        /// </summary>
        public void EmulateClick()
        {
            button_Click(button, null);
        }
        private void button_Click(object sender, RoutedEventArgs e)
        {
            // The linked property is cast to CButtonActionProperty. Any other linked type throws
            // InvalidCastException when clicked.
            if (_linkedProperty != null)
                ((CButtonActionProperty)_linkedProperty).ClickAction();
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

                // Button visibility is recomputed on every assignment, including an assignment of
                // null.
                OnAfterSetLinkedProperty();
            }
        }

        private void OnAfterSetLinkedProperty()
        {
            // The button is visible by default. It is collapsed only for a CFilePathProperty whose
            // IsContentVisible is false; null and other types keep it visible.
            var visibility = Visibility.Visible;
            CFilePathProperty filePathProp = _linkedProperty as CFilePathProperty;
            if ((filePathProp != null) && (!filePathProp.IsContentVisible))
            {
                visibility = Visibility.Collapsed;
            }
            this.button.Visibility = visibility;
        }

        public string PropertyName
        {
            get
            {
                return _linkedProperty == null ? string.Empty : _linkedProperty.DisplayName;
            }
        }

        public string Value
        {
            get
            {
                // Shows the property's ToString. The setter hands the text to parse, so conversion
                // and validation belong to the property.
                return _linkedProperty == null ? string.Empty : _linkedProperty.ToString();
            }

            set
            {
                var val = value;
                if (_linkedProperty != null)
                {
                    _linkedProperty.parse(val);
                }
            }
        }

        /// <summary>
        /// Reads the linked property directly, so PropertyMargin may only be read once
        /// LinkedProperty is set.
        /// </summary>
        private double UpMargin
		{
			get
			{
                return _linkedProperty.UpMargin;
			}
		}


        public Thickness PropertyMargin
        {
            get
            {
                // The left margin is fixed at 5 and the top comes from the property. For example,
                // UpMargin 8 gives Thickness(5, 8, 0, 0).
                return new Thickness(5, UpMargin, 0, 0);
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
