/*
 * Shows a CComboBoxMultiProperty through a multi-select combo box. Setting LinkedProperty fills
 * the box's items and gives it the property's SelectedItems. It then subscribes to the box's
 * selection callback and writes the current selection into the property's value. After that, each
 * selection change calls onValueChanged on the property, not onValueChangedByUser.
 */
using telrara.MultiSelectComboBox;
using telrara.Objects;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace telrara.Controls.PropertyEditors
{
    /// <summary>
    /// Logique d'interaction pour CheckBoxMultiSelectPropertyEditor.xaml
    /// </summary>
    public partial class ComboBoxMultiSelectPropertyEditor : UserControl, Controls.PropertyEditors.IPropertyEditor
    {
        /// <summary>
        /// Stays null until LinkedProperty is set; the getters return fallbacks while it is null.
        /// </summary>
        private IProperty _linkedProperty = null;

        public ComboBoxMultiSelectPropertyEditor()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        public void BeforeAddPropertyEditor()
        {

        }

        #region IPropertyEditor Membres

        public IProperty LinkedProperty
        {
            get { return _linkedProperty; }
            set
            {
                this._linkedProperty = value;
                // The assigned value must be a CComboBoxMultiProperty; the cast throws for any
                // other type.
                telrara.Objects.CComboBoxMultiProperty prop = (CComboBoxMultiProperty)_linkedProperty;
                // When the property supplies a getItems delegate, the items come from calling it;
                // otherwise the fixed Items list is used.
                if (prop.getItems != null)
                    comboBox.ItemsSource = prop.getItems();
                else
                    comboBox.ItemsSource = prop.Items;
                // The combo box receives the property's own SelectedItems object.
                comboBox.SelectedItems = prop.SelectedItems;
                comboBox.onSelectedChanged += onSelectedChanged;
                prop.setValue(prop.SelectedItems);

            }
        }

        private void onSelectedChanged()
        {
            // Forwards each selection change to the property's general change notification.
            _linkedProperty.onValueChanged();
        }

        public string PropertyName
        {
            get
            {
                if (_linkedProperty == null) return string.Empty;

                return _linkedProperty.DisplayName;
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
                if (_linkedProperty == null) return -1;

                return _linkedProperty.WidthEditField;
            }
        }

        public ToolTip PropertyToolTip
        {
            get
            {
                if (_linkedProperty == null) return null;

                string t = _linkedProperty.ToolTip;
                if (string.IsNullOrWhiteSpace(t)) return null;
                return new ToolTip() { Content = t };
            }
        }
        #endregion IPropertyEditor Membres


    }
}
