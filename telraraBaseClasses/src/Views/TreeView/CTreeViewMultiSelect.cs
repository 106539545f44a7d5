/*
 * Shows model objects as a tree in a WPF TreeView and keeps its selection in step with the shared
 * cursor. linkWithControl attaches the handlers, update rebuilds the TreeItemViewModel nodes from
 * the objects of the registered class names, and selection events set the cursor through
 * setCurrentObject. _selectedItems holds the nodes marked selected and is rewritten by update,
 * onSelectedItemChanged and selectNode; _isChangeCursorLocked keeps a rebuild from moving the
 * cursor. initialize must run before addClassName or update, since it creates the class name list
 * and the tree builder. Work that touches nodes from another thread is passed to the TreeView's
 * dispatcher.
 */
using telrara.Buses;
using telrara.Executors;
using telrara.Objects;
using telrara.Views.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using telrara.Info;
using Tree = telrara.Utils.Tree;

namespace telrara.Views.TreeView
{
    /// <summary>
    /// The view-model twin of CTreeView: the TreeView shows TreeItemViewModel nodes (the window's
    /// template binds DisplayName, Children, IsExpanded and IsSelected), built by the subclass's
    /// createTreeViewItems. A click selects one node and Ctrl+click adds or removes one; the
    /// selection goes to the cursor as one object or a CGroupObject. A drag carries the cursor
    /// object; the drop marks the half of the node it fell on and goes to onTrvDrop.
    /// </summary>
    public abstract class CTreeViewMultiSelect : CCursorView
    {
        /// <summary>
        /// Null until linkWithControl gets a TreeView; update, selectNode and the message handlers
        /// return early while it is null.
        /// </summary>
        protected System.Windows.Controls.TreeView _trv;
        protected List<string> _classNames;
        protected ContextMenu _contextMenu = null;
        /// <summary>
        /// -1 means no query is set; onContextMenuOpening skips any value of 0 or less.
        /// </summary>
        int _createContextMenuQueryCode = -1;
        Tree.CTreeBuilder _treeBuilder;
        /// <summary>
        /// Hidden top node whose Children feed ItemsSource; update swaps in a new one, so nodes
        /// held from before a rebuild no longer belong to the tree.
        /// </summary>
        TreeItemViewModel _root = new TreeItemViewModel(null, true);
        /// <summary>
        /// Kept in step with each node's IsSelected flag by onSelectedItemChanged and selectNode.
        /// </summary>
        List<TreeItemViewModel> _selectedItems = new List<TreeItemViewModel>();
        MultiSelector<TreeItemViewModel> _multiSelector = new MultiSelector<TreeItemViewModel>();
        /// <summary>
        /// True while update rebuilds the nodes, so SelectedItemChanged events raised then leave
        /// the cursor alone.
        /// </summary>
        bool _isChangeCursorLocked = false;
        /// <summary>
        /// Where the last left press happened, in window coordinates, used to measure drag
        /// distance.
        /// </summary>
        Point _startPoint;

        /// <summary>
        /// Subscribes to message codes 4 (property changed), 6 (expand all) and 7 (collapse all).
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            _classNames = new List<string>();
            _treeBuilder = new Tree.CTreeBuilder();
            MessageBus.subscribeToMessage((int)MessageCode.OBJECT_PROPERTY_CHANGED, onObjectPropertyChanged);
            MessageBus.subscribeToMessage((int)MessageCode.EXPAND_ALL_TREE_VIEW_ITEMS, args => onExpandItems(true));
            MessageBus.subscribeToMessage((int)MessageCode.COLLAPSE_ALL_TREE_VIEW_ITEMS, args => onExpandItems(false));
        }

