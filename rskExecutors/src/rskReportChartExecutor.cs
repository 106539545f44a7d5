/*
 * Turns the object under the model cursor into report charts under the active scenario's report
 * chart managers. execute wraps every query in Begin/EndPacketObjectsCreation messages. It then
 * dispatches either to addChartToReport, which makes one report chart or, with split grouping, one
 * per group member, or to addAllChartsToReport, which makes one per qualifying child. Each report
 * chart is created through a CREATE_OBJECT query on the message bus. addSourceObject then fills it
 * by the source object's type, adding rskPointChartDataSource children and recursing into groups.
 * Finally it applies the manual axis limits returned through the GetChartCurrentSettings message.
 */
using telrara.Buses;
using telrara.Data;
using telrara.Executors;
using Chart;
using rsk.Objects;
using System.Collections.Generic;
using telrara.Info;

namespace rsk.Executors
{
    public class rskReportChartExecutor : CExecutor
    {
        public override void initialize()
        {
            base.initialize();
            this.addOperationCode(4123);
            this.addOperationCode(4125);
            this.addOperationCode(4124);
        }
        public override bool isCreatable()
        {
            return true;
        }

        public override void execute(IQuery query)
        {
            if (query == null) return;
            int opCode = query.OperationCode;
            // Begin and End are sent around the switch for every query that reaches it, including
            // one whose code matches no case, so all objects the handlers create fall between the
            // two messages.
            MessageBus.sendQuery((int)OperationCodesView.BeginPacketObjectsCreation);
            switch (opCode)
            {
                //добавление графика-отчета из RPP
                case (int)OperationCodesView.AddChartToReport:
                    this.addChartToReport(query, false);
                    break;

                case (int)OperationCodesView.AddChartToReportWithSplitGroup:
                    this.addChartToReport(query, true);
                    break;
                //добавление всех графиков-отчетов из RPP
                case (int)OperationCodesView.AddAllChartsToReport:
                    this.addAllChartsToReport(query);
                    break;
            }
            MessageBus.sendQuery((int)OperationCodesView.EndPacketObjectsCreation); 
        }

        /// <summary>
        /// Default report chart class; charts whose ChartId is MoveSpeedTime use
        /// rskReportChartMoveSpeedTime through CreateReportChartCommon instead.
        /// </summary>
        private IReportChart CreateReportChart(telrara.Objects.IObject manager)
        {
           return CreateReportChartCommon(manager, "rskReportChart");
        }

        private IReportChart CreateReportChartCommon(telrara.Objects.IObject manager, string className)
        {
            // The new object is created with the manager as its parent, so it is already one of
            // the manager's children when addSourceObject later checks names. The result is read
            // back from the query's Object parameter.
            CQuery q = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", className);
            q.setParameter("Parent", manager);
            MessageBus.sendQuery(q);
            return q.getParameter<IReportChart>("Object");
        }

