/*
 * Makes sure each scenario has a fixed set of charts, and that each chart has a data source for
 * the objects it should plot. It does this when it receives its one registered operation code. The
 * query can name a single scenario; otherwise every scenario in the model is processed. For each
 * scenario, VELBELIA charts and evacuation charts are found or created under their managers, and
 * then existing report charts are extended. Charts and sources are created by sending
 * CREATE_OBJECT queries on MessageBus and reading back the "Object" parameter, with failures
 * reported on ErrorBus. Existing charts are matched by ChartId and sources by linked object, so a
 * repeated run only adds what is missing.
 */
using telrara;
using telrara.Buses;
using telrara.Data;
using telrara.Executors;
using telrara.Info;
using telrara.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using rsk.Objects;

namespace rsk.Executors
{
    public class rskChartExecutor : CExecutor
    {
        public override void initialize()
        {
            base.initialize();
            // Registers the only code that execute acts on; a query carrying any other code passes
            // through execute with no effect.
            addOperationCode(4122);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override void execute(IQuery query)
        {
            // A null query is ignored rather than treated as an error.
            if (query == null)
                return;

            if (query.OperationCode == 4122)
                updateChartObjects(query);
        }

        private void updateChartObjects(IQuery query)
        {
            // Without a "Scenario" parameter the lookup yields its null default, and the method
            // falls through to update every scenario.
            IScenario scenario = query.getParameter<IScenario>("Scenario", null);

            if (scenario != null)
            {
                updateChartObjects(scenario);
                return;
            }

            // Each scenario is handled on its own, and a failure inside one (such as a missing
            // manager) only logs an error and moves on to the next.
            List<IScenario> scenarioList = _model.getObjectsCast<IScenario>();

            for (int t = 0; t < scenarioList.Count; ++t)
            {
                IScenario scenarioObject = scenarioList[t];

                updateChartObjects(scenarioObject);
            }
        }

        private void updateChartObjects(IScenario scenario)
        {
            // The order is VELBELIA, then evacuation, then report. Report charts pick up the
            // calculation points as they stand at that point.
            updateVELBELIAChartObjects(scenario);
            updateEvacuationChartObjects(scenario);
            updateReportChartObjects(scenario);
        }

        private void updateVELBELIAChartObjects(IScenario scenario)
        {
            IChart chart;

            // Each chart is looked up by its untranslated title or created. It then gets one
            // source per calculation point in the scenario. If the manager is missing or creation
            // fails, the null chart is passed on and updateDataSourceList ignores it.
            chart = addVELBELIAChart(scenario, "Temperature", "TEMPERATURE");
            updateDataSourceList(chart);

            chart = addVELBELIAChart(scenario, "RadiativeHeateFluxGas", "RADIATIVE HEAT FLUX GAS");
            updateDataSourceList(chart);

            chart = addVELBELIAChart(scenario, "Visibility", "VISIBILITY");
            updateDataSourceList(chart);

            chart = addVELBELIAChart(scenario, "O2Concentration", "OXYGEN");
            updateDataSourceList(chart);

            chart = addVELBELIAChart(scenario, "CO2Concentration", "CARBON DIOXIDE");
            updateDataSourceList(chart);

            chart = addVELBELIAChart(scenario, "COConcentration", "CARBON MONOXIDE");
            updateDataSourceList(chart);

            chart = addVELBELIAChart(scenario, "HCLConcentration", "HYDROGEN CHLORIDE");
            updateDataSourceList(chart);

            chart = addVELBELIAChart(scenario, "HRR", "HRR");
            // The HRR chart does not plot calculation points: it gets a single source linked to
            // the first FDS device child whose Quantity is "HRR". If there is no such device, the
            // two-argument overload does nothing.
            IFDSDevice hrrDevice = scenario.getChildCast<IFDSDevice>(x => x.Quantity == "HRR");
            updateDataSourceList(chart, hrrDevice);
        }

        private void updateEvacuationChartObjects(IScenario scenario)
        {
            IChart chart;

            // Same pattern as the VELBELIA charts, but under the evacuation chart manager with the
            // "rskEvacuationChart" class.
            chart = addEvacuationChart(scenario, "PeopleCountDoors", "PEOPLE_COUNT_DOORS");
            updateDataSourceList(chart);

            chart = addEvacuationChart(scenario, "PeopleCountDoorsAccumulation", "PEOPLE_COUNT_DOORS_ACCUMULATION");
            // The converter id is set on every run, for found charts as well as new ones, and
            // before updateDataSourceList. The order matters because new sources copy
            // chart.DataConverterId at creation; setting it afterwards would leave those sources
            // without a converter.
            if (chart != null)
                chart.DataConverterId = "AccumulateDataConverter";
            updateDataSourceList(chart);

            chart = addEvacuationChart(scenario, "PeopleCountDoorsDec", "PEOPLE_COUNT_DOORS_DEC");
            if (chart != null)
                chart.DataConverterId = "DecDataConverter";
            updateDataSourceList(chart);

            chart = addEvacuationChart(scenario, "FlowSpeedDoors", "FLOW_SPEED_DOORS");
            if (chart != null)
                chart.DataConverterId = "FlowSpeedConverter";
            updateDataSourceList(chart);

            chart = addEvacuationChart(scenario, "RelativeFlowSpeedDoors", "RELATIVE_FLOW_SPEED_DOORS");
            if (chart != null)
                chart.DataConverterId = "RelativeFlowSpeedConverter";
            updateDataSourceList(chart);

            bool is_created;
            // This chart uses its own class and is filled with people objects instead of
            // calculation points, through updatePeopleDataSourceList.
            chart = addEvacuationChartCommon(scenario, "MoveSpeedTime", "MOVE_SPEED_TIME", "rskEvacuationChartMoveSpeedTime", out is_created);
            updatePeopleDataSourceList(chart);
        }

        private void updateReportChartObjects(IScenario scenario)
        {
            // Report charts are never created here; a scenario without a report chart manager just
            // logs a medium-priority error and skips this step.
            IObject manager = scenario.getChild<IReportChartManager>();
            if (manager == null)
            {
                ErrorBus.addError(MessagePriority.Medium, "rskChartExecutor. IReportChartManager not found in project.");
                return;
            }

            List<IChart> charts = new List<IChart>();
            manager.getAllChildsCast(charts);
            List<IChart> scenarioCharts = new List<IChart>();
            
            // A report chart qualifies only if at least one of its sources already links to a
            // calculation point. The break stops at the first match, so a chart is listed once
            // however many such sources it has.
            foreach(var chart in charts)
            {
                List<IChartDataSource> sources = new List<IChartDataSource>();
                chart.getAllChildsCast(sources);

                foreach(var source in sources)
                {
                    if (source.LinkedObject is ICalculationPoint)
                    {
                        scenarioCharts.Add(chart);
                        break;
                    }
                }
            }

            // Qualifying charts then get sources for any calculation points they lack.
            // updateDataSourceList creates these sources hidden because the chart is a report
            // chart.
            foreach(var chart in scenarioCharts)
            {
                updateDataSourceList(chart);
            }
        }

        /// <summary>
        /// Returns the found or new chart, or null when the scenario is null, the VELBELIA chart
        /// manager is missing, or creation fails.
        /// </summary>
        private IChart addVELBELIAChart(IScenario scenario, string title, string quantity)
        {
            if (scenario == null)
                return null;

            IObject manager = scenario.getChild<IOFPChartManager>();
            if (manager == null)
            {
                ErrorBus.addError(MessagePriority.Medium, "rskChartExecutor. VELBELIAChartManager not found in project.");
                return null;
            }

            // The localized text is only the object's display name. Lookup goes by the
            // untranslated title stored in ChartId, so an existing chart is matched whatever its
            // Name.
            string chartName = LocalizerBus.getL(title);
            // findChart searches all of the scenario's descendants, so a chart with this ChartId
            // is reused even if it sits outside this manager.
            IChart chart = findChart(scenario, title);

            if (chart == null)
            {
                CQuery createChartQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskVELBELIAChart");
                createChartQuery.setParameter("Parent", manager);
                createChartQuery.setParameter("Name", chartName);
                MessageBus.sendQuery(createChartQuery);
                chart = createChartQuery.getParameter<IOFPChart>("Object");
                if (chart == null)
                {
                    ErrorBus.addError(MessagePriority.Medium, "rskChartExecutor. Creating VELBELIA chart error.");
                    return null;
                }

                // Notifications are switched off around the property changes and back on
                // afterwards, so the ChartId and Quantity setup is applied as one group.
                chart.IsChangeNotificationEnabled = false;
                chart.ChartId = title;
                chart.Quantity = quantity;                
                chart.IsChangeNotificationEnabled = true;
            }
            
            // This runs for existing charts too, so the HRR chart has its normalize line hidden
            // again on every run, even if someone turned it on.
            chart.IsChangeNotificationEnabled = false;
            if (quantity == "HRR")
            {            
                chart.IsNormalizeLineVisible = false;
            }
            chart.IsChangeNotificationEnabled = true;

            return chart;
        }

        /// <summary>
        /// Returns an existing chart as is, or creates one of the given class. is_created is true
        /// only when a new chart was made in this call.
        /// </summary>
        private IChart addEvacuationChartCommon(IScenario scenario, string title, string quantity, string ClassName, out bool is_created)
        {
            is_created = false;
            if (scenario == null)
                return null;

            IObject manager = scenario.getChild<IEvacuationChartManager>();
            if (manager == null)
            {
                ErrorBus.addError(MessagePriority.Medium, "rskChartExecutor. EvacuationChartManager not found in project.");
                return null;
            }

            string chartName = LocalizerBus.getL(title);
            IChart chart = findChart(scenario, title); 

            // A found chart is returned without checking its class or quantity against the
            // arguments; matching is by ChartId alone.
            if (chart != null) //if already created - return it
                return chart;

            //create chart
            CQuery createChartQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", ClassName);
            createChartQuery.setParameter("Parent", manager);
            createChartQuery.setParameter("Name", chartName);
            MessageBus.sendQuery(createChartQuery);
            chart = createChartQuery.getParameter<IEvacuationChart>("Object");
            if (chart == null)
            {
                ErrorBus.addError(MessagePriority.Medium, "rskChartExecutor. Creating Evacuation chart error.");
                return null;
            }
            // Set only after the created object is confirmed, so a failed creation reports false.
            is_created = true;
            chart.IsChangeNotificationEnabled = false;
            chart.ChartId = title;
            chart.Quantity = quantity;
            chart.IsChangeNotificationEnabled = true;

            return chart;
        }

        private IChart addEvacuationChart(IScenario scenario, string title, string quantity)
        {
            bool is_created;
            return addEvacuationChartCommon(scenario, title, quantity, "rskEvacuationChart", out is_created);
        }

        /// <summary>
        /// Adds a source to the chart for every calculation point under the chart's scenario that
        /// has none yet. A chart not under a scenario is left unchanged. Existing sources are never
        /// altered or removed.
        /// </summary>
        private void updateDataSourceList(IChart chart)
        {            
            if (chart == null)
                return;

            IScenario scenario = chart.getObjectCast<IScenario>();
            if (scenario == null)
                return;

            List<ICalculationPoint> points = new List<ICalculationPoint>();
            scenario.getAllChildsCast(points);

            // First pass: collects the palette indexes of colors already used by existing sources,
            // so new sources avoid them. A negative index is skipped, so a color with no index
            // reserves nothing.
            HashSet<int> used_indexes = new HashSet<int>();
            for (int i = 0; i < points.Count; ++i)
            {
                ICalculationPoint point = points[i];
                if (point == null)
                    continue;

                IChartDataSource source = findDataSource(chart, point);
                
                if (source != null)
                {
                    int index = ConfigBus.GetIndexByColor(source.LineColor);
                    if (index >= 0)
                    {
                        used_indexes.Add(index);
                    }
                }
            }

            int c_index = 0;

            for (int i = 0; i < points.Count; ++i)
            {
                ICalculationPoint point = points[i];
                if (point == null)
                    continue;

                IChartDataSource source = findDataSource(chart, point);
                if (source == null)
                {
                    CQuery query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPointChartDataSource");
                    query.setParameter("Parent", chart);
                    query.setParameter("Name", point.getName());
                    MessageBus.sendQuery(query);
                    source = query.getParameter<IChartDataSource>("Object");

                    if (source != null)
                    {
                        source.LinkedObject = point;
                        source.Quantity = chart.Quantity;
                        source.DataConverterId = chart.DataConverterId;

                        // On report charts, sources added automatically start hidden, so existing
                        // report content does not gain new visible lines.
                        if (chart is IReportChart)
                        {
                            source.IsVisible = false;
                        }

                        if (!source.IsLineColorDefined())
                        {                            
                            // Takes the lowest free index. Example: if existing sources use 0 and
                            // 2, the first new source tries 0 (taken) and gets 1, with c_index
                            // moving to 2. The next tries 2 (taken) and gets 3, then the one after
                            // gets 4.
                            while (!used_indexes.Add(c_index))
                                c_index++;

                            source.DefineDefaultLineSettings(c_index);
                            c_index++;
                        }

                        // The source type follows the chart class first. Only for other charts,
                        // such as report charts, is it inferred from the quantity string.
                        if (chart is IOFPChart)
                        {
                            source.ChartSourceType = (int)ChartSourceType.VELBELIA;
                        }
                        else
                        if (chart is IEvacuationChart)
                        {
                            source.ChartSourceType = (int)ChartSourceType.Evacuation;
                        }
                        else
                        {
                            // Charts that are neither VELBELIA nor evacuation charts take their type
                            // from the quantity name.
                            source.ChartSourceType = DetectChartSourceType(source.Quantity);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like updateDataSourceList, but the linked objects are people rather than points. Only
        /// the three people with the longest single jam interval are used. Sources for people
        /// outside that top three are left as they are.
        /// </summary>
        private void updatePeopleDataSourceList(IChart chart)
        {
            if (chart == null)
                return;

            IScenario scenario = chart.getObjectCast<IScenario>();
            if (scenario == null)
                return;

            const int kMaxCount = 3; 
            List<IPFPeople> peopleList = new List<IPFPeople>();
            scenario.getAllChildsCast(peopleList);
            List<IPFPeople> selectedPeopleList = new List<IPFPeople>(kMaxCount);
            if (peopleList.Count > 0)
            {
                // Sorts in descending order of each person's longest jam: the largest Value minus
                // Key among its intervals, or 0 with none. Example: A with intervals (10,25) and
                // (30,35) scores 15, B with none scores 0, C with (0,40) scores 40, giving C, A,
                // B.
                peopleList.Sort
                (
                    (IPFPeople a, IPFPeople b) =>
                    {
                        double maxJamTimeFirst = 0;
                        double maxJamTimeSecond = 0;

                        if (a.JamsIntervals.Count > 0)
                        {
                            maxJamTimeFirst = a.JamsIntervals.Max(x => x.Value - x.Key);
                        }

                        if (b.JamsIntervals.Count > 0)
                        {
                            maxJamTimeSecond = b.JamsIntervals.Max(x => x.Value - x.Key);
                        }

                        return maxJamTimeSecond.CompareTo(maxJamTimeFirst);
                    }
                );

                // Math.Min guards against lists shorter than kMaxCount; with two people both are
                // taken, and with none the selection stays empty.
                selectedPeopleList.AddRange(peopleList.GetRange(0, Math.Min(kMaxCount, peopleList.Count)));
            }

            // Same two-pass color assignment as updateDataSourceList, limited to the selected
            // people.
            HashSet<int> used_indexes = new HashSet<int>();
            foreach(var people in selectedPeopleList)
            {
                IChartDataSource source = findDataSource(chart, people);

                if (source != null)
                {
                    int index = ConfigBus.GetIndexByColor(source.LineColor);
                    if (index >= 0)
                    {
                        used_indexes.Add(index);
                    }
                }
            }

            int c_index = 0;

            foreach(var people in selectedPeopleList)
            {
                IChartDataSource source = findDataSource(chart, people);
                if (source == null)
                {
                    CQuery query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPointChartDataSource");
                    query.setParameter("Parent", chart);
                    query.setParameter("Name", people.getName());
                    MessageBus.sendQuery(query);
                    source = query.getParameter<IChartDataSource>("Object");

                    if (source != null)
                    {
                        source.LinkedObject = people;
                        source.Quantity = chart.Quantity;
                        source.DataConverterId = chart.DataConverterId;

                        if (chart is IReportChart)
                        {
                            source.IsVisible = false;
                        }

                        if (!source.IsLineColorDefined())
                        {                            
                            while (!used_indexes.Add(c_index))
                                c_index++;

                            source.DefineDefaultLineSettings(c_index);
                            c_index++;
                        }

                        if (chart is IOFPChart)
                        {
                            source.ChartSourceType = (int)ChartSourceType.VELBELIA;
                        }
                        else
                        if (chart is IEvacuationChart)
                        {
                            source.ChartSourceType = (int)ChartSourceType.Evacuation;
                        }
                        else
                        {
                            source.ChartSourceType = DetectChartSourceType(source.Quantity);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a quantity name to a source type by exact, case-sensitive match against the
        /// quantity strings used when creating charts. Anything else, including null, gives
        /// Unknown.
        /// </summary>
        int DetectChartSourceType(string Quantity)
        {
            string[] velbelia_quantities = new string[] { "TEMPERATURE", "RADIATIVE HEAT FLUX GAS", "VISIBILITY", "OXYGEN", "CARBON DIOXIDE", "CARBON MONOXIDE", "HYDROGEN CHLORIDE", "HRR" };
            string[] evac_quantities = new string[] { "PEOPLE_COUNT_DOORS", "PEOPLE_COUNT_DOORS_ACCUMULATION", "PEOPLE_COUNT_DOORS_DEC", "FLOW_SPEED_DOORS", "RELATIVE_FLOW_SPEED_DOORS" };

            // VELBELIA names are checked first, so a name listed in both arrays would count as
            // VELBELIA; as written the two arrays share no entry.
            if (Array.IndexOf(velbelia_quantities, Quantity) != -1)
            {
                return (int)ChartSourceType.VELBELIA;
            }

            if (Array.IndexOf(evac_quantities, Quantity) != -1)
            {
                return (int)ChartSourceType.Evacuation;
            }

            return (int)ChartSourceType.Unknown;
        }

        /// <summary>
        /// Adds a single source linked to sourceObject if the chart does not already have one. The
        /// chart must still sit under a scenario, or nothing happens.
        /// </summary>
        private void updateDataSourceList(IChart chart, IDataSource sourceObject)
        {
            if (chart == null)
                return;

            if (sourceObject == null)
                return;

            IScenario scenario = chart.getObjectCast<IScenario>();
            if (scenario == null)
                return;

            // No color assignment, visibility change or quantity-based type detection happens on
            // this path. For charts that are neither VELBELIA nor evacuation charts,
            // ChartSourceType is left unset.
            IChartDataSource source = findDataSource(chart, sourceObject);
            if (source == null)
            {
                CQuery query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPointChartDataSource");
                query.setParameter("Parent", chart);
                query.setParameter("Name", sourceObject.getName());
                MessageBus.sendQuery(query);
                source = query.getParameter<IChartDataSource>("Object");
                if (source == null)
                    return;

                source.LinkedObject = sourceObject;
                source.Quantity = chart.Quantity;
                source.DataConverterId = chart.DataConverterId;

                if (chart is IOFPChart)
                {
                    source.ChartSourceType = (int)ChartSourceType.VELBELIA;
                }
                else
                if (chart is IEvacuationChart)
                {
                    source.ChartSourceType = (int)ChartSourceType.Evacuation;
                }
            }
        }

        /// <summary>
        /// Searches every descendant of the scenario, not just one manager. With several charts
        /// sharing a ChartId, the first in child order wins.
        /// </summary>
        private IChart findChart(IScenario scenario, string chartId)
        {
            if (scenario == null)
                return null;

            List<IChart> chartList = new List<IChart>();
            scenario.getAllChildsCast(chartList);
            return chartList.FirstOrDefault(chart => chart.ChartId == chartId);
        }

        private IChartDataSource findDataSource(IChart chart, IObject linkedObject)
        {
            if (chart == null)
                return null;

            List<IChartDataSource> dataSourceList = new List<IChartDataSource>();
            chart.getAllChildsCast(dataSourceList);

            // LinkedObject and linkedObject are interface-typed, so == compares references. Only
            // the very same object counts as a match, not an equal copy.
            return dataSourceList.FirstOrDefault(source => source.LinkedObject == linkedObject);
        }
    }
}