        public override void linkWithControl(object control)
        {
            _trv = control as System.Windows.Controls.TreeView;
            if (_trv == null)
                return;
            _trv.ItemsSource = _root.Children;
            // A selected item that is not a TreeItemViewModel arrives as null, which
            // onSelectedItemChanged ignores.
            _trv.SelectedItemChanged += (sender, e) => onSelectedItemChanged(e.NewValue as TreeItemViewModel);
            _trv.PreviewKeyDown += onPreviewKeyDown;
            _trv.PreviewMouseLeftButtonDown += (sender, e) => _startPoint = e.GetPosition(null);
            _trv.PreviewMouseRightButtonDown += onPreviewMouseRightButtonDown;
            _trv.PreviewMouseMove += onPreviewMouseMove;
            _trv.AllowDrop = true;
            _trv.DragOver += onDragOver;
            // Handled is set after the override runs, so the drop goes no further up the element
            // tree.
            _trv.Drop += (sender, e) => { onTrvDrop(sender, e); e.Handled = true; };
            // The menu is read now and set only by setCreateContextMenuQueryCode, so that call
            // must come first for the tree to get a menu.
            _trv.ContextMenu = _contextMenu;
            _trv.ContextMenuOpening += onContextMenuOpening;
        }

        protected virtual bool CanDragObject(object drag_object)
        {
            return true;
        }

        protected virtual void onTrvDrop(object sender, DragEventArgs e)
        {
        }

        protected virtual List<string> getClassNamesList()
        {
            return _classNames;
        }

        protected virtual IComparer<Tree.CTreeItem> GetTreeNodeObjectComparer()
        {
            return new DefaultTreeNodeObjectComparer();
        }

        /// <summary>
        /// Adds under parentViewItem a node for each child of parentItem, recursively.
        /// isExpandedTable holds the nodes that were expanded before the rebuild; it is empty when
        /// the cursor held no object.
        /// </summary>
        protected abstract void createTreeViewItems(Tree.CTreeItem parentItem, TreeItemViewModel parentViewItem, Dictionary<object, bool> isExpandedTable);

        protected void addClassName(string className)
        {
            // Duplicates are skipped, so each class name appears once in the list sent to the
            // model.
            if (!_classNames.Contains(className))
                _classNames.Add(className);
        }

        protected void setCreateContextMenuQueryCode(int queryCode)
        {
            _createContextMenuQueryCode = queryCode;
            if (_contextMenu == null)
                _contextMenu = new ContextMenu();
        }

        /// <summary>
        /// Rebuilds the nodes from the model, keeping the expanded ones while the cursor holds an
        /// object, then reselects the cursor object.
        /// </summary>
        public override void update()
        {
            if (_trv == null)
                return;
            // From another thread, update reposts itself to the UI thread without waiting and
            // returns, so the rebuild happens later.
            if (!_trv.Dispatcher.CheckAccess())
            {
                _trv.Dispatcher.BeginInvoke(new Action(update));
                return;
            }
            Dictionary<object, bool> isExpandedTable = new Dictionary<object, bool>();
            // With no cursor object the table stays empty and no expanded state carries over into
            // the rebuilt nodes.
            if (_model.Cursor.Object != null)
                saveItemExpandedState(_root, isExpandedTable);

            // The builder's items become children of one new top item, giving createTreeViewItems
            // a single parent to walk.
            Tree.CTreeItem top = new Tree.CTreeItem();
            foreach (Tree.CTreeItem item in _treeBuilder.createTree(_model.getObjectsByClassNames(getClassNamesList())))
                top.addItem(item);
            _isChangeCursorLocked = true;
            _root = new TreeItemViewModel(null, true);
            _selectedItems.Clear();
            createTreeViewItems(top, _root, isExpandedTable);
            // ItemsSource is set again because _root was replaced; otherwise the old nodes would
            // still be shown.
            _trv.ItemsSource = _root.Children;
            _isChangeCursorLocked = false;
            // _selectedItems was cleared at the rebuild, so the cursor object's new node is never
            // skipped as already selected.
            selectNode(getCurrentObject());
        }

        public override void onCursorChanged()
        {
            base.onCursorChanged();
            selectNode(getCurrentObject());
        }