        #region Report Chart
        /// <summary>
        /// split_group matters only when the cursor object is a CGroupObject. Then each group
        /// member gets its own report chart; otherwise the whole selection becomes one report
        /// chart.
        /// </summary>
        private void addChartToReport(IQuery query, bool split_group)
        {
            //Группа выбрана
            telrara.Objects.IObject obj = _model.Cursor.Object;
            if (obj == null) return;

            //определяем сценарий
            IScenario activeScenario = obj.getObjectCast<IScenario>();
            if (activeScenario == null) return;
            //выбранные графики могут только текущего сценария
            telrara.Objects.IObject reportChartManager = null;
            // Evacuation charts, regions and doors go to the evacuation manager, and OFP charts go
            // to the VELBELIA manager. Any other object, or a scenario lacking the specific
            // manager, falls back to the generic IReportChartManager. If that is missing too,
            // nothing is created.
            if (obj is IEvacuationChart || obj is IPFRegion || obj is IPFDoor)
            {
                //Берем менеджер графиков Эвакуационные графики
                reportChartManager = activeScenario.getChildCast<IReportChartManagerEvac>();
                
            }
            else if (obj is IOFPChart)
            {
                //Берем менеджер графиков ОФП
                reportChartManager = activeScenario.getChildCast<IReportChartManagerVELBELIA>();
            }
            if (reportChartManager == null)
            {
                reportChartManager = activeScenario.getChildCast<IReportChartManager>();
            }
            if (reportChartManager == null) return;
             
            bool isGroup = obj is telrara.Objects.CGroupObject; 
            if (isGroup && split_group)
            {
                foreach (telrara.Objects.IObject child in (obj as telrara.Objects.CGroupObject).getObjects())
                {
                    IReportChart reportChart;
                    IChart chart = child as IChart;
                    // Members whose ChartId is MoveSpeedTime get the dedicated report chart class
                    // and keep that id; all others use the default class.
                    if (chart != null && chart.ChartId == "MoveSpeedTime")
                    {
                        reportChart = CreateReportChartCommon(reportChartManager, "rskReportChartMoveSpeedTime");
                        reportChart.ChartId = chart.ChartId;
                    }
                    else
                    {
                        reportChart = CreateReportChart(reportChartManager);
                    }

                    // Set before addSourceObject, so for chart or group members
                    // AutoSetIsNeedNormalize inside it can still turn normalization on; region and
                    // data source members stay unnormalized.
                    reportChart.IsNeedNormalize = false;
                    addSourceObject(reportChart, child, true); 
                }
            }
            else
            {
                IReportChart reportChart;

                IChart chart = obj as IChart;
                if (chart != null && chart.ChartId == "MoveSpeedTime")
                {
                    reportChart = CreateReportChartCommon(reportChartManager, "rskReportChartMoveSpeedTime");
                    reportChart.ChartId = chart.ChartId;
                }
                else
                {
                    reportChart = CreateReportChart(reportChartManager);
                }

                // For a whole group the naming flag is false, so the report chart keeps the name
                // it was created with; a single object's report chart is renamed after that
                // object.
                addSourceObject(reportChart, obj, !isGroup);
                // Assigned after addSourceObject, so this parameter overrides whatever
                // AutoSetIsNeedNormalize decided for a single chart or group.
                reportChart.IsNeedNormalize = ParameterBus.getParameter<bool>("IsNormalizedRPPvalues", true);
            }
        }

