/*
 * Computes flow per unit time, as in the flow-speed conversion, then divides it by the width of
 * the door linked to the source's calculation point. It returns an empty list if the source is
 * null, is not linked to a calculation point, has no scenario, or its point has no IPFDoor.
 */
using telrara.Data;
using System;
using System.Collections.Generic;

namespace rsk.Objects.Charts
{
    public class CRelativeFlowSpeedConverter : CChartDataConverter
    {
        public override List<IDataRecord> convert(IChartDataSource source, List<IDataRecord> sourceData)
        {
            List<IDataRecord> ret = new List<IDataRecord>();
            if (source == null)
            {
                return ret;
            }

            ICalculationPoint calcPoint = source.LinkedObject as ICalculationPoint;
            if (calcPoint == null)
            {
                return ret;
            }

            IScenario scenario = source.getObjectCast<IScenario>();
            if (scenario == null)
            {
                return ret;
            }

            List<IPFDoor> doors = new List<IPFDoor>();
            scenario.getAllChildsCast(doors);
            IPFDoor door = calcPoint.LinkedDoor as IPFDoor;

            if (door == null)
            {
                return ret;
            }

            double sum = double.NaN;
            double width = door.Width;
            for (Int32 i = 0; i < sourceData.Count; ++i)
            {
                IDataRecord row = sourceData[i];
                IDataRecord r = new CDataRecord();
                r.SourceID = row.SourceID;
                r.ParameterName = row.ParameterName;
                r.RelativeTime = row.RelativeTime;

                if (Double.IsNaN(sum))
                {
                    // sum stores the first record's time; every dt is measured from it.
                    sum = row.RelativeTime;
                }

                double dt = row.RelativeTime - sum;
                double value = 0;
                if (Math.Abs(dt) > Double.Epsilon)
                {
                    value = row.Value / dt;
                }

                // A zero width gives 0 for every record instead of dividing. Times 0 and 10 with
                // values 0 and 30 and width 1.5 give 0, then 30 / 10 / 1.5 = 2.
                if (Math.Abs(width) > Double.Epsilon)
                {
                    value /= width;
                }
                else
                {
                    value = 0;
                }

                r.Value = value;

                ret.Add(r);
            }

            return ret;
        }
    }
}
