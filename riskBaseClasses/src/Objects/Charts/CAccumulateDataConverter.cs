/*
 * Turns a series into its running total. Each output record copies the source id, parameter name
 * and time, and holds the sum of all values up to that row; values 2, 3 and 5 become 2, 5 and 10.
 * Empty input gives an empty list.
 */
using telrara.Data;
using System;
using System.Collections.Generic;

namespace rsk.Objects.Charts
{
    public class CAccumulateDataConverter : CChartDataConverter
    {
        public override List<IDataRecord> convert(IChartDataSource source, List<IDataRecord> sourceData)
        {
            List<IDataRecord> ret = new List<IDataRecord>();

            double sum = double.NaN;
            for (Int32 i = 0; i < sourceData.Count; ++i)
            {
                IDataRecord row = sourceData[i];
                IDataRecord r = new CDataRecord();
                r.SourceID = row.SourceID;
                r.ParameterName = row.ParameterName;
                r.RelativeTime = row.RelativeTime;

                // NaN marks that there is no total yet. A NaN value keeps the total NaN for its
                // row, and the next row starts the sum again.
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

            return ret;
        }
    }
}