        void saveItemExpandedState(TreeItemViewModel item, Dictionary<object, bool> isExpandedTable)
        {
            foreach (TreeItemViewModel child in item.Children)
            {
                // Keys are the model objects rather than nodes, so the state outlives the nodes
                // that update replaces; untagged nodes are not kept.
                if (child.Tag != null && child.IsExpanded)
                    isExpandedTable[child.Tag] = true;
                saveItemExpandedState(child, isExpandedTable);
            }
        }

        void onSelectedItemChanged(TreeItemViewModel item)
        {
            if (_isChangeCursorLocked || item == null)
                return;
            // GetSelectionChanges receives a copy of the selection, not _selectedItems, which this
            // loop edits.
            foreach (TreeItemViewModel changed in _multiSelector.GetSelectionChanges(new List<TreeItemViewModel>(_selectedItems), item).ChangedItems)
            {
                // Each changed node flips: Remove returns true for a selected node, which becomes
                // unselected; any other node is marked and added. With {A} selected and A, B
                // changed, the result is {B}.
                changed.IsSelected = !_selectedItems.Remove(changed);
                if (changed.IsSelected)
                    _selectedItems.Add(changed);
            }
            // Untagged nodes are dropped and Distinct merges nodes of one object: nodes for X, X
            // and Y give a group of X and Y.
            List<IObject> objects = _selectedItems.Where(x => x.Tag != null).Select(x => x.Tag).Distinct().ToList();
            // When no tagged node is selected the cursor keeps its current object.
            if (objects.Count > 0)
                setCurrentObject(objects.Count == 1 ? objects[0] : new CGroupObject(objects));
        }

        /// <summary>
        /// Marks the node of obj as the only selected one and expands its ancestors; an object
        /// with no node (a CGroupObject) or one already selected changes nothing.
        /// </summary>
        void selectNode(IObject obj)
        {
            if (_trv == null)
                return;
            if (!_trv.Dispatcher.CheckAccess())
            {
                _trv.Dispatcher.BeginInvoke(new Action<IObject>(selectNode), obj);
                return;
            }
            // The first node found depth-first whose Tag is this very object, compared by
            // reference.
            TreeItemViewModel node = getNodeByObject(_root, obj);
            if (node == null || _selectedItems.Contains(node))
                return;
            // Every node marked earlier is cleared, leaving one selected node.
            _selectedItems.ForEach(x => x.IsSelected = false);
            _selectedItems.Clear();
            node.IsSelected = true;
            _selectedItems.Add(node);
            // All ancestors are expanded so the node is visible in the tree.
            for (TreeItemViewModel parent = node.Parent; parent != null; parent = parent.Parent)
                parent.IsExpanded = true;
        }

        TreeItemViewModel getNodeByObject(TreeItemViewModel startNode, IObject obj)
        {
            foreach (TreeItemViewModel child in startNode.Children)
            {
                // == on the IObject interface compares references, so an equal but separate object
                // is not matched.
                TreeItemViewModel node = child.Tag == obj ? child : getNodeByObject(child, obj);
                if (node != null)
                    return node;
            }
            return null;
        }

        /// <summary>
        /// An element inside a node's template has that node as DataContext; any other element
        /// gives null.
        /// </summary>
        static TreeItemViewModel getNodeUnder(object source)
        {
            FrameworkElement element = source as FrameworkElement;
            return element == null ? null : element.DataContext as TreeItemViewModel;
        }

