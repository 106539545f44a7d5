/*
 * Orders sibling tree items. Items linked to ordered objects come before the others, two ordered
 * items compare by Order, and ties or two unordered items compare by name.
 */
using telrara.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using Tree = telrara.Utils.Tree;

namespace telrara.Views.TreeView
{
    public class DefaultTreeNodeObjectComparer : IComparer<Tree.CTreeItem>
    {
        public virtual int Compare(Tree.CTreeItem x, Tree.CTreeItem y)
        {
            if (x == y) return 0;
            if (x == null) return -1;
            if (y == null) return 1;
            IOrderedObject orderedX = x.LinkedObject as IOrderedObject;
            IOrderedObject orderedY = y.LinkedObject as IOrderedObject;
            if (orderedX != null && orderedY == null) return -1;
            if (orderedX == null && orderedY != null) return 1;
            // Orders 2 and 1 put the second item first, while Orders 3 and 3 fall back to names.
            // Both linked objects must be IObject here, or the cast throws.
            if (orderedX == null || orderedY == null || orderedX.Order == orderedY.Order)
            {
                return ((IObject)x.LinkedObject).getName().CompareTo(((IObject)y.LinkedObject).getName());
            }
            return orderedX.Order.CompareTo(orderedY.Order);
        }
    }
}
