/*
 * A tree node that holds a header, an untyped linked object and a list of child nodes.
 * CTreeBuilder fills the children through addItem.
 */
using System.Collections.Generic;

namespace telrara.Utils.Tree
{
    public class CTreeItem
    {
        private string _header;
        private object _linkedObject;
        private List<CTreeItem> _childItems = new List<CTreeItem>();

        public CTreeItem()
        {
        }

        public CTreeItem(string header, object linkedObject)
        {
            _header = header;
            _linkedObject = linkedObject;
        }

        /// <summary>
        /// Ignores null, the node itself and an item already in the list, so repeated adds never
        /// duplicate a child.
        /// </summary>
        public void addItem(CTreeItem item)
        {
            if (item == null)
                return;

            if (item == this)
                return;

            if (_childItems.Contains(item))
                return;

            _childItems.Add(item);
        }

        /// <summary>
        /// Returns the live list, not a copy, so changes made through it bypass the checks in
        /// addItem.
        /// </summary>
        public List<CTreeItem> getItems()
        {
            return _childItems;
        }

        public string Header
        {
            get { return _header; }
            set { _header = value; }
        }

        public object LinkedObject
        {
            get { return _linkedObject; }
            set { _linkedObject = value; }
        }
    }
}
