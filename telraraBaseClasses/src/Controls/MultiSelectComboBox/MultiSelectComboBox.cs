/*
 * A WPF control that hosts one ComboBox and rebuilds all its CheckBox items whenever ItemsSource
 * or SelectedItems is assigned, ticking those whose key is in SelectedItems. A click on any box
 * rebuilds the selection from every ticked box, refreshes the text and raises onSelectedChanged.
 * Assigning either property raises nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using telrara.Buses;

namespace telrara.MultiSelectComboBox
{
    /// <summary>
    /// A read-only combo box whose items are check boxes, one for each key of ItemsSource; the
    /// checked ones are copied into SelectedItems and the text lists them.
    /// </summary>
    public class MultiSelectComboBox : UserControl
    {
        /// <summary>
        /// Being editable lets Text show the joined selection, which matches no item, while
        /// read-only keeps the user from typing.
        /// </summary>
        private readonly ComboBox _comboBox = new ComboBox() { IsEditable = true, IsReadOnly = true };
        private Dictionary<string, object> _itemsSource;
        private Dictionary<string, object> _selectedItems;

        public delegate void OnSelectedChanged();
        public event OnSelectedChanged onSelectedChanged;

        public MultiSelectComboBox()
        {
            Content = _comboBox;
        }

        public Dictionary<string, object> ItemsSource
        {
            get { return _itemsSource; }
            set { _itemsSource = value; displayInControl(); }
        }

        public Dictionary<string, object> SelectedItems
        {
            get { return _selectedItems; }
            set { _selectedItems = value; displayInControl(); }
        }

        private void displayInControl()
        {
            _comboBox.Items.Clear();
            if (_itemsSource != null)
            {
                foreach (string key in _itemsSource.Keys)
                {
                    CheckBox checkBox = new CheckBox() { Content = LocalizerBus.getL(key), Tag = key };
                    // With no SelectedItems, every box starts unticked.
                    checkBox.IsChecked = _selectedItems != null && _selectedItems.ContainsKey(key);
                    checkBox.Click += checkBox_Click;
                    _comboBox.Items.Add(checkBox);
                }
            }
            setText();
        }

        private void checkBox_Click(object sender, RoutedEventArgs e)
        {
            // The same dictionary is emptied and refilled, so a dictionary passed to SelectedItems
            // reflects later clicks.
            if (_selectedItems == null) _selectedItems = new Dictionary<string, object>();
            _selectedItems.Clear();
            foreach (CheckBox checkBox in _comboBox.Items)
            {
                // Tag holds the key, and the value comes from ItemsSource. Selected entries follow
                // the order of the items.
                if (checkBox.IsChecked == true) _selectedItems.Add((string)checkBox.Tag, _itemsSource[(string)checkBox.Tag]);
            }
            setText();
            if (onSelectedChanged != null) onSelectedChanged();
        }

        private void setText()
        {
            // Keys are localised and joined with ", ". A null or empty selection gives empty text.
            _comboBox.Text = _selectedItems == null ? string.Empty : string.Join(", ", _selectedItems.Keys.Select(LocalizerBus.getL));
        }
    }
}