        /// <summary>
        /// Fills a report chart from one source object. Types are tested in the order IPFRegion,
        /// IDataSource, IChart, CGroupObject, so an object matching several takes only the first
        /// branch. Objects matching none still get the current axis settings at the end.
        /// </summary>
        private void addSourceObject(IReportChart reportChart, telrara.Objects.IObject currentObject, bool is_set_chart_name)
        {
            if (reportChart == null) return;
            if (is_set_chart_name && reportChart != null && currentObject != null)
            {
                // A name clash is checked against the objects getAllChilds returns for the report
                // chart's parent. If one has the source's name, or the source name is empty,
                // getUniqueName receives that name and the suffix format _{0:00}, a two-digit
                // number. Otherwise the report chart simply takes the source's name.
                telrara.Objects.IObject reportManager = reportChart.getParent();
                var objects = new  List<telrara.Objects.IObject>();
                reportManager.getAllChilds(objects);
                var newName = currentObject.getName();
                foreach (var obj in objects)
                {
                    if (obj.getName() == currentObject.getName())
                    {
                        newName = null;
                        break;
                    }
                }
                if (string.IsNullOrEmpty(newName))
                {
                    newName = _model.getUniqueName(reportChart, currentObject.getName(), "_{0:00}", true);
                }
                reportChart.setName(newName);
            }
            if (currentObject is IPFRegion)
            {
                IPFRegion currRegion = currentObject as IPFRegion;
              
                // A region yields two point sources, Density and Velocity, each visible only if
                // the region reports that series as visible.
                var query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPointChartDataSource");
                query.setParameter("Parent", reportChart);
                MessageBus.sendQuery(query);
                IChartDataSource source = query.getParameter<IChartDataSource>("Object");
                if (source != null)
                {
                    source.LinkedObject = currentObject;
                    source.Quantity = "Density";
                    source.IsVisible = currRegion.IsVisibleSeries(source.Quantity);
                }
                var query2 = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPointChartDataSource");
                query2.setParameter("Parent", reportChart);
                MessageBus.sendQuery(query2);
                source = query2.getParameter<IChartDataSource>("Object");
                if (source != null)
                {
                    source.LinkedObject = currentObject;
                    source.Quantity = "Velocity";
                    source.IsVisible = currRegion.IsVisibleSeries(source.Quantity);
                }
            }
            else
            if (currentObject is IDataSource)
            {
                 var query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPointChartDataSource");
                query.setParameter("Parent", reportChart);
                MessageBus.sendQuery(query);
                IChartDataSource source = query.getParameter<IChartDataSource>("Object");
                if (source != null)
                {
                    source.LinkedObject = currentObject;
                    // FDS devices also set the report chart's quantity and Y axis title, and mark
                    // the source as Device type, which AutoSetIsNeedNormalize counts. Doors bring
                    // their own quantity and chart name, and rooms use a fixed people-count
                    // quantity. Other data sources get only the link.
                    if (currentObject is IFDSDevice)
                    {
                        IFDSDevice currFDS = currentObject as IFDSDevice;
                        reportChart.Quantity = currFDS.getNormalizedQuantity();
                        reportChart.AxisYName = currFDS.UserAxisYName;
                        source.Quantity = currFDS.getNormalizedQuantity();
                        source.ChartSourceType = (int)ChartSourceType.Device;
                    }
                    else if (currentObject is IPFDoor)
                    {
                        IPFDoor door = currentObject as IPFDoor;
                        string doorQuantity = door.Quantity;
                        reportChart.Quantity = doorQuantity;
                        source.Quantity = doorQuantity;
                        source.ChartName = door.ChartName;

                    }
                    else if (currentObject is IPFRoom)
                    {
                         reportChart.Quantity = "PEOPLE_COUNT_ROOMS";
                        source.Quantity = "PEOPLE_COUNT_ROOMS";
                    }
                }
            }
            else if (currentObject is IChart)
            {
                IChart srcObj = currentObject as IChart;
                IChart reportChartObj = reportChart;
                reportChartObj.Quantity = srcObj.Quantity;
                reportChartObj.DataConverterId = srcObj.DataConverterId;
                // HRR report charts never show the normalize line.
                if (reportChartObj.Quantity == "HRR")
                {
                    reportChartObj.IsNormalizeLineVisible = false;
                }

                var objectChart = currentObject as CChartObject;
                var reportChartObject = reportChart as CChartObject;

                // Runs before the sources below are created, so it decides from the source chart's
                // data sources, not from the report chart's new ones.
                AutoSetIsNeedNormalize(reportChart, currentObject);

                // Axis scaling is copied only when both objects are CChartObject. The IsYAutoScale
                // change is raised through onValueChangedByUser after the flag is assigned, while
                // the min/max values are assigned without such an event here.
                if (reportChartObject != null && objectChart != null)
                {
                    reportChartObject.IsXAutoScale = objectChart.IsXAutoScale;
                    reportChartObject.IsYAutoScale = objectChart.IsYAutoScale;
                    reportChartObject.getProperty("IsYAutoScale").onValueChangedByUser();
                    reportChartObject.XMinValue = objectChart.XMinValue;
                    reportChartObject.XMaxValue = objectChart.XMaxValue;
                    reportChartObject.YMinValue = objectChart.YMinValue;
                    reportChartObject.YMaxValue = objectChart.YMaxValue;

                }
                    //Группа отчетных графиков
                if (srcObj is IOFPChart)
                {
                    // OFP charts map to the VELBELIA group, evacuation charts to Evac, and every
                    // other chart to Normal.
                    reportChart.ReportChartGroup = (int)ReportChartGroup.VELBELIA;
                }
                else if (srcObj is IEvacuationChart)
                {
                    reportChart.ReportChartGroup = (int)ReportChartGroup.Evac;
                }
                else
                {
                    reportChart.ReportChartGroup = (int)ReportChartGroup.Normal;
                }

                //копируем источников
                List <IChartDataSource> sources = new List<IChartDataSource>();
                // Each data source found under the source chart is duplicated as a new
                // rskPointChartDataSource under the report chart. The copy takes the link,
                // visibility, quantity, source type, converter and line style; if creation yields
                // null, that source is skipped.
                srcObj.getAllChildsCast<IChartDataSource>(sources); 
                for (int i = 0; i < sources.Count; ++i) 
                { 
                    IChartDataSource currSourece = sources[i];
                    var query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPointChartDataSource");
                    query.setParameter("Parent", reportChart);
                    MessageBus.sendQuery(query);
                    IChartDataSource source = query.getParameter<IChartDataSource>("Object");
                    if (source != null)
                    {
                        source.LinkedObject = currSourece.LinkedObject;
                        source.IsVisible = currSourece.IsVisible;
                        source.Quantity = currSourece.Quantity;
                        source.ChartSourceType = currSourece.ChartSourceType;
                        source.DataConverterId = currSourece.DataConverterId;
                        source.LineColor = currSourece.LineColor;
                        source.LineType = currSourece.LineType;
                        source.LineWidth = currSourece.LineWidth;
                    }
                }
            }
            else if (currentObject is telrara.Objects.CGroupObject)
            {  
                telrara.Objects.IObject[] objects = (currentObject as telrara.Objects.CGroupObject).getObjects();
                // Recursive calls pass false so members do not rename the report chart. The
                // ChartId captured here is written back after the loop, so it is the value left
                // once all members are added.
                string chartId = reportChart.ChartId;
                for (int i = 0; i < objects.Length; ++i) 
                { 
                    addSourceObject(reportChart, objects[i], false);
                }
                reportChart.ChartId = chartId;
                // Line settings are assigned by position only after every member is in. Sources 0,
                // 1 and 2 get the defaults for indices 0, 1 and 2, whichever member created them.
                List <IChartDataSource> sources = reportChart.getChildsCast<IChartDataSource>();
                for (int i = 0; i < sources.Count; ++i)
                {  
                    sources [i].DefineDefaultLineSettings(i);
                }
                // Passing the report chart itself makes the decision count the sources just
                // created rather than any member's.
                AutoSetIsNeedNormalize(reportChart, reportChart);
            }
            // Runs at the end of every call, including each recursive group member, so the current
            // chart's manual axis limits are applied last.
            SetSettingReportChartFromCurrentChart(reportChart);
        }