        /// <summary>
        /// Delete: query 13 for the current object, with the confirmation dialog, then message 2.
        /// </summary>
        void onPreviewKeyDown(object sender, KeyEventArgs e)
        {
            IObject obj = getCurrentObject();
            // Other keys, no cursor object or an object that refuses user deletion leave the event
            // unhandled.
            if (e.Key != Key.Delete || obj == null || !obj.isCanBeDeletedByUser())
                return;
            CQuery query = new CQuery((int)QueryCode.DELETE_OBJECT, "Object", obj);
            query.setParameter("IsShowQueryDialog", true);
            query.setParameter("IsChangeCursorAfterDeleting", true);
            MessageBus.sendQuery(query);
            // All views are refreshed once the query returns, whatever its result.
            MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, null);
            e.Handled = true;
        }

        /// <summary>
        /// A right-click on a node outside the selection moves the cursor there, so the context
        /// menu is built for it; inside the selection the selection stays.
        /// </summary>
        void onPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeItemViewModel node = getNodeUnder(e.OriginalSource);
            // Nodes without an object are ignored and leave the cursor where it is.
            if (node != null && node.Tag != null && !_selectedItems.Contains(node))
                setCurrentObject(node.Tag);
        }

        void onPreviewMouseMove(object sender, MouseEventArgs e)
        {
            Vector diff = _startPoint - e.GetPosition(null);
            // Nothing happens unless the left button is held with the pointer over a node.
            if (e.LeftButton != MouseButtonState.Pressed || getNodeUnder(e.OriginalSource) == null)
                return;
            // Movement within the system drag distance on both axes is treated as a click, so no
            // drag starts.
            if (Math.Abs(diff.X) <= SystemParameters.MinimumHorizontalDragDistance && Math.Abs(diff.Y) <= SystemParameters.MinimumVerticalDragDistance)
                return;
            // The dragged object is the cursor object, a CGroupObject when several nodes are
            // selected; if CanDragObject refuses it, the drag still starts but allows no effect.
            IObject dragObject = getCurrentObject();
            if (dragObject != null)
                DragDrop.DoDragDrop((DependencyObject)e.OriginalSource, new DataObject("telraraObjectFormat", dragObject),
                    CanDragObject(dragObject) ? DragDropEffects.Move : DragDropEffects.None);
        }

        void onDragOver(object sender, DragEventArgs e)
        {
            // A null or non-element source gives no node, so target is only used when a node was
            // found.
            FrameworkElement target = e.OriginalSource as FrameworkElement;
            TreeItemViewModel node = getNodeUnder(target);
            if (node != null)
                node.InsertSelectionMarkerPosition = e.GetPosition(target).Y > target.ActualHeight / 2 ? VerticalAlignment.Bottom : VerticalAlignment.Top;
        }

        void onContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // With no query code set, the menu opens with whatever items it already holds.
            if (_createContextMenuQueryCode <= 0)
                return;
            CQuery query = new CQuery(_createContextMenuQueryCode);
            query.setParameter("Menu", _contextMenu);
            // Query handlers fill the shared _contextMenu; if it has no items afterwards, Handled
            // stops an empty menu from opening.
            MessageBus.sendQuery(query);
            if (!_contextMenu.HasItems)
                e.Handled = true;
        }

        /// <summary>
        /// Only "Name" changes are handled: the node's text follows the object's name.
        /// </summary>
        void onObjectPropertyChanged(object args)
        {
            IProperty p = args as IProperty;
            // Changes to other properties, or to properties with no linked object, leave the tree
            // unchanged.
            if (_trv == null || p == null || p.Name != "Name" || p.LinkedObject == null)
                return;
            if (!_trv.Dispatcher.CheckAccess())
            {
                // Invoke makes the calling thread wait until the node text is updated.
                _trv.Dispatcher.Invoke(new Action<object>(onObjectPropertyChanged), args);
                return;
            }
            TreeItemViewModel node = getNodeByObject(_root, p.LinkedObject);
            if (node != null)
                node.DisplayName = p.LinkedObject.getName();
        }

        void onExpandItems(bool isExpanded)
        {
            if (_trv == null)
                return;
            if (!_trv.Dispatcher.CheckAccess())
            {
                // Invoke makes the calling thread wait until every node has been expanded or
                // collapsed.
                _trv.Dispatcher.Invoke(new Action<bool>(onExpandItems), isExpanded);
                return;
            }
            expandItem(_root, isExpanded);
        }

        /// <summary>
        /// Sets the flag on every descendant of item, but not on item itself.
        /// </summary>
        void expandItem(TreeItemViewModel item, bool isExpanded)
        {
            foreach (TreeItemViewModel child in item.Children)
            {
                child.IsExpanded = isExpanded;
                expandItem(child, isExpanded);
            }
        }
    }
}
