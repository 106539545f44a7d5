/*
 * Evacuation chart that plots records for the door linked to each child source's calculation
 * point. On load it gives default line settings, by list position, to any source that has no line
 * color. A data request follows source, then calculation point, then door, then a scenario query
 * on the message bus, then an optional converter. It returns an empty list whenever a link in that
 * chain is missing. Its parent is resolved as the IEvacuationChartManager of a given object.
 */
using telrara.Buses;
using telrara.Data;
using telrara.Executors;
using telrara.Objects;
using System.Collections.Generic;

namespace rsk.Objects
{
    public class rskEvacuationChart : CChartObject, IEvacuationChart
    {
        #region IObject
        public override void initialize()
        {
            base.initialize();
            var ObjectNameProperty = getProperty("Name");
            if (ObjectNameProperty != null)
            {
                // The Name editor width is set to -1 here, while the report chart uses a fixed
                // 200.
                ObjectNameProperty.WidthEditField = -1;
            }
        }


        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("Chart");
        }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;
            return obj.getObject<IEvacuationChartManager>();
        }
        #endregion

        public override void afterLoad()
        {
            base.afterLoad();
            // Charts that are not under a scenario leave their sources untouched.
            if (getObjectCast<IScenario>() == null) return;
            var chartSources = new List<IChartDataSource>();
            getAllChildsCast(chartSources);
            for (int i = 0; i < chartSources.Count; i++)
            {
                var chartSource = chartSources[i];
                if (chartSource != null)
                {
                    if (!chartSource.IsLineColorDefined())
                    {
                        // The index is the source's position in the collected list, counting
                        // sources that already have colors. So if only the third source lacks a
                        // color, it gets the settings for index 2.
                        chartSource.DefineDefaultLineSettings(i);
                    }
                }
            }
        }

        public override List<IDataRecord> getAllData(IChartDataSource source)
        {
            var dataRecords = new List<IDataRecord>();
            if (source == null)
            {
                return dataRecords;
            }
            var calcPoint = source.LinkedObject as ICalculationPoint;
            if (calcPoint == null)
            {
                return dataRecords;
            }
            var _scenario = this.getObjectCast<IScenario>();
            if (_scenario == null)
            {
                return dataRecords;
            }
            var doors = new List<IPFDoor>();
            _scenario.getAllChildsCast(doors);
            var linkedDoor = calcPoint.LinkedDoor as IPFDoor;
            if (linkedDoor == null)
            {
                return dataRecords;
            }
            // The query carries the scenario id as section, the door's PFName as source id and the
            // door itself. After sendQuery, its DataRecords parameter replaces the empty list.
            var query = new CQuery((int)OQueryType.GetSourceInformation);
            query.setParameter("SectionId", _scenario.getId());
            query.setParameter("SourceId", linkedDoor.PFName);
            query.setParameter("LinkedObject", linkedDoor);
            MessageBus.sendQuery(query);
            dataRecords = query.getParameter<List<IDataRecord>>("DataRecords");
            //Конвертер данных разных расчетных точек для построения графиков демонстрационных
            //значений на основе данных с точек реальных датчиков
            var converter = getDataConverter();
            if (converter != null)
            {
                dataRecords = converter.convert(source, dataRecords);
            }
            return dataRecords;
        }
    }
}
