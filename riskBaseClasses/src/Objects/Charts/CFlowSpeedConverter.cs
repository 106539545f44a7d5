/*
 * Divides each value by the time elapsed since the first record. The first record, and any with
 * the same time, get 0. Times 0, 10 and 20 with values 4, 30 and 50 give 0, 3 and 2.5.
 */
using telrara.Data;
using System;
using System.Collections.Generic;

namespace rsk.Objects.Charts
{
    public class CFlowSpeedConverter : CChartDataConverter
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

                if (Double.IsNaN(sum))
                {
                    // Here sum holds the first record's time, not a total.
                    sum = row.RelativeTime;
                }

                double dt = row.RelativeTime - sum;
                double value = 0;
                if (Math.Abs(dt) > Double.Epsilon)
                {
                    value = row.Value / dt;
                }

                r.Value = value;

                ret.Add(r);
            }

            return ret;
        }
    }

}
