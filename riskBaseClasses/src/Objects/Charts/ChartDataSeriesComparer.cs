/*
 * Orders chart series by the Order of the object behind each series' data source. Null series and
 * series without a data source sort first. A pair compares as equal when either linked object is
 * not an IOrderedObject, and List.Sort does not keep the input order of equal items.
 */
using telrara.Objects;
using Chart;
using System;
using System.Collections.Generic;
using System.Linq;

namespace rsk.Objects.Charts
{
    public class ChartDataSeriesComparer : IComparer<ISeriesData>
    {
        public int Compare(ISeriesData x, ISeriesData y)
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

            var dsX = x.LinkedObject as IChartDataSource;
            var dsY = y.LinkedObject as IChartDataSource;

            // Two series that share one data source compare as equal.
            if (dsX == dsY)
            {
                return 0;
            }

            if (dsX == null)
            {
                return -1;
            }

            if (dsY == null)
            {
                return 1;
            }

            if (!(dsX.LinkedObject is IOrderedObject) || !(dsY.LinkedObject is IOrderedObject))
            {
                return 0;
            }

            return ((IOrderedObject)dsX.LinkedObject).Order.CompareTo(((IOrderedObject)dsY.LinkedObject).Order);
        }
    }
}
