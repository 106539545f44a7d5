/*
 * A user control that shows a localized dictionary as a checkable drop-down list and reports the
 * ticked entries back through SelectedItems. Assigning ItemsSource rebuilds one Node per localized
 * key and re-ticks the current selection. Assigning SelectedItems clears the old ticks and ticks
 * the nodes whose titles match its keys. A checkbox click rebuilds SelectedItems from the ticked
 * nodes, refreshes Text from the getCalcValue delegate and then raises onSelectedChanged. Node
 * titles and SelectedItems keys are both localized strings, so the two sides match only through
 * LocalizerBus.getL.
 */
using telrara.Buses;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace rsk.Views.Controls.MultiSelectComboBoxWithGetCalcValue
{
    /// <summary>
    /// Interaction logic for MultiSelectComboBoxWithGetCalcValue.xaml
    /// </summary>
    public partial class MultiSelectComboBoxWithGetCalcValue : UserControl
    {
        /// <summary>
        /// Backing list for the drop-down; the same instance is handed to MultiSelectCombo each
        /// time, so it is cleared and refilled rather than replaced.
        /// </summary>
        private ObservableCollection<Node> _nodeList;

        /// <summary>
        /// Делегат - получение некоторого значения, которе будет выведено в comboBox,
        /// если ничего не выбрано
        /// </summary>
        /// <returns></returns>
        public delegate double GetCalcValue();
        /// <summary>
        /// Для получения значений из класса, в котором находится control
        /// </summary>
        public GetCalcValue getCalcValue;

        public MultiSelectComboBoxWithGetCalcValue()
        {
            InitializeComponent();

            _nodeList = new ObservableCollection<Node>();
        }

        /// <summary>
        /// The getter builds a new dictionary on every call, with each key passed through
        /// LocalizerBus.getL and the values unchanged; the raw keys are reachable only through
        /// GetValue.
        /// </summary>
        public Dictionary<string, object> ItemsSource
        {
            get
            {
                Dictionary<string, object> result = new Dictionary<string, object>();
                foreach (var KeyValue in (Dictionary<string, object>)GetValue(ItemsSourceProperty))
                {
                    // If two keys localize to the same text, Dictionary.Add throws an
                    // ArgumentException here.
                    result.Add(LocalizerBus.getL(KeyValue.Key),
                               KeyValue.Value);
                }
                return result;
            }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public Dictionary<string, object> SelectedItems
        {
            get { return (Dictionary<string, object>)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string DefaultText
        {
            get { return (string)GetValue(DefaultTextProperty); }
            set { SetValue(DefaultTextProperty, value); }
        }


        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(Dictionary<string, object>), typeof(MultiSelectComboBoxWithGetCalcValue),
                                        new FrameworkPropertyMetadata(null,
                                                                        new PropertyChangedCallback(OnItemsSourceChanged)));

        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register("SelectedItems", typeof(Dictionary<string, object>), typeof(MultiSelectComboBoxWithGetCalcValue),
                                        new FrameworkPropertyMetadata(null,
                                                                    new PropertyChangedCallback(OnSelectedItemsChanged)));

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiSelectComboBoxWithGetCalcValue c = (MultiSelectComboBoxWithGetCalcValue)d;
            // Rebuilding the nodes drops every check mark, so the current selection is reapplied.
            c.DisplayInControl();
            // Skipped while SelectedItems is still null, since SelectNodes enumerates it.
            if (c.SelectedItems != null)
                c.SelectNodes();
        }
        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiSelectComboBoxWithGetCalcValue c = (MultiSelectComboBoxWithGetCalcValue)d;
            // Old ticks are cleared only when a previous selection existed; the new selection is
            // then applied on top.
            if (e.OldValue != null)
                foreach (var node in c._nodeList)
                    node.IsSelected = false;
            c.SelectNodes();
            c.SetText();
        }


        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(MultiSelectComboBoxWithGetCalcValue),
                                                new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty DefaultTextProperty =
            DependencyProperty.Register("DefaultText", typeof(string), typeof(MultiSelectComboBoxWithGetCalcValue),
                                    new UIPropertyMetadata(string.Empty));


        /// <summary>
        /// Делегат - обработка события выбора
        /// </summary>
        public delegate void OnSelectedChanged();
        /// <summary>
        /// Raised after a click, once SelectedItems and Text reflect it; it is not raised when
        /// SelectedItems is assigned from code.
        /// </summary>
        public event OnSelectedChanged onSelectedChanged;

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;

            // SelectedItems is rebuilt before Text, so both are current when the delegate and the
            // onSelectedChanged handlers run.
            SetSelectedItems();
            SetText();

            if (onSelectedChanged != null)
            {
                onSelectedChanged();
            }
        }

        /// <summary>
        /// Ticks each node whose title equals a key of SelectedItems; keys with no matching node
        /// are ignored, and no node is unticked here.
        /// </summary>
        private void SelectNodes()
        {
            foreach (var keyValue in this.SelectedItems)
            {
                Node result = _nodeList.FirstOrDefault(i => i.Title == keyValue.Key);
                if (result != null)
                {
                    result.IsSelected = true;
                }
            }
        }
        /// <summary>
        /// Rebuilds SelectedItems in place from the ticked nodes. Because the dictionary is cleared
        /// and refilled rather than replaced, OnSelectedItemsChanged runs only when a new
        /// dictionary is assigned, which happens the first time the selection is null.
        /// </summary>
        private void SetSelectedItems()
        {
            if (this.SelectedItems == null)
                this.SelectedItems = new Dictionary<string, object>();

            this.SelectedItems.Clear();

            var allItemsString = LocalizerBus.getL("AllItems");
            foreach (var node in _nodeList)
            {
                // The localized "AllItems" node is never copied into the selection. ItemsSource is
                // rebuilt on each access here, and node titles are its localized keys, so the
                // indexer finds each title.
                if (node.IsSelected && node.Title != allItemsString && this.ItemsSource.Count > 0)
                {
                    this.SelectedItems.Add(node.Title, this.ItemsSource[node.Title]);
                }
            }
        }

        /// <summary>
        /// Replaces every node with an unticked one per localized key, in the dictionary's
        /// enumeration order.
        /// </summary>
        private void DisplayInControl()
        {
            _nodeList.Clear();
            foreach (var KeyValue in this.ItemsSource)
            {
                Node node = new Node(KeyValue.Key);
                _nodeList.Add(node);
            }

            MultiSelectCombo.ItemsSource = _nodeList;
        }

        private void SetText()
        {
            // Text shows the delegate's double through ToString with the current culture, for
            // example 12.5 as "12,5" under a culture that uses a comma, or "0" when no delegate is
            // set.
            if (getCalcValue != null)
            {
                this.Text = this.getCalcValue().ToString();
            }
            else
            {
                this.Text = "0";
            }

        }
    }

    /// <summary>
    /// Row model for the drop-down: a title and a tick state, each raising PropertyChanged on every
    /// set even when the value is unchanged, so bound checkboxes follow SelectNodes and resets.
    /// </summary>
    public class Node : INotifyPropertyChanged
    {
        public Node(string title) { this.Title = title; }

        private string _title;

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                NotifyPropertyChanged("Title");
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
