/*
 * Supplies chart data for one evacuee. getAllData asks the message bus for that person's records
 * in the current scenario, then passes them through the chart's data converter when there is one.
 */
using telrara.Buses;
using telrara.Data;
using telrara.Executors;
using telrara.Objects;
using System.Collections.Generic;

namespace rsk.Objects {
    public class rskReportChartMoveSpeedTime: rskReportChart {
        /// <summary>
        /// One shared empty position is reused for every query.
        /// </summary>
        static readonly position _dummy_position = new position();

        public override List<IDataRecord> getAllData(IChartDataSource source) {
            List<IDataRecord> dataRecords = new List<IDataRecord>();
            // An empty list is returned when there is no source, when the source is not linked to
            // a person, or when the chart has no scenario.
            if(source == null) {
                return dataRecords;
            }

            IPFPeople person = source.LinkedObject as IPFPeople;
            if(person == null) {
                return dataRecords;
            }
            IScenario scenario = getObjectCast<IScenario>();
            if(scenario == null) {
                return dataRecords;
            }

            CQuery queryLoadReportData = new CQuery(4133);
            queryLoadReportData.setParameter("SectionId", scenario.getId());
            queryLoadReportData.setParameter("SourceId", person.PFName);
            queryLoadReportData.setParameter("LinkedObject", _dummy_position); // 这儿传个假的点进去，把那边的判断搞过去
            MessageBus.sendQuery(queryLoadReportData);
            // The records come back in the query's DataRecords parameter after sendQuery returns.
            dataRecords = queryLoadReportData.getParameter<List<IDataRecord>>("DataRecords");

            var converter = getDataConverter();
            if(converter != null) {
                dataRecords = converter.convert(source, dataRecords);
            }

            return dataRecords;
        }
    }
}
