/*
 * Orders tree items: null first, then items whose tag is an IOrderedObject, sorted by Order, then
 * the rest. Ties and unordered items are sorted by tag name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using telrara.Objects;
using telrara.Buses;

namespace telrara.Views.ViewModel
{
    public class DefaultTreeItemViewModelObjectComparer : IComparer<TreeItemViewModel>
    {
        public virtual int Compare(TreeItemViewModel x, TreeItemViewModel y)
        {
            // Covers the same instance and both null.
            if (x==y) return 0;
            if (x == null) return -1;
            if (y == null) return 1;

            var orderedX = x.Tag as IOrderedObject;
            var orderedY = y.Tag as IOrderedObject;

            if (orderedX == null && orderedY == null)
                return x.Tag.getName().CompareTo(y.Tag.getName());

            if (orderedX != null && orderedY == null)
                return -1;

            if (orderedX == null && orderedY != null)
                return +1;

            // Example: ordered (1, "Z"), ordered (2, "B") and unordered "A" sort as Z, B, A.
            if (orderedX.Order != orderedY.Order) return orderedX.Order.CompareTo(orderedY.Order);

            return x.Tag.getName().CompareTo(y.Tag.getName());
        }
    }
}
