/*
 * Sorts data sources by the Order of their linked objects, with null sources first; a pair
 * compares as equal when either linked object is not an IOrderedObject.
 */
using telrara.Objects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace rsk.Objects.Charts
{
    public class ChartDataSourcesComparer : IComparer<IChartDataSource>
    {
        public int Compare(IChartDataSource x, IChartDataSource y)
        {
            if (x == y)
            {
                return 0;
            }

            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            if (!(x.LinkedObject is IOrderedObject) || !(y.LinkedObject is IOrderedObject))
            {
                return 0;
            }

            return ((IOrderedObject)x.LinkedObject).Order.CompareTo(((IOrderedObject)y.LinkedObject).Order);
        }
    }
}
