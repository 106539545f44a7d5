/*
 * Provides an editable combo box for a CComboBoxLinkProperty that narrows its drop-down list as
 * the user types. Data holds the name/object pairs, and OnFilter runs on the default collection
 * view of the combo box's ItemsSource. It keeps only the items whose key contains the text typed
 * before the caret, ignoring case. On Loaded, the template's editable text box is found and its
 * KeyUp is hooked. Each text key updates _filter, opens the drop-down and refreshes the view. New
 * Data or a new ItemsSource resets the filter. Value reads and writes the linked object as a
 * key/object pair.
 */
using telrara.Objects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace telrara.Controls.PropertyEditors
{
    public partial class ComboBoxWithFilterPropertyEditor : UserControl, IPropertyEditor, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Support
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Uses object.Equals to skip the assignment and the notification when the value is
        /// unchanged, and returns whether anything changed.
        /// </summary>
        public virtual bool SetProperty<T>(ref T storage, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (object.Equals(storage, value))
                return false;

            storage = value;
            RaisePropertyChanged(propertyName);

            return true;
        }

        public void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // The null-conditional call makes raising the event a no-op when no handlers are
            // attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion INotifyPropertyChanged Support

        #region MemberFields

        /// <summary>
        /// Stays null until LinkedProperty is set; the getters return fallbacks while it is null.
        /// </summary>
        private IProperty _linkedProperty = null;

        //TextBox inside Combox
        private TextBox cb_textbox = null;

        //ComboBox Dropdown part
        private Popup popup;

        /// <summary>
        /// An empty filter means every item is shown (see ShowAll).
        /// </summary>
        private string _filter = string.Empty;

        /// <summary>
        /// These keys count as navigation or confirmation; Cmb_KeyUp handles them without
        /// rebuilding the filter.
        /// </summary>
        private Key[] keys = new[] { Key.Tab, Key.Return, Key.Escape, Key.Left, Key.Up, Key.Right, Key.Down, Key.Delete };

        /// <summary>
        /// The list instance is kept for the life of the control; the Data setter clears it and
        /// refills it in place.
        /// </summary>
        List<KeyValuePair<string, object>> _Data = new List<KeyValuePair<string, object>>();
        #endregion MemberFields

        #region Constructor
        public ComboBoxWithFilterPropertyEditor()
        {
            InitializeComponent();
            this.DataContext = this;
            // After initializing
            // get the items collection change notification and assign to our collection
            // [WPF system generates instance of CollectionView for ItemsSource 
            // you cannot replace it so just reset it]
            Data = null;
            //INITIALIZE EVEN IF null

            var dpd1 = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ComboBox.ItemsSourceProperty, typeof(ComboBox));

            // Watches ItemsSource on cb, so any new source passes through ResetFilter and gets
            // OnFilter or a cleared filter.
            if (dpd1 != null)
            {
                dpd1.AddValueChanged(cb, ItemsSourceChangedHandler);
            }
        }
        #endregion Constructor

        public void BeforeAddPropertyEditor()
        {

        }

        #region Filter
        private bool OnFilter(object o)
        {
            // Every item must be a KeyValuePair<string, object>; any other item type throws here.
            var s = (KeyValuePair<string, object>)o;
            bool isCorrectMember = false;
            

            //checking ShowAll as first deminish the usage of IndexOf method
            if (ShowAll)
                isCorrectMember = true;
            else
                isCorrectMember = s.Key.IndexOf(_filter, StringComparison.InvariantCultureIgnoreCase) != -1;

            // For example, with _filter "ab", the keys "Cab" and "ABC" pass, but "Ba" does not.
            return isCorrectMember;
        }
        private bool ShowAll { get { return string.IsNullOrEmpty(_filter); } }
        #endregion Filter

        #region ComboBox Event Handler
        /// <summary>
        /// Attached in UserControl_Loaded to the combo box's inner text box, so it runs only after
        /// that text box has been found.
        /// </summary>
        private void Cmb_KeyUp(object sender, KeyEventArgs e)
        {
            //handle key press

            if (keys.Contains(e.Key))
            {
                if (e.Key == Key.Down)
                {
                    // Runs only when another item follows the current one, and it leaves
                    // SelectedIndex at the value it had before the two steps; the key is marked
                    // handled in every case.
                    if (cb.SelectedIndex + 1 < cb.Items.Count)
                    {
                        cb.SelectedIndex++;
                        cb.SelectedIndex--;
                    }
                    e.Handled = true;
                    return;
                }
                // If part of the text is selected, the caret moves to the end of the text, so the
                // full text stays as entered.
                if (e.Key == Key.Return)
                {
                    //When confirmed user input
                    if (cb_textbox.SelectionLength > 0)
                        cb_textbox.SelectionStart = cb_textbox.Text.Length;
                    e.Handled = true;
                }

                // The other listed keys return without changing the filter.
                return;
            }
            //or text has changed
            _filter = cb_textbox.Text.Substring(0, cb_textbox.SelectionStart);
            // Keeps only the text before the caret and drops the rest. For example, with "Paris"
            // and the caret after "Par", both _filter and the text become "Par", and the caret
            // stays at 3.
            cb_textbox.Text = _filter;
            cb_textbox.SelectionStart = _filter.Length;

            // This is the same default view on which ResetFilter installed OnFilter.
            var itemsViewOriginal = (CollectionView)CollectionViewSource.GetDefaultView(cb.ItemsSource);
            if (cb.IsDropDownOpen == false)
            {
                // Opens the list on the first typed character and moves focus back to the combo
                // box.
                cb.IsDropDownOpen = true;
                cb.Focus();
            }

            // The view is null when there is no ItemsSource, and refreshing is skipped.
            if (itemsViewOriginal != null)
            {
                //NOTE!!! : THE FOLLOWING COMMAND IS VERY TIME CONSUMING !!!
                itemsViewOriginal.Refresh();
            }
        }

        /// <summary>
        /// Whenever text is selected, the selection start is moved back to the end of the typed
        /// filter, e.g. to position 3 for the filter "Par".
        /// </summary>
        private void cb_KeyUp(object sender, KeyEventArgs e)
        {
            //when left and arrow keys pressed to navigate inside the used text
            //the selection end point will prone to change
            if (cb_textbox.SelectionLength > 0)
                cb_textbox.SelectionStart = _filter.Length;
        }

        private void cb_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (keys.Contains(e.Key))
            {
                return;
            }
        }

        #endregion ComboBox Event Handler

        #region IPropertyEditor Membres

        public List<KeyValuePair<string, object>> Data
        {
            get { return _Data; }
            set
            {
                // A null value leaves Data empty rather than null.
                _Data.Clear();
                if (value != null)
                    _Data.AddRange(value);

                // Notifies bindings first, then clears any active filter so the new items show
                // unfiltered.
                RaisePropertyChanged("Data");
                ResetFilter();
            }
        }

        public IProperty LinkedProperty
        {
            get { return _linkedProperty; }
            set
            {
                _linkedProperty = value;
                // The cast throws for any property that is not a CComboBoxLinkProperty; each new
                // link reloads Data from getObjectsList.
                CComboBoxLinkProperty prop = (CComboBoxLinkProperty)_linkedProperty;
                Data = prop.getObjectsList();
            }

        }

        /// <summary>
        /// Does nothing while ItemsSource is null. The first call with a source installs OnFilter
        /// on its default view; later calls empty _filter and refresh the view, so all items show
        /// again.
        /// </summary>
        void ResetFilter()
        {
            if (cb.ItemsSource != null)
            {
                var itemsView = (CollectionView)CollectionViewSource.GetDefaultView(cb.ItemsSource);
                if (itemsView.Filter != null)
                {
                    _filter = string.Empty;
                    itemsView.Refresh();
                }
                else
                {
                    itemsView.Filter = OnFilter;
                }
            }
        }

        public string PropertyName
        {
            get
            {
                if (_linkedProperty == null) return string.Empty;

                return _linkedProperty.DisplayName;
            }
        }

        /// <summary>
        /// Methode get return selected values in combobox
        /// Methode set select value in combobox Items.
        /// value is object entity to select.
        /// </summary>
        public KeyValuePair<string, object> Value
        {
            get
            {
                if (_linkedProperty == null) return  new KeyValuePair<string, object>();

                CComboBoxLinkProperty prop = (CComboBoxLinkProperty)_linkedProperty;
                // When no object is linked, the pair "<null>" with a null object is returned.
                if (prop.getValue() == null) return new KeyValuePair<string, object>("<null>", null);
                // A GetSpecificKey delegate on the property can build the pair itself; otherwise
                // the object's getName becomes the key.
                if (prop.GetSpecificKey != null)
                    return prop.GetSpecificKey(prop.getValue());
                else
                return new KeyValuePair<string, object>(prop.getValue().getName(), prop.getValue());
            }

            set
            {
                //show last items
                if (!ShowAll)
                    ResetFilter();

                // Only the object part is stored, and no user-change notification is raised here.
                if (_linkedProperty != null)
                    ((CComboBoxLinkProperty)_linkedProperty).setValue(value.Value);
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

        public bool IsEditableEnabled
        {
            get
            {
                // Editing the text follows the same read-only rule as the property itself.
                return IsPropertyEnabled;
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


        #region Event Handler

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Template parts can be looked up only once the template is applied, which is why this
            // runs on Loaded. PART_EditableTextBox and PART_Popup are the standard ComboBox part
            // names.
            cb_textbox = cb.Template.FindName("PART_EditableTextBox", cb) as TextBox;

            if (cb_textbox != null)
            {
                // Typing filters the list only if the inner text box was found.
                cb_textbox.KeyUp += Cmb_KeyUp;

                //get the dropdown part of the combobox from its template
                popup = cb.Template.FindName("PART_Popup", cb) as Popup;
            }
        }

        #endregion Event Handler

        private void ItemsSourceChangedHandler(object sender, EventArgs e)
        {
            // Any change of source clears or installs the filter through ResetFilter.
            ResetFilter();
        }

    }
}
