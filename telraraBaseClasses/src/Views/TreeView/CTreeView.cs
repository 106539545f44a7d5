/*
 * Shows model objects of chosen class names as a WPF tree and keeps the tree's selection in step
 * with the shared cursor object. initialize creates the lists and subscribes to bus messages for
 * renames and for expand or collapse all. linkWithControl then attaches the handlers to a
 * TreeView. update rebuilds the tree: it fetches objects by class name, builds tree items,
 * replaces ItemsSource and reselects the cursor object. Clicks pass through MultiSelector to
 * recolour a list of selected items, which becomes the new cursor object, or a group object when
 * several are chosen. Subclasses supply class names, drop handling, drag rules, sorting and
 * context menu contents.
 */
using telrara.Buses;
using telrara.Executors;
using telrara.Objects;
using telrara.Views;
using telrara.Views.TreeView;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Collections;
using telrara.Info;
using Tree = telrara.Utils.Tree;

namespace telrara.Views.TreeView
{
    /// <summary>
    /// Abstract base. Subclasses add class names through addClassName or override
    /// getClassNamesList. They may also override the virtual hooks for dragging, dropping,
    /// deleting, selecting and building child items.
    /// </summary>
    public abstract class CTreeView : CCursorView
    {
        /// <summary>
        /// Bound WPF tree. It stays null until linkWithControl receives a TreeView, and the bus
        /// handlers and update paths return early while it is null.
        /// </summary>
        protected System.Windows.Controls.TreeView _trv;
        /// <summary>
        /// Class names whose objects the tree lists; addClassName keeps it free of duplicates.
        /// </summary>
        protected List<string> _classNames;
        Tree.CTreeBuilder _treeBuilder;
        /// <summary>
        /// Set while updateTree runs so that SelectedItemChanged events raised during the rebuild
        /// do not change the selection or the cursor.
        /// </summary>
        bool _isChangeCursorLocked = false;
        /// <summary>
        /// Items highlighted with the custom colours. This list, not the control's own
        /// SelectedItem, is the multi-selection that onSelectionChanged turns into the cursor
        /// object.
        /// </summary>
        List<System.Windows.Controls.TreeViewItem> _selectedItems;
        MultiSelector<System.Windows.Controls.TreeViewItem> _multiSelector;
        /// <summary>
        /// Background of highlighted items; Deselect restores a white background and black text.
        /// </summary>
        Color selectionBackgroundColor = (Color)ColorConverter.ConvertFromString("#74848C");
        protected ContextMenu _contextMenu = null;
        /// <summary>
        /// Query code sent when a context menu opens, set through setCreateContextMenuQueryCode.
        /// Values of zero or below mean no query is sent.
        /// </summary>
        int _createContextMenuQueryCode = -1;
        /// <summary>
        /// Subclasses can set this to false to stop drag starts and drop handling. It is copied to
        /// AllowDrop when the control is linked and on each left button press.
        /// </summary>
        protected bool _isDragDropEnabled = true;

        public override void initialize()
        {
            base.initialize();
            _classNames = new List<string>();
            _treeBuilder = new Tree.CTreeBuilder();
            _selectedItems = new List<System.Windows.Controls.TreeViewItem>();
            _multiSelector = new MultiSelector<System.Windows.Controls.TreeViewItem>();
            // The bus handlers check dispatcher access themselves before touching the control.
            telrara.Buses.MessageBus.subscribeToMessage((int)MessageCode.OBJECT_PROPERTY_CHANGED, onObjectPropertyChanged);
            telrara.Buses.MessageBus.subscribeToMessage((int)MessageCode.EXPAND_ALL_TREE_VIEW_ITEMS, onExpandItems);
            telrara.Buses.MessageBus.subscribeToMessage((int)MessageCode.COLLAPSE_ALL_TREE_VIEW_ITEMS, onCollapseItems);
        }

        public override void linkWithControl(object control)
        {
            // Controls of any other type are ignored, which leaves _trv null and the view inert.
            if (control is System.Windows.Controls.TreeView)
            {
                _trv = control as System.Windows.Controls.TreeView;
                if (_trv == null)
                    return;
                _trv.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(trvSelectedItemChanged);
                _trv.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(_trvPreviewKeyDown);

                _trv.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(trv_PreviewMouseLeftButtonDown);
                _trv.PreviewMouseMove += new MouseEventHandler(trv_PreviewMouseMove);

                // This Drop handler is on the tree itself. Top-level items created later get their
                // own Drop handler pointing to the same method.
                _trv.AllowDrop = _isDragDropEnabled;
                _trv.Drop += new DragEventHandler(trv_Drop);
            }
        }

