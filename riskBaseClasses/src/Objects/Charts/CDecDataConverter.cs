/*
 * Produces the amount remaining over time. The first pass builds running totals, and the second
 * replaces each total with the grand total minus it. For values 2, 3 and 5 the totals are 2, 5 and
 * 10, and the output is 8, 5 and 0.
 */
using telrara.Data;
using System;
using System.Collections.Generic;

namespace rsk.Objects.Charts
{
    public class CDecDataConverter : CChartDataConverter
    {
        public override List<IDataRecord> convert(IChartDataSource source, List<IDataRecord> sourceData)
        {
            List<IDataRecord> ret = new List<IDataRecord>();

            // суммируем
            double sum = double.NaN;
            for (Int32 i = 0; i < sourceData.Count; ++i)
            {
                IDataRecord row = sourceData[i];
                IDataRecord r = new CDataRecord();
                r.SourceID = row.SourceID;
                r.ParameterName = row.ParameterName;
                r.RelativeTime = row.RelativeTime;

                if (Double.IsNaN(sum))
                {
                    sum = row.Value;
                }
                else
                {
                    sum += row.Value;
                }

                r.Value = sum;

                ret.Add(r);
            }

            // вычитаем
            for (Int32 i = 0; i < ret.Count; ++i)
            {
                IDataRecord r = ret[i];
                r.Value = sum - r.Value;
            }

            return ret;
        }
    }
}
