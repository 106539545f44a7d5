/*
 * Orders tree objects for sorting: null goes before any object, and objects with an order number
 * go before those without. Between two ordered objects, differing order numbers decide, and names
 * decide every other case. The inverse flag reverses only the order-number and name comparisons.
 */
using System;
using System.Collections.Generic;

using telrara.Objects;

namespace rsk.Executors
{
    /// <summary>
    /// Comparer for object in tree
    /// </summary>
    public class DefaultTreeNodeObjectComparer : IComparer<IObject>
    {
        private bool _is_inverse = false;
        public DefaultTreeNodeObjectComparer()
        {

        }

        public DefaultTreeNodeObjectComparer(bool is_inverse)
        {
            _is_inverse = is_inverse;
        }

        public virtual int Compare(IObject x, IObject y)
        {
            if (x == y)
                return 0;

            if (x == null)
                return -1;

            if (y == null)
                return 1;

            var ox = x as IOrderedObject;
            var oy = y as IOrderedObject;
            if (ox != null && oy == null)
                return -1;

            if (ox == null && oy != null)
                return 1;

            // Reached when neither object has an order number, or both share one. For example,
            // orders 3 and 3 fall back to names, so "A" precedes "B", or follows it when inverse.
            if (ox == null || oy == null || ox.Order == oy.Order)
            {
                if (_is_inverse)
                {
                    return y.getName().CompareTo(x.getName());
                }
                return x.getName().CompareTo(y.getName());
            }
            if (_is_inverse)
            {
                return oy.Order.CompareTo(ox.Order);
            }
            return ox.Order.CompareTo(oy.Order);

        }
    }
}