        /// <summary>
        /// Position of the last left button press, taken from GetPosition(null), used to measure
        /// how far the mouse has moved.
        /// </summary>
        Point _startPoint;

        void trv_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!_isDragDropEnabled)
                return;
            lock (_trv)
            {
                _trv.AllowDrop = _isDragDropEnabled;
                _startPoint = e.GetPosition(null);
            }
        }

        void trv_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!_isDragDropEnabled)
                return;
            Point mousePos = e.GetPosition(null);
            // Distance from the press point. A drag starts only once it exceeds the system minimum
            // on either axis; with a minimum of 4, a 5 px horizontal move starts one.
            Vector diff = _startPoint - mousePos;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Get the dragged TreeViewItem
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    TreeViewItem treeViewItem =
                        FindAnchestor<TreeViewItem>((DependencyObject)e.OriginalSource);
                    if (treeViewItem == null)
                        return;
                    // The payload is the current cursor object, not the item under the mouse,
                    // wrapped in a DataObject under a custom format name.
                    object object_to_drag = getCurrentObject();
                    if (object_to_drag != null)
                    {
                        DataObject dragData = new DataObject("telraraObjectFormat", object_to_drag);
                        DragDropEffects effects = DragDropEffects.Move;
                        // When CanDragObject refuses, the drag still starts, but with no allowed
                        // effect, so no target can accept a move.
                        if (!CanDragObject(object_to_drag))
                            effects = DragDropEffects.None;
                        DragDrop.DoDragDrop(treeViewItem, dragData, effects);
                    }
                }
            }
        }

        void trv_Drop(object sender, DragEventArgs e)
        {
            if (!_isDragDropEnabled)
                return;
            onTrvDrop(sender, e);
            // Marked handled so that a drop on a top-level item, which has this same handler, does
            // not bubble up and run onTrvDrop a second time at the tree.
            e.Handled = true;
        }

        /// <summary>
        /// Override to forbid dragging certain objects; by default every object may be dragged.
        /// </summary>
        protected virtual bool CanDragObject(object drag_object)
        {
            return true;
        }

        /// <summary>
        /// Override to act on a drop; e.Data holds the dragged object under the custom format name.
        /// </summary>
        protected virtual void onTrvDrop(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// Walks up the visual parents from current until it finds an element of type T. It returns
        /// null at the root, or when GetParent throws, as it does for non-visual sources.
        /// </summary>
        protected static T FindAnchestor<T>(DependencyObject current)
            where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }

                try
                {
                    current = VisualTreeHelper.GetParent(current);
                }
                catch
                {
                    return null;
                }
            }
            while (current != null);
            return null;
        }
        #region Обработка событий от Treeview

        void _trvPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only the Delete key is passed on; all other keys reach the tree untouched.
            if (e.Key == System.Windows.Input.Key.Delete)
            {
                do_trvPreviewKeyDown(sender, e);
            }
        }

        /// <summary>
        /// Sends a DELETE_OBJECT query for the cursor object, asking for a confirmation dialog and
        /// a cursor change after deleting. It then asks all views to update and gives focus back to
        /// the tree.
        /// </summary>
        protected virtual void do_trvPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            var obj = getCurrentObject();
            if (obj == null)
                return;
            // Objects that report they cannot be deleted by the user are left alone, and the key
            // is not marked handled.
            if (!obj.isCanBeDeletedByUser())
                return;

            CQuery query = new CQuery((int)QueryCode.DELETE_OBJECT, "Object", obj);
            query.setParameter("IsShowQueryDialog", true);
            query.setParameter("IsChangeCursorAfterDeleting", true);
            telrara.Buses.MessageBus.sendQuery(query);
            telrara.Buses.MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, null);
            _trv.Focus();

            e.Handled = true;
        }

        void trvSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_isChangeCursorLocked)
                return;
            lock (this)
            {
                System.Windows.Controls.TreeViewItem trvItem = _trv.SelectedItem as System.Windows.Controls.TreeViewItem;
                if (trvItem == null)
                    return;
                // If keyboard focus is not on a TreeViewItem, the selection change is undone by
                // clearing IsSelected and does not become a cursor change.
                if (!(Keyboard.FocusedElement is System.Windows.Controls.TreeViewItem))
                {
                    trvItem.IsSelected = false;
                    return;
                }
                trvItem.Focus();
                ChangeSelection(trvItem);
            }
        }

        private void ChangeSelection(System.Windows.Controls.TreeViewItem treeViewItem)
        {
            // A copy is passed because ChangeSelectedState edits _selectedItems while the changed
            // items are walked.
            List<System.Windows.Controls.TreeViewItem> oldSelection = new List<System.Windows.Controls.TreeViewItem>(_selectedItems);

            // Each item in ChangedItems from MultiSelector is flipped by ChangeSelectedState
            // between highlighted and not highlighted.
            foreach (System.Windows.Controls.TreeViewItem item in _multiSelector.GetSelectionChanges(oldSelection, treeViewItem).ChangedItems)
            {
                ChangeSelectedState(item);
            }

            onSelectionChanged();
        }

        private void onSelectionChanged()
        {
            lock (_trv)
            {
                List<System.Windows.Controls.TreeViewItem> list = _selectedItems;
                if ((list == null) || (list.Count == 0))
                {
                    return;
                }
                // Tags of the selected items are gathered without duplicates; items whose Tag is
                // not an IObject are skipped.
                List<IObject> objList = new List<IObject>();

                IObject currentObject = getCurrentObject();
                foreach (System.Windows.Controls.TreeViewItem item in list)
                {
                    if (item.Tag != null && item.Tag is IObject &&!objList.Contains(item.Tag as IObject))
                    {
                        objList.Add(item.Tag as IObject);
                    }
                }
                // If no selected item carries an object, the cursor stays as it was.
                if (objList.Count == 0)
                    return;
                IObject selectedObject = null;
                // A single object becomes the cursor object directly. Two or more are wrapped in a
                // CGroupObject so that the cursor holds the whole set.
                if (objList.Count == 1)
                {
                    selectedObject = objList[0];
                }
                else
                {
                    selectedObject = new CGroupObject(objList);
                }
                if (selectedObject != null)
                {
                    SelectObject(selectedObject);
                }
            }
        }

        /// <summary>
        /// Runs the subclass hook first and then moves the shared cursor; a null object is ignored.
        /// </summary>
        protected void SelectObject(IObject selectedObject)
        {
            if (selectedObject == null)
                return;

            DoSelectObject(selectedObject);
            setCurrentObject(selectedObject);
        }

        protected virtual void DoSelectObject(IObject selectedObject)
        {
        }

        /// <summary>
        /// Toggles one item: an unhighlighted item is coloured and added to the list, and a
        /// highlighted one goes through Deselect.
        /// </summary>
        private void ChangeSelectedState(System.Windows.Controls.TreeViewItem treeViewItem)
        {
            if (!_selectedItems.Contains(treeViewItem))
            {
                treeViewItem.Background = new SolidColorBrush(selectionBackgroundColor);
                treeViewItem.Foreground = Brushes.White;

                _selectedItems.Add(treeViewItem);
                if (treeViewItem.Items.Count > 0)
                {
                    treeViewItem.IsSelected = true;
                }
                return;
            }
            Deselect(treeViewItem);
        }

        /// <summary>
        /// Clears the highlight, removes the item from the list and clears IsSelected. Removing an
        /// item that is not in the list changes nothing in the list.
        /// </summary>
        private void Deselect(System.Windows.Controls.TreeViewItem treeViewItem)
        {
            treeViewItem.Background = Brushes.White;
            treeViewItem.Foreground = Brushes.Black;
            _selectedItems.Remove(treeViewItem);
            treeViewItem.IsSelected = false;
        }
        #endregion
        public override void update()
        {
            updateTree();
        }

        /// <summary>
        /// A cursor change made elsewhere is mirrored here by selecting the node of the new cursor
        /// object.
        /// </summary>
        public override void onCursorChanged()
        {
            base.onCursorChanged();
            IObject obj = getCurrentObject();
            selectNode(obj);
        }

        /// <summary>
        /// Fetches the objects of the listed class names from the model, lets CTreeBuilder arrange
        /// them into tree items, then replaces the control's items. The lock flag is set around
        /// that work, and the node of the cursor object is selected afterwards.
        /// </summary>
        void updateTree()
        {
            _isChangeCursorLocked = true;
            List<string> classNamesList = getClassNamesList();
            List<IObject> objList = _model.getObjectsByClassNames(classNamesList);
            List<Tree.CTreeItem> treeItemsList = _treeBuilder.createTree(objList);
            updateTreeItems(treeItemsList);
            _isChangeCursorLocked = false;
            selectNode(getCurrentObject());
        }

        /// <summary>
        /// Override to supply class names another way; by default this returns the list built by
        /// addClassName.
        /// </summary>
        protected virtual List<string> getClassNamesList()
        {
            return _classNames;
        }

        /// <summary>
        /// Records each expanded item in the subtree, keyed by its linked object, so that a rebuild
        /// can restore it. Collapsed items are not recorded, and an object met twice keeps true.
        /// </summary>
        void saveItemExpandedState(System.Windows.Controls.TreeViewItem item, Dictionary<object, bool> isExpandedTable)
        {
            if (item == null)
                return;
            if ((item.Tag is IObject) && item.IsExpanded)
            {
                if (isExpandedTable.ContainsKey(item.Tag))
                {
                    isExpandedTable[item.Tag] = true;
                }
                else
                {
                    isExpandedTable.Add(item.Tag, true);
                }
            }
            foreach (System.Windows.Controls.TreeViewItem childItem in item.Items)
            {
                saveItemExpandedState(childItem, isExpandedTable);
            }
        }

        /// <summary>
        /// Must run on the control's thread; calls from other threads are queued on the dispatcher
        /// with BeginInvoke.
        /// </summary>
        void updateTreeItems(List<Tree.CTreeItem> items)
        {
            if (_trv == null)
                return;
            if (!_trv.Dispatcher.CheckAccess())
            {
                _trv.Dispatcher.BeginInvoke(new Action<List<Tree.CTreeItem>>(updateTreeItems), items);
                return;
            }

            Dictionary<object, bool> isExpandedTable = new Dictionary<object, bool>();
            // Expansion is carried over only while the cursor holds an object. Otherwise the table
            // stays empty and the items fall back to their defaults.
            if (_model.Cursor.Object != null)
            {
                foreach (System.Windows.Controls.TreeViewItem item in _trv.Items)
                {
                    saveItemExpandedState(item, isExpandedTable);
                }
            }

            // Assigning a new ItemsSource discards the old TreeViewItem objects, so expansion has
            // to be saved before this point.
            List<System.Windows.Controls.TreeViewItem> trvItems = createTreeItems(items, isExpandedTable);
            _trv.ItemsSource = trvItems;
        }

        /// <summary>
        /// Builds the top-level items with a header, the linked object in Tag, the shared context
        /// menu and drop handling, then fills in children recursively. Top-level items are not
        /// sorted here. They are the only ones given the menu, the right-click handler and the Drop
        /// handler directly.
        /// </summary>
        protected virtual List<System.Windows.Controls.TreeViewItem> createTreeItems(List<Tree.CTreeItem> items, Dictionary<object, bool> isExpandedTable)
        {
            var treeItemsList = new List<System.Windows.Controls.TreeViewItem>();

            for (int i = 0; i < items.Count; i++)
            {
                Tree.CTreeItem treeItem = items[i];
                System.Windows.Controls.TreeViewItem treeViewItem = new System.Windows.Controls.TreeViewItem();
                treeViewItem.Header = treeItem.Header;
                treeViewItem.Tag = treeItem.LinkedObject;
                treeViewItem.ContextMenu = this._contextMenu;
                treeViewItem.ContextMenuOpening += new ContextMenuEventHandler(treeViewItem_ContextMenuOpening);
                treeViewItem.PreviewMouseRightButtonDown += new MouseButtonEventHandler(treeViewItem_PreviewMouseRightButtonDown);

                treeViewItem.AllowDrop = true;
                treeViewItem.Drop += new DragEventHandler(trv_Drop);

                // A saved state wins; otherwise the object's IsTreeNodeExpandByDefault decides.
                // Items with no linked object keep the control's default of collapsed.
                if (isExpandedTable != null && treeItem.LinkedObject != null)
                {
                    if (isExpandedTable.ContainsKey(treeItem.LinkedObject))
                    {
                        treeViewItem.IsExpanded = isExpandedTable[treeItem.LinkedObject];
                    }
                    else
                    {
                        IObject obj = treeItem.LinkedObject as IObject;
                        if (obj != null)
                            treeViewItem.IsExpanded = obj.IsTreeNodeExpandByDefault;
                    }
                    
                }

                treeItemsList.Add(treeViewItem);
                createTreeViewItems(treeItem, treeViewItem, isExpandedTable);
            }
            return treeItemsList;
        }

        /// <summary>
        /// On a right click, focus moves to the item unless every selected item shares its parent.
        /// With siblings A and B selected, right-clicking sibling C leaves focus alone; if A had
        /// another parent, C is focused. With an empty selection the loop finds nothing and the
        /// item is not focused. The event is marked handled whenever an item is found.
        /// </summary>
        protected void treeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem treeViewItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);
            if (treeViewItem != null)
            {
                bool setFocused = true;
                if (e.ChangedButton == MouseButton.Right)
                {
                    DependencyObject treeViewItemParent = treeViewItem.Parent;
                    setFocused = false;
                    foreach (var item in _selectedItems)
                    {
                        DependencyObject itemParent = item.Parent;
                        if (itemParent == null || !itemParent.Equals(treeViewItemParent))
                        {
                            setFocused = true;
                            break;
                        }
                    }
                }

                if (setFocused)
                {
                    treeViewItem.Focus();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same upward walk as FindAnchestor for TreeViewItem, but errors from GetParent are not
        /// caught.
        /// </summary>
        static TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            while (source != null && !(source is TreeViewItem))
                source = VisualTreeHelper.GetParent(source);

            return source as TreeViewItem;
        }

        void treeViewItem_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            doTreeViewItem_ContextMenuOpening(sender, e);
        }

        /// <summary>
        /// When a query code is set, the shared menu and the clicked item are sent in a query so
        /// that bus handlers can fill the menu. If the menu comes back empty, opening is cancelled
        /// by marking the event handled.
        /// </summary>
        protected virtual void doTreeViewItem_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if(_createContextMenuQueryCode > 0)
            {
                CQuery crCnMenuQuery = new CQuery(_createContextMenuQueryCode);
                crCnMenuQuery.setParameter("Menu", this._contextMenu);
                crCnMenuQuery.setParameter("TreeViewItem", sender);
                MessageBus.sendQuery(crCnMenuQuery);
                if (!this._contextMenu.HasItems)
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Override to change the order of siblings. By default, ordered objects come first, sorted
        /// by Order, then the rest by name.
        /// </summary>
        protected virtual IComparer<Tree.CTreeItem> GetTreeNodeObjectComparer()
        {
            return new DefaultTreeNodeObjectComparer();
        }

        /// <summary>
        /// Recursively adds the sorted children of parentItem under parentViewItem. If sorting
        /// throws, the message is shown in a message box and building goes on with the list as it
        /// then stands.
        /// </summary>
        protected virtual void createTreeViewItems(Tree.CTreeItem parentItem, System.Windows.Controls.TreeViewItem parentViewItem, Dictionary<object, bool> isExpandedTable)
        {
            List<Tree.CTreeItem> items = parentItem.getItems();

            try
            {
                items.Sort(GetTreeNodeObjectComparer());
            }
            catch(Exception err)
            {
                System.Windows.MessageBox.Show(err.Message);
            }
            
            for(int i=0; i < items.Count; i++)
            {
                //create items
                Tree.CTreeItem treeItem = items[i];
                System.Windows.Controls.TreeViewItem treeViewItem = new System.Windows.Controls.TreeViewItem();
                treeViewItem.Header = treeItem.Header;
                treeViewItem.Tag = treeItem.LinkedObject;
                // Children only take a saved expansion state; unlike top-level items, they take no
                // default from the object.
                if (isExpandedTable != null && treeItem.LinkedObject != null)
                {
                    if (isExpandedTable.ContainsKey(treeItem.LinkedObject))
                    {
                        treeViewItem.IsExpanded = isExpandedTable[treeItem.LinkedObject];
                    }
                }
                parentViewItem.Items.Add(treeViewItem);
                createTreeViewItems(treeItem, treeViewItem, isExpandedTable);
            }
        }

        /// <summary>
        /// Adds a class name to the tree's filter, ignoring duplicates; the change shows on the
        /// next update.
        /// </summary>
        protected void addClassName(string className)
        {
            if (_classNames.Contains(className))
                return;
            _classNames.Add(className);
        }

        /// <summary>
        /// Selects obj's node as a click would, with any modifier keys held at that moment still
        /// counting, then scrolls it into view and focuses the tree. Calls from other threads are
        /// queued on the dispatcher, and an object with no node changes nothing.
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
            System.Windows.Controls.TreeViewItem node = getNodeByObject(obj);
            if (node != null)
            {
                List<System.Windows.Controls.TreeViewItem> oldSelection = new List<System.Windows.Controls.TreeViewItem>(_selectedItems);
                foreach (System.Windows.Controls.TreeViewItem item in _multiSelector.GetSelectionChanges(oldSelection, node).ChangedItems)
                {
                    ChangeSelectedState(item);
                }
                try
                {
                    node.IsSelected = true;
                    node.BringIntoView();
                    _trv.Focus();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Depth-first search over all top-level items for the node whose Tag is obj; the first
        /// match wins.
        /// </summary>
        System.Windows.Controls.TreeViewItem getNodeByObject(IObject obj)
        {
            if (_trv == null)
                return null;
            System.Windows.Controls.TreeViewItem node = null;
            foreach (System.Windows.Controls.TreeViewItem item in _trv.Items)
            {
                node = getNodeByObject(item, obj);
                if (node != null)
                    break;
            }
            return node;
        }

        System.Windows.Controls.TreeViewItem getNodeByObject(System.Windows.Controls.TreeViewItem startNode, IObject obj)
        {
            System.Windows.Controls.TreeViewItem nodeResult = null;
            // Reference comparison: an equal but distinct object is not found.
            if (startNode.Tag == obj)
                return startNode;
            foreach (System.Windows.Controls.TreeViewItem item in startNode.Items)
            {
                nodeResult = getNodeByObject(item, obj);
                if (nodeResult != null)
                    break;
            }

            return nodeResult;
        }

        /// <summary>
        /// Handles only Name changes: the matching node's header is set from getName() without
        /// rebuilding the tree. Unlike the update paths, this waits on the dispatcher with Invoke.
        /// </summary>
        void onObjectPropertyChanged(object args)
        {
            if (_trv == null)
                return;
            IProperty p = args as IProperty;
            if (p == null)
                return;
            if (p.Name != "Name")
                return;

            if (!_trv.Dispatcher.CheckAccess())
            {
                _trv.Dispatcher.Invoke(new Action<object>(onObjectPropertyChanged), args);
                return;
            }
            IObject obj = p.LinkedObject;
            if (obj == null)
                return;

            System.Windows.Controls.TreeViewItem node = getNodeByObject(obj);
            if (node == null)
                return;
            node.Header = obj.getName();
        }

        /// <summary>
        /// Collapse all and expand all both set IsExpanded on every node recursively, synchronously
        /// on the dispatcher thread.
        /// </summary>
        void onCollapseItems(object args)
        {
            if (_trv == null)
                return;
            if (!_trv.Dispatcher.CheckAccess())
            {
                _trv.Dispatcher.Invoke(new Action<object>(onCollapseItems), args);
                return;
            }
            foreach (System.Windows.Controls.TreeViewItem item in _trv.Items)
            {
                expandItem(item, false);
            }
        }

        void onExpandItems(object args)
        {
            if (_trv == null)
                return;
            if (!_trv.Dispatcher.CheckAccess())
            {
                _trv.Dispatcher.Invoke(new Action<object>(onExpandItems), args);
                return;
            }
            foreach (System.Windows.Controls.TreeViewItem item in _trv.Items)
            {
                expandItem(item, true);
            }
        }

        void expandItem(System.Windows.Controls.TreeViewItem item, bool isExpanded)
        {
            item.IsExpanded = isExpanded;
            foreach (System.Windows.Controls.TreeViewItem childItem in item.Items)
                expandItem(childItem, isExpanded);
        }

        /// <summary>
        /// Turning on context menu queries also creates the shared menu if there is none. Only
        /// items created after this call receive it.
        /// </summary>
        protected void setCreateContextMenuQueryCode(int queryCode)
        {
            this._createContextMenuQueryCode = queryCode;
            if (this._contextMenu == null)
                this._contextMenu = new ContextMenu();
        }
    }
}