        /// <summary>
        /// Turns normalization on only when the object's data sources include at least two
        /// different Device-type quantities; otherwise it stays false. For example, with Device
        /// sources T, T, CO: the first T is recorded, the second T is already a key and skipped,
        /// and CO makes two keys. At that point IsNormalizedRPPvalues, true by default, is applied
        /// and the scan stops. The dictionary serves only as a set of quantities seen.
        /// </summary>
        private void AutoSetIsNeedNormalize(rsk.Objects.IReportChart reportChart, telrara.Objects.IObject currentObject)
        {
            reportChart.IsNeedNormalize = false;
            List<IChartDataSource> srcDataSources = new List<IChartDataSource>();
            currentObject.getAllChildsCast<IChartDataSource>(srcDataSources);
            Dictionary<string, object> metrics = new Dictionary<string, object>();
            for (int i = 0; i < srcDataSources.Count; ++i)
            {
                var source = srcDataSources[i];
                if (source.ChartSourceType == (int)ChartSourceType.Device && !metrics.ContainsKey(source.Quantity))
                {
                    metrics.Add(source.Quantity, null);
                    if (metrics.Count >= 2)
                    {
                        reportChart.IsNeedNormalize = ParameterBus.getParameter<bool>("IsNormalizedRPPvalues", true);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Sends a fresh CChartSettings with the GetChartCurrentSettings message and reads it
        /// afterwards. Only axes that are not auto-scaled are copied onto the report chart, and
        /// only when it is a CChartObject.
        /// </summary>
        private void SetSettingReportChartFromCurrentChart(rsk.Objects.IReportChart reportChart)
        {
            CChartSettings chartSettings = new CChartSettings();
            MessageBus.sendMessage((int)OperationCodesView.GetChartCurrentSettings, chartSettings);
            var objectChart = reportChart as CChartObject;
            if (objectChart != null)
            {
                if (!chartSettings.OXAxisSettings.IsAutoScale)
                {
                    objectChart.IsXAutoScale = chartSettings.OXAxisSettings.IsAutoScale;
                    objectChart.XMinValue = chartSettings.OXAxisSettings.MinValue;
                    objectChart.XMaxValue = chartSettings.OXAxisSettings.MaxValue;
                    // For the X axis, change events are raised for both limits; for the Y axis,
                    // none are raised inside its block.
                    objectChart.getProperty("XMinValue").onValueChangedByUser();
                    objectChart.getProperty("XMaxValue").onValueChangedByUser();
                }
                if (!chartSettings.OYAxisSettings.IsAutoScale)
                {
                    objectChart.IsYAutoScale = chartSettings.OYAxisSettings.IsAutoScale;
                    objectChart.YMinValue = chartSettings.OYAxisSettings.MinValue;
                    objectChart.YMaxValue = chartSettings.OYAxisSettings.MaxValue;
                }
                // The YMaxValue change event is raised once whenever either axis is manual, so an
                // X-only change also triggers it.
                if (!chartSettings.OXAxisSettings.IsAutoScale || !chartSettings.OYAxisSettings.IsAutoScale)
                {
                    objectChart.getProperty("YMaxValue").onValueChangedByUser();
                }
            }
        }
        #endregion

        #region 4124
        /// <summary>
        /// Needs both the evacuation and VELBELIA managers; if either is missing nothing is added.
        /// </summary>
        private void addAllChartsToReport(IQuery query)
        {
            //Группа выбрана
            telrara.Objects.IObject obj = _model.Cursor.Object;
            if (obj == null) return;

            //определяем сценарий
            IScenario activeScenario = obj.getObjectCast<IScenario>();
            if (activeScenario == null) return;
            //добавляем все графики выбранного сценария
            telrara.Objects.IObject reportChartManagerEvac = null;
            telrara.Objects.IObject reportChartManagerVELBELIA = null;
            //Берем менеджер графиков Эвакуационные графики
            reportChartManagerEvac = activeScenario.getChildCast<IReportChartManagerEvac>();
            //Берем менеджер графиков ОФП
            reportChartManagerVELBELIA = activeScenario.getChildCast<IReportChartManagerVELBELIA>();
            if (reportChartManagerEvac == null || reportChartManagerVELBELIA == null) return;

            // Every object that getAllChilds returns is examined. Each qualifying one gets its own
            // report chart named after itself; IsNeedNormalize is not set here, so it is left to
            // the created object and AutoSetIsNeedNormalize.
            List<telrara.Objects.IObject> childrens = new List<telrara.Objects.IObject>();
            obj.getAllChilds(childrens);
            foreach (telrara.Objects.IObject child in childrens)
            {
                // Only evacuation charts, regions and VELBELIA charts get a report chart; other data
                // sources and charts pass the filter but produce nothing.
                if (child is IDataSource || child is IPFRegion || child is IChart)
                {
                    IReportChart reportChart = null;
                    // Regions and evacuation charts go to the evacuation manager, with
                    // MoveSpeedTime charts getting the dedicated class, and OFP charts go to the
                    // VELBELIA manager. The evacuation test comes first, so an object that is both
                    // an evacuation and an OFP chart lands under evacuation.
                    if (child is IEvacuationChart || child is IPFRegion)
                    {
                        IChart chart = child as IChart;
                        if (chart != null && chart.ChartId == "MoveSpeedTime")
                        {
                            reportChart = CreateReportChartCommon(reportChartManagerEvac, "rskReportChartMoveSpeedTime");
                            reportChart.ChartId = chart.ChartId;
                        }
                        else
                        {
                            reportChart = CreateReportChart(reportChartManagerEvac);
                        }
                    }
                    else if (child is IOFPChart)
                    {
                        reportChart = CreateReportChart(reportChartManagerVELBELIA);
                    }
                    //добавляем в них источники данных
                    if (reportChart != null)
                    {
                        addSourceObject(reportChart, child, true);
                    }
                }
            }
        }
        #endregion
    }
}
