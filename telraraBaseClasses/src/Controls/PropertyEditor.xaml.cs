/*
 * Provides a general text editor for a linked property. It displays the property's formatted
 * string and commits typed text on Enter by parsing it into the property. It also exposes the
 * display name, tooltip, enabled state and width hints to bindings through a DataContext set to
 * itself.
 */
using telrara.Objects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace telrara.Controls
{
    /// <summary>
    /// Logique d'interaction pour PropertyEditor.xaml
    /// </summary>
    public partial class PropertyEditor : UserControl, Controls.PropertyEditors.IPropertyEditor
    {
        /// <summary>
        /// Stays null until LinkedProperty is set; each getter returns a fallback while it is null.
        /// </summary>
        private IProperty _linkedProperty = null;

        public PropertyEditor()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        public void BeforeAddPropertyEditor()
        {

        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter commits; other keys leave the property untouched.
            if(e.Key != Key.Return) return;

            TextBox txt = sender as TextBox;
            if(txt != null)
            {
                Value = txt.Text;
            }
        }

        #region IPropertyEditor Membres

        public IProperty LinkedProperty
        {
            get { return _linkedProperty; }
            // Only stores the reference; nothing on the control is refreshed here.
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
                // Returns no tooltip when nothing is linked or when the property's tooltip text is
                // blank, so an empty tooltip never shows.
                if (_linkedProperty == null) return null;

                string t = _linkedProperty.ToolTip;
                if (string.IsNullOrWhiteSpace(t)) return null;
                return new ToolTip() { Content = t };
            }
        }
        public string Value
        {
            get
            {
                if (_linkedProperty == null) return string.Empty;

                // Shows ToFormattedString, while the setter parses whatever raw text the user
                // typed.
                return _linkedProperty.ToFormattedString();
            }
            set
            {
                string v = value;

                if (_linkedProperty != null)
                {
                    // Parses first, so the notification that follows sees the new value.
                    _linkedProperty.parse(v);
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

        public double MinWidthEditField
        {
            get
            {
                // Returns 0 while no property is linked.
                if (_linkedProperty == null) return 0;

                return _linkedProperty.MinWidthEditField;
            }
        }

        #endregion IPropertyEditor Membres
    }
}
