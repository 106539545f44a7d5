/*
 * A property-grid editor that shows its linked property as formatted text and, on every commit,
 * parses text back into it and calls onValueChangedByUser. Enter and loss of focus both commit the
 * text box content with no comparison, so each of them parses and notifies even when nothing was
 * edited. The browse button opens a FireFrequencyDialog bound to the same property. After it
 * closes, PropertyChanged for Value is raised so the text re-reads the result.
 */
using rsk.Controls.Dialogs;
using rsk.Objects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using telrara.Objects;
using telrara.Controls.PropertyEditors;

namespace rsk.Views.Controls.PropertyEditor
{
    /// <summary>
    /// Interaction logic for QjPropertyEditor.xaml
    /// </summary>
    public partial class QjPropertyEditor : UserControl, IPropertyEditor, INotifyPropertyChanged
    {
        private IProperty _linkedProperty;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler ev = PropertyChanged;
            if (ev != null)
            {
                PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
                ev(this, e);
            }
        }
        public QjPropertyEditor()
        {
            InitializeComponent();

            DataContext = this;
        }

        public void BeforeAddPropertyEditor()
        {

        }

        /// <summary>
        /// Only Return commits. The sender is used rather than a named field, so the handler works
        /// for any TextBox it is attached to.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }
            TextBox tb = sender as TextBox;

            if (tb != null)
            {
                Value = tb.Text;
            }
        }

        private void txtValue_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;

            if (tb != null)
            {
                Value = tb.Text;
            }
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // Needs a linked property, since its ToolTip is read without a null check; the dialog
            // gets that tooltip as its description.
            var dlg = new FireFrequencyDialog { LinkedProperty = _linkedProperty, Description = _linkedProperty.ToolTip };
            dlg.ShowDialog();

            // Raised whatever the dialog returned; the result of ShowDialog is not checked.
            OnPropertyChanged("Value");
        }

        #region IPropertyEditor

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
                if (_linkedProperty == null)
                {
                    return string.Empty;
                }

                return _linkedProperty.DisplayName;
            }
        }

        /// <summary>
        /// Empty text when no property is linked; otherwise the property's formatted string.
        /// </summary>
        public string Value
        {
            get
            {
                if (_linkedProperty == null)
                {
                    return string.Empty;
                }
                return _linkedProperty.ToFormattedString();
            }
            set
            {
                string val = value;
                if (_linkedProperty != null)
                {
                    // Parsing comes first, so the change notice follows the new text; without a
                    // property nothing happens.
                    _linkedProperty.parse(val);
                    _linkedProperty.onValueChangedByUser();
                }
            }
        }

        /// <summary>
        /// Null when no property is linked or the tooltip text is blank.
        /// </summary>
        public ToolTip PropertyToolTip
        {
            get
            {
                if (_linkedProperty == null)
                {
                    return null;
                }

                string str = _linkedProperty.ToolTip;
                if (string.IsNullOrWhiteSpace(str))
                {
                    return null;
                }

                return new ToolTip { Content = str };
            }
        }

        /// <summary>
        /// False with no linked property, otherwise the inverse of IsReadOnly.
        /// </summary>
        public bool IsPropertyEnabled
        {
            get
            {
                if (_linkedProperty == null)
                {
                    return false;
                }

                return !_linkedProperty.IsReadOnly;
            }
        }

        public double WidthEditField
        {
            get
            {
                // Returns -1 when no property is linked.
                if (_linkedProperty == null)
                {
                    return -1;
                }

                return _linkedProperty.WidthEditField;
            }
        }
        #endregion
    }
}
