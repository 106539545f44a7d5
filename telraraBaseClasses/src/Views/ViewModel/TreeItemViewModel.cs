/*
 * Holds the bindable state of one tree node and announces each change of its text, expanded,
 * selected and drop-marker properties through PropertyChanged, so a bound view can redraw the
 * node. Children start empty and are filled by the caller. The node keeps a link to its parent,
 * and Tag holds the object it shows.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using telrara.Objects;

namespace telrara.Views.ViewModel
{
    /// <summary>
    /// One node of a bound object tree: its text, its object, its children and its expanded and
    /// selected states. InsertSelectionMarkerPosition tells whether a drop falls above or below it.
    /// </summary>
    public class TreeItemViewModel : INotifyPropertyChanged
    {
        private string _displayName;
        private bool _isExpanded;
        private bool _isSelected;
        /// <summary>
        /// Starts at Top, so a fresh node marks drops above itself.
        /// </summary>
        private VerticalAlignment _insertSelectionMarkerPosition = VerticalAlignment.Top;

        public TreeItemViewModel(TreeItemViewModel parent, bool isExpanded)
        {
            Parent = parent;
            // Set through the field, so construction raises no PropertyChanged.
            _isExpanded = isExpanded;
            Children = new ObservableCollection<TreeItemViewModel>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public TreeItemViewModel Parent { get; private set; }

        public ObservableCollection<TreeItemViewModel> Children { get; private set; }

        public IObject Tag { get; set; }

        public string DisplayName
        {
            get { return _displayName; }
            // The event is raised on every set, even when the value does not change.
            set { _displayName = value; onPropertyChanged("DisplayName"); }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { _isExpanded = value; onPropertyChanged("IsExpanded"); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; onPropertyChanged("IsSelected"); }
        }

        public VerticalAlignment InsertSelectionMarkerPosition
        {
            get { return _insertSelectionMarkerPosition; }
            set { _insertSelectionMarkerPosition = value; onPropertyChanged("InsertSelectionMarkerPosition"); }
        }

        private void onPropertyChanged(string name)
        {
            // With no subscribers the event is null, and invoking it would throw.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
