/*
 * Two bus executors handle operation codes on scenario report and calculation-point objects. The
 * first (4158, 4159) makes sure a report chart manager has rskReportChartManagerVELBELIA and
 * rskReportChartManagerEvac children, creating them through CREATE_OBJECT queries. For 4158 it
 * also moves each report chart under one of them by IsEvac. The second (4120, 4121) finds each
 * calculation point's room in the scenario's PathFinder images and sets MaxVisibilityDistance from
 * the room area, by fixed thresholds under the SP methodic or by a circle diameter otherwise. Its
 * _isOpenCvSharpExternDLLOneShow flag is read from and written back to the query, so a caller can
 * carry it from one call to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using telrara.Buses;
using telrara.Controls;
using telrara.Executors;
using telrara.Objects;
using telrara.Report;
using rsk.Objects;
using telrara.Info;
using Media3D = System.Windows.Media.Media3D;


namespace rsk.Executors
{
    public partial class rskReportCreateExecutor : telrara.Executors.CExecutor
    {
    }

    /// <summary>
    /// Handles code 4158 by creating the two sub-managers and redistributing charts, and code 4159
    /// by only creating any sub-manager that is missing.
    /// </summary>
    public class rskUpdateVELBELIAEvacManagersExecutor : telrara.Executors.CExecutor
    {
        /// <summary>
        /// Инициализация исполнителя.
        /// </summary>
        public override void initialize()
        {
            base.initialize();

            addOperationCode(4158);
            addOperationCode(4159);
        }

        /// <summary>
        /// Проверка возможности создания исполнителя.
        /// </summary>
        /// <returns>Возможность создания</returns>
        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// Выполнение функционала исполнителя данных.
        /// </summary>
        /// <param name="query">Параметры.</param>
        public override void execute(telrara.Executors.IQuery query)
        {
            // A null query is ignored, and codes other than 4158 and 4159 fall through the switch
            // and do nothing.
            if (query == null)
            {
                return;
            }

            switch (query.OperationCode)
            {
                case 4158:
                    UpdateVELBELIAEvacManagers(query);
                    break;
                case 4159:
                    ValidateEvacVELBELIA(query);
                    break;
            }
        }

        /// <summary>
        /// Распределение дочерних диаграмм по менеджерам ОФП и ЭВАКУАЦИЯ в сценарии.
        /// </summary>
        /// <param name="query">Параметры.</param>
        private void UpdateVELBELIAEvacManagers(telrara.Executors.IQuery query)
        {
            // The manager comes from the "ReportChartManager" parameter when it is given;
            // otherwise it is the IReportChartManager child of the scenario that holds the model
            // cursor's object.
            IObject manager = null;

            if (query.isParameterExists("ReportChartManager"))
            {
                manager = query.getParameter<IObject>("ReportChartManager");
            }
            else
            {
                IObject model_object = _model.Cursor.Object;
                if (model_object == null)
                {
                    return;
                }

                IScenario scenario = model_object.getObjectCast<IScenario>();
                if (scenario == null)
                {
                    return;
                }

                IReportChartManager report_chart_manager = scenario.getChildCast<IReportChartManager>();
                if (report_chart_manager == null)
                {
                    return;
                }

                manager = report_chart_manager;
            }

            // A passed parameter that is not an IReportChartManager stops the method, as does any
            // null along the cursor path.
            if (manager == null || !(manager is IReportChartManager))
            {
                return;
            }

            // The child list is taken before any sub-manager is created, so the loop below never
            // sees the new managers. A manager with no children returns before any sub-manager is
            // made.
            List<IObject> childs = manager.getChildsCast<IObject>();
            if (childs.Count == 0)
            {
                return;
            }

            // Find returns the first matching child, so only the first sub-manager of each kind
            // receives charts.
            IObject velbelia_manager = childs.Find(o => o is IReportChartManagerVELBELIA);
            IObject evac_manager = childs.Find(o => o is IReportChartManagerEvac);

            if (velbelia_manager == null)
            {
                // The new object comes back in the query's "Object" parameter and is then attached
                // under the manager.
                CQuery qt = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskReportChartManagerVELBELIA");
                MessageBus.sendQuery(qt);
                velbelia_manager = qt.getParameter<IObject>("Object");
                velbelia_manager.setParent(manager);
            }

            if (evac_manager == null)
            {
                CQuery qt = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskReportChartManagerEvac");
                MessageBus.sendQuery(qt);
                evac_manager = qt.getParameter<IObject>("Object");
                evac_manager.setParent(manager);
            }

            // Распределяем дочерние диаграммы по родителям в зависимости от типа
            foreach (telrara.Objects.IObject o in childs)
            {
                // Children that are not IReportChart, including existing sub-managers, stay where
                // they are. For example, children [chart A with IsEvac true, chart B with IsEvac
                // false] end with A under evac_manager and B under velbelia_manager.
                if (o is rsk.Objects.IReportChart chart)
                {
                    if (chart.IsEvac)
                    {
                        o.setParent(evac_manager);
                    }
                    else
                    {
                        o.setParent(velbelia_manager);
                    }
                }
            }
        }

        /// <summary>
        /// Always works from the cursor's scenario and ignores the query's parameters. It looks up
        /// the sub-managers with getChildCast on the scenario, and any it does not find is created
        /// under the report chart manager; no charts are moved.
        /// </summary>
        private void ValidateEvacVELBELIA(telrara.Executors.IQuery query)
        {
            IObject model_object = _model.Cursor.Object;
            if (model_object == null)
            {
                return;
            }

            IScenario scenario = model_object.getObjectCast<IScenario>();
            if (scenario == null)
            {
                return;
            }

            IReportChartManager report_chart_manager = scenario.getChildCast<IReportChartManager>();
            if (report_chart_manager == null)
            {
                return;
            }

            IObject evac_manger = scenario.getChildCast<IReportChartManagerEvac>();
            IObject velbelia_manger = scenario.getChildCast<IReportChartManagerVELBELIA>();

            if (evac_manger == null)
            {
                CQuery qt = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskReportChartManagerEvac");
                MessageBus.sendQuery(qt);
                evac_manger = qt.getParameter<IObject>("Object");
                evac_manger.setParent(report_chart_manager);
            }

            if (velbelia_manger == null)
            {
                CQuery qt = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskReportChartManagerVELBELIA");
                MessageBus.sendQuery(qt);
                qt.getParameter<IObject>("Object").setParent(report_chart_manager);
            }
        }
    }


    /// <summary>
    /// Handles code 4120 for one scenario or for all of them, and code 4121 for given points.
    /// </summary>
    public class rskUpdateMaxVisibilityDistanceExecutor : telrara.Executors.CExecutor
    {
        private double _progress;

        /// <summary>
        /// Переменная определяющая необходимость показа сообщения об ошибке библиотеки OpenCvSharpExtern.DLL
        /// </summary>
        private bool _isOpenCvSharpExternDLLOneShow = true;

        /// <summary>
        /// Инициализация исполнителя.
        /// </summary>
        public override void initialize()
        {
            base.initialize();

            // Объявление операций данного исполнителя
            addOperationCode(4120);
            addOperationCode(4121);
        }

        /// <summary>
        /// Проверка возможности создания исполнителя.
        /// </summary>
        /// <returns>Возможность создания.</returns>
        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// Выполнение функционала исполнителя данных.
        /// </summary>
        /// <param name="query">Параметры.</param>
        public override void execute(telrara.Executors.IQuery query)
        {
            if (query == null)
            {
                return;
            }
            switch (query.OperationCode)
            {
                case 4120: UpdateMaxVisibilityDistance(query); break;
                case 4121: UpdateMaxVisibilityDistanceForPoint(query); break;
            }
            return;
        }

        /// <summary>
        /// Обновление дальности видимости контрольной точки.
        /// </summary>
        /// <param name="query">Параметры.</param>
        private void UpdateMaxVisibilityDistance(telrara.Executors.IQuery query)
        {
            IScenario scenario = query.getParameter<IScenario>("Scenario", null);
            bool IsLogging = query.getParameter<bool>("IsLogging", false);
            bool IsUpdatePointLinkedRoomPF = query.getParameter<bool>("IsUpdatePointLinkedRoomPF", false);
            bool NeedUpdateMaxVisibilityDistanceFromFDSDevice = query.getParameter<bool>("NeedUpdateMaxVisibilityDistanceFromFDSDevice", false);
            // When the query lacks this parameter the flag becomes false, so the error box is
            // shown only when the caller passes the parameter.
            _isOpenCvSharpExternDLLOneShow = query.isParameterExists("IsOpenCvSharpExternDLLOneShow") ? query.getParameter<bool>("IsOpenCvSharpExternDLLOneShow", _isOpenCvSharpExternDLLOneShow) : false;
            // The all-scenarios branch calls CreateSubProgressBarHelper on this value, so that
            // branch needs the caller to supply a helper.
            telrara.Controls.ProgressBarHelper progressBarHelper = query.getParameter<telrara.Controls.ProgressBarHelper>("ProgressBarHelper", null);

            // With a scenario, all of its calculation points are taken through getAllChildsCast.
            // Without one, every scenario in the model is processed, using the direct point
            // children of its IPointManager.
            if (scenario != null)
            {
                UpdateMaxVisibilityDistance(scenario, IsUpdatePointLinkedRoomPF, IsLogging, progressBarHelper);
            }
            else
            {
                // Override data is read only when NeedUpdateMaxVisibilityDistanceFromFDSDevice is
                // set; otherwise it stays null and the override step is skipped.
                List<rsk.Controls.OverrideFDSDeviceData> overrideFDSDeviceData = NeedUpdateMaxVisibilityDistanceFromFDSDevice ? query.getParameter<List<rsk.Controls.OverrideFDSDeviceData>>("OverrideFDSDeviceData", null) : null;

                List<IScenario> scenarios = this._model.getObjectsCast<IScenario>();
                // The sub-helper has one step per scenario and advances once after each scenario
                // is done.
                using (ProgressBarHelper pbhScenarios = progressBarHelper.CreateSubProgressBarHelper(scenarios.Count))
                {
                    for (int i = 0; i < scenarios.Count; i++)
                    {
                        IScenario currScen = scenarios[i];
                        List<ICalculationPoint> points = currScen.getChildCast<IPointManager>().getChildsCast<ICalculationPoint>();

                        List<ICalculationPoint> changedPoints = new List<ICalculationPoint>();

                        if (NeedUpdateMaxVisibilityDistanceFromFDSDevice && overrideFDSDeviceData != null)
                        {
                            foreach (var item in overrideFDSDeviceData)
                            {
                                // An entry applies only if its override flag is set and its
                                // device's scenario is the same object as the current scenario.
                                if (item.IsOverrideMaxParameterValue && currScen == item.FDSDevice.getObjectCast<IScenario>())
                                {
                                    foreach (ICalculationPoint point in points.OfType<ICalculationPoint>())
                                    {
                                        // A point linked to several overriding devices is set once
                                        // for each of them, so the last entry in the list wins.
                                        // For example, devices D1 (max 8) then D2 (max 12) leave
                                        // the point at 12, and the point appears twice in
                                        // changedPoints.
                                        if (Array.IndexOf(point.getLinkedFDSDevices("VISIBILITY"), item.FDSDevice) != -1)
                                        {
                                            if (point.AutoMaxVisibilityDistance)
                                            {
                                                point.AutoMaxVisibilityDistance = false;
                                            }
                                            // The device's maximum value is set and the point's
                                            // visibility distance is made manual, so the
                                            // room-based update keeps this value.
                                            point.MaxVisibilityDistance = item.FDSDevice.MaxParameterValue;
                                            changedPoints.Add(point);
                                        }
                                    }
                                }
                            }
                        }

                        // Runs after the overrides. Because overridden points are now manual, the
                        // room-based step still sets their LinkedRoomPF but leaves their distance
                        // alone.
                        UpdateMaxVisibilityDistancePoints(currScen, points, IsUpdatePointLinkedRoomPF, IsLogging, pbhScenarios);

                        foreach (ICalculationPoint chp in changedPoints)
                        {
                            // Each changed point is sent as query 4113 with the "CalculationPoint"
                            // parameter after the room-based update. Its MaxVisibilityDistance and
                            // BlockTime properties are then made read-only.
                            MessageBus.sendQuery(4113, "CalculationPoint", chp);
                            chp.getProperty("MaxVisibilityDistance").IsReadOnly = true;
                            chp.getProperty("BlockTime").IsReadOnly = true;
                        }
                        pbhScenarios.Step();
                    }

                    // Two blank lines close the log. The empty Background-priority Invoke returns
                    // only after the dispatcher has handled its queued higher-priority work, which
                    // lets the log view refresh.
                    if (IsLogging)
                    {
                        string str = Environment.NewLine + Environment.NewLine;
                        MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, str);
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, (Action)delegate { });
                    }
                }
            }

            // Written back so the caller can pass the updated flag into its next call.
            query.setParameter("IsOpenCvSharpExternDLLOneShow", _isOpenCvSharpExternDLLOneShow);
        }

        /// <summary>
        /// Обновление дальности видимости контрольных точек сценария.
        /// </summary>
        /// <param name="scenario">Сценарий.</param>
        private void UpdateMaxVisibilityDistance(IScenario scenario, bool IsUpdatePointLinkedRoomPF, bool IsLogging, ProgressBarHelper progressBarHelper)
        {
            // Returns early when the scenario has no calculation points, which skips building the
            // PathFinder images.
            List<ICalculationPoint> points = new List<ICalculationPoint>();
            scenario.getAllChildsCast<ICalculationPoint>(points);
            if (points.Count <= 0)
            {
                return;
            }

            UpdateMaxVisibilityDistancePoints(scenario, points, IsUpdatePointLinkedRoomPF, IsLogging, progressBarHelper);
        }

        /// <summary>
        /// Обновление дальности видимости контрольной точки.
        /// </summary>
        /// <param name="scenario">Сценарий.</param>
        /// <param name="points">Список контрольных точкек.</param>
        private void UpdateMaxVisibilityDistancePoints(IScenario scenario, List<ICalculationPoint> points, bool IsUpdatePointLinkedRoomPF, bool IsLogging, ProgressBarHelper progressBarHelper)
        {
            // The message is set only from the dialog's own thread; CheckAccess is false on other
            // threads. progressBarHelper itself must not be null here.
            if (progressBarHelper.ProgressDlg != null && progressBarHelper.ProgressDlg.Dispatcher.CheckAccess())
            {
                progressBarHelper.ProgressDlg.setMessage("Выполняется расчёт");
            }

            // PathFinder images, edges by floor and room areas are built once per call and shared
            // by all points. roomsAreaContainer holds room name to area pairs.
            PathFinderToDXF.PathFinderImages pathFinderContainersContent = scenario.GetPathFinderImages(progressBarHelper);
            telrara.Controls.ProgressBarHelper progressBarHelperByFloorsEdges = null;
            var edgesByFloor = pathFinderContainersContent.GetEdgesByFloor(progressBarHelperByFloorsEdges);
            List<KeyValuePair<string, double>> roomsAreaContainer = pathFinderContainersContent.GetAllRoomsArea(edgesByFloor);

            rsk.Objects.ICalculation calculation = scenario.getObjectCast<rsk.Objects.ICalculation>();

            foreach (rsk.Objects.ICalculationPoint point in points)
            {
                // Change notifications for the point stay locked until the using block ends, and
                // the lock is also released when a continue leaves early.
                using (point.LockObject_IsChangeNotificationEnabled())
                {
                    Media3D.Point3D location_3d_point;
                    double roomArea = 0.0d;
                    List<Media3D.Point3D> points3d = null;
                    string room_name = "";

                    // With room relinking on, the room is found before the auto check, so manual
                    // points also get LinkedRoomPF. A user-created point uses its first linked FDS
                    // device's coordinates, and a point with no device is skipped entirely.
                    if (IsUpdatePointLinkedRoomPF)
                    {
                        if (point.IsUserCreated)
                        {
                            rsk.Objects.IFDSDevice[] devices = point.getLinkedFDSDevices(string.Empty);
                            if (devices == null || devices.Length == 0)
                                continue;
                            location_3d_point = new Media3D.Point3D(devices[0].X, devices[0].Y, devices[0].Z);
                        }
                        else
                        {
                            location_3d_point = new Media3D.Point3D(point.X, point.Y, point.Z);
                        }
                        points3d = pathFinderContainersContent.FindRoomByPointTrueGeom(location_3d_point, ref room_name);

                        // All IPFRoom objects are collected again for each point. LinkedRoomPF
                        // becomes null when no room has the found PFName.
                        List<IPFRoom> allRooms = new List<IPFRoom>();
                        scenario.getAllChildsCast<IPFRoom>(allRooms);
                        var room = allRooms.Find(x => x.PFName == room_name);
                        point.LinkedRoomPF = room;
                    }

                    if (!point.AutoMaxVisibilityDistance)
                        continue;

                    string[] linkedFDSDevices = point.getLinkedFDSDeviceNames();
                    // Every auto point is first reset to 20, so each later continue leaves it at
                    // 20 m. For example, a point with no linked FDS device names ends at 20.
                    point.MaxVisibilityDistance = 20;
                    // The configuration option defaults to true; when it is false, every auto
                    // point stays at 20.
                    bool IsUseRoomSizeFromPFAsMaxValueVisibility = telrara.Buses.ConfigBus.getParameter<bool>("IsUseRoomSizeFromPFAsMaxValueVisibility", true);
                    if (!IsUseRoomSizeFromPFAsMaxValueVisibility)
                        continue;

                    if (linkedFDSDevices == null || linkedFDSDevices.Length == 0)
                        continue;

                    // The room lookup is done here only when the relinking branch above did not
                    // already do it.
                    if (!IsUpdatePointLinkedRoomPF)
                    {
                        if (point.IsUserCreated)
                        {
                            rsk.Objects.IFDSDevice[] devices = point.getLinkedFDSDevices(string.Empty);
                            if (devices == null || devices.Length == 0)
                            {
                                continue;
                            }
                            location_3d_point = new Media3D.Point3D(devices[0].X, devices[0].Y, devices[0].Z);
                        }
                        else
                        {
                            location_3d_point = new Media3D.Point3D(point.X, point.Y, point.Z);
                        }
                        points3d = pathFinderContainersContent.FindRoomByPointTrueGeom(location_3d_point, ref room_name);
                    }

                    // A null result is treated as a failure of OpenCvSharpExtern.DLL. The box
                    // clears the flag, so it appears at most once while the flag stays false.
                    if (_isOpenCvSharpExternDLLOneShow && points3d == null)
                    {
                        MessageBox.Show("Ошибка в библиотеке OpenCvSharpExtern.DLL");
                        _isOpenCvSharpExternDLLOneShow = false;
                    }

                    // Both a null and an empty room outline keep the 20 m reset; the log tells the
                    // two cases apart.
                    if (points3d == null || points3d.Count <= 0)
                    {
                        if (IsLogging)
                        {
                            if (points3d == null)
                            {
                                MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, string.Format("Во время определения помещения для точки '" + point.getName() + "' возникла ошибка в библиотеке OpenCvSharpExtern.DLL. Дальность видимости = 20м"));
                            }
                            else
                            {
                                MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, string.Format("Для точки '" + point.getName() + "' не удалось определить помещение. Дальность видимости = 20м"));
                            }
                        }
                        continue;
                    }

                    // When the name is not in roomsAreaContainer, room_index is -1 and roomArea
                    // stays 0.
                    int room_index = roomsAreaContainer.FindIndex(x => x.Key == room_name);
                    if (room_index != -1)
                        roomArea = roomsAreaContainer[room_index].Value;

                    // SOUEType must hold an integer string, because int.Parse throws otherwise.
                    // soueType is 1 when the point has no LinkedRoom.
                    if (calculation.getCalculationMethodic() == rsk.Info.CalculationMethodic.SP)
                    {
                        double maxVisibilityDistanceBySP = point.MaxVisibilityDistance;
                        var soueType = 1;

                        if (point.LinkedRoom != null)
                        {
                            soueType = int.Parse(point.LinkedRoom.SOUEType);
                        }

                        // An unknown room counts as 101, which is at least 100, so it never takes
                        // the under-100 branch.
                        if (room_index == -1)
                            roomArea = 101;

                        // Under 100 gives 5. At 100 or more, types 2 to 5 give 5 with
                        // IsConsiderSOUE and 10 without, and type 1 with IsConsiderSOUE gives 10.
                        // Any other case keeps 20; for example, 150 and type 3 without
                        // IsConsiderSOUE give 10.
                        if (roomArea < 100)
                        {
                            maxVisibilityDistanceBySP = 5;
                        }
                        else if (scenario.IsConsiderSOUE && roomArea >= 100 && soueType >= 2 && soueType <= 5)
                        {
                            maxVisibilityDistanceBySP = 5;
                        }
                        else if (!scenario.IsConsiderSOUE && roomArea >= 100 && soueType >= 2 && soueType <= 5)
                        {
                            maxVisibilityDistanceBySP = 10;
                        }
                        else if (scenario.IsConsiderSOUE && roomArea >= 100 && soueType == 1)
                        {
                            maxVisibilityDistanceBySP = 10;
                        }
                        point.MaxVisibilityDistance = maxVisibilityDistanceBySP;
                    }
                    else
                    {
                        // Diameter of a circle with the room's area. For example, 100 m² gives
                        // √(400/π) ≈ 11.28 m, which is below 20 m and is used. An unknown room
                        // keeps the current value.
                        double radius = Math.Sqrt(4 * roomArea / Math.PI);
                        // Math.Min keeps the result at or below the current 20, so a 400 m² room
                        // (diameter ≈ 22.57) still gives 20. A negative area gives NaN, which is
                        // rejected.
                        if (room_index != -1 && !double.IsNaN(radius) && !double.IsInfinity(radius))
                            point.MaxVisibilityDistance = Math.Min(point.MaxVisibilityDistance, radius);
                    }

                    // Logs the final distance with at most two decimals, for both methodics.
                    if (IsLogging)
                    {
                        MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, string.Format("Для точки '" + point.getName() +
                        "' найдено помещение '" + room_name +
                                 "'. Дальность видимости = " + point.MaxVisibilityDistance.ToString("0.##") + "м"));
                    }
                }
            }
        }

        /// <summary>
        /// Code 4121 prefers a single "CalculationPoint" over the "CalculationPoints" list. The
        /// scenario is taken from the first point, so all points are treated as belonging to it,
        /// and there is no room relinking or logging.
        /// </summary>
        private void UpdateMaxVisibilityDistanceForPoint(telrara.Executors.IQuery query)
        {
            List<rsk.Objects.ICalculationPoint> points = new List<rsk.Objects.ICalculationPoint>();
            rsk.Objects.ICalculationPoint point = query.getParameter<rsk.Objects.ICalculationPoint>("CalculationPoint", null);
            if (point != null)
            {
                points.Add(point);
            }
            else
            {
                var points_ = query.getParameter<List<rsk.Objects.ICalculationPoint>>("CalculationPoints", null);
                if (points_ != null)
                {
                    points.AddRange(points_);
                }
            }

            // An empty list does nothing. A missing progress helper is replaced with a one-step
            // helper over 0 to 100, because UpdateMaxVisibilityDistancePoints dereferences it.
            point = points.FirstOrDefault();
            if (point != null)
            {
                telrara.Controls.ProgressBarHelper progressBarHelper = query.getParameter<telrara.Controls.ProgressBarHelper>("ProgressBarHelper", null);

                if (progressBarHelper == null)
                {
                    progressBarHelper = new telrara.Controls.ProgressBarHelper(1, 0.0d, 100.0d, null);
                }

                IScenario scen = point.getObjectCast<IScenario>();

                UpdateMaxVisibilityDistancePoints(scen, points, false, false, progressBarHelper);
            }
        }
    }
}
