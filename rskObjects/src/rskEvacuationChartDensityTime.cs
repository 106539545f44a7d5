/*
 * A density-over-time chart that lives under an evacuation chart manager. After a load inside a
 * scenario, it gives each chart data source that has no line color a default line style based on
 * the source's position. getAllData follows a data source to its calculation point and then to the
 * point's linked door, returning an empty list if any link is missing. It then queries
 * GetDataRecords with the scenario id and the door's PFName, passing the door itself as the linked
 * object. The result goes through the data converter when one exists.
 */
using System;
using System.Collections.Generic;
using telrara.Objects;
using telrara.Buses;
using telrara.Utils;

using telrara.Objects.Properties;


using rsk.Objects.Charts;
using System.Windows;
using telrara.Executors;
using telrara.Data;

namespace rsk.Objects
{
    public class rskEvacuationChartDensityTime : CChartObject, IEvacuationChartDensityTime
    {
        public override void initialize()
        {
            base.initialize();
            var property = getProperty("Name");
            if (property != null)
                property.WidthEditField = -1; // убираем точки, в которых стоят имена
        }

        #region IObject
        public override bool isCreatable()
        {
            return true;
        }
        public override String getDefaultName()
        {
            return LocalizerBus.getL("Chart");
        }
        public override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;
            return obj.getObject<IEvacuationChartManager>();
        }
        public override void afterLoad()
        {
            base.afterLoad();
            // Outside a scenario, line settings are left as they are.
            if (this.getObjectCast<IScenario>() == null)
                return;

            List<IChartDataSource> list = new List<IChartDataSource>();
            getAllChildsCast<IChartDataSource>(list);
            for (int j = 0; j < list.Count; j++)
            {
                var chart_data_source = list[j];
                if (chart_data_source != null && !chart_data_source.IsLineColorDefined())
                    chart_data_source.DefineDefaultLineSettings(j);
            }
        }
        #endregion

        public override List<IDataRecord> getAllData(IChartDataSource source)
        {
            List<IDataRecord> res = new List<IDataRecord>();
            if (source == null)
                return res;

            var point = source.LinkedObject as ICalculationPoint;
            if (point == null)
                return res;
            
            var scenario = this.getObjectCast<IScenario>();
            if (scenario == null)
                return res;

            // The records are keyed by the door, not by the point, so a point without an IPFDoor
            // yields no data.
            IPFDoor door = point.LinkedDoor as IPFDoor;
            if (door == null)
                return res;
            
            var query = new CQuery((int)rskCommands.GetDataRecords);
            query.setParameter("SectionId", scenario.getId());
            query.setParameter("SourceId", door.PFName);
            query.setParameter("LinkedObject", door);
            MessageBus.sendQuery(query);
            res = query.getParameter<List<IDataRecord>>("DataRecords");

            IChartDataConverter datarecords_converter = getDataConverter();
            if (datarecords_converter != null)
                res = datarecords_converter.convert(source, res);
            return res;
        }
    }
}
