/*
 * Charts movement speed over time for a people group. getAllData needs a data source linked to an
 * IPFPeople and a chart that sits inside a scenario; otherwise it returns an empty list. It then
 * sends a GetDataRecords query keyed by the scenario id and the group's PFName, with a shared
 * placeholder position as the linked object. The records that come back go through the chart's
 * data converter when one exists.
 */
using System;
using System.Collections.Generic;
using telrara.Objects;
using telrara.Executors;
using telrara.Data;
using telrara.Buses;
using rsk.Objects;
using rsk.Objects.Charts;

namespace rsk.Objects
{
    /// <summary>
    /// Placeholder object type used only as a query parameter; users cannot create it.
    /// </summary>
    class position : CObject
    {
        public override string getDefaultName()
        {
            return String.Empty;
        }

        public override bool isCreatable()
        {
            return false;
        }
    }

    public class rskEvacuationChartMoveSpeedTime : rskEvacuationChart
    {
        /// <summary>
        /// One static instance is shared by every chart of this type.
        /// </summary>
        static readonly position _dummy_position = new position();
        public override List<IDataRecord> getAllData(IChartDataSource source)
        {
            List<IDataRecord> res = new List<IDataRecord>();
            if (source == null)
                return res;

            var people = source.LinkedObject as IPFPeople;
            if (people == null)
                return res;

            var scenario = this.getObjectCast<IScenario>();
            if (scenario == null)
                return res;

            var query = new CQuery((int)rskCommands.GetDataRecords); // CEvacuationChartMoveSpeedTime
            query.setParameter("SectionId", scenario.getId());
            query.setParameter("SourceId", people.PFName);
            query.setParameter("LinkedObject", _dummy_position);
            MessageBus.sendQuery(query);
            res = query.getParameter<List<IDataRecord>>("DataRecords");
            
            IChartDataConverter datarecords_converter = getDataConverter();
            if (datarecords_converter != null)
                res = datarecords_converter.convert(source, res);
            return res;
        }
    }
}
