/*
 * Keeps the project model consistent by answering four operation codes on the message bus and
 * reacting to two bus messages. Each validate method pairs a list of model objects with link
 * objects under some parent. It deletes the links whose target is no longer in the model, then
 * creates a link for each target that has none, through CREATE_OBJECT and DELETE_OBJECT queries
 * sent on MessageBus. checkDefaultObjects builds the fixed tree of managers under the calculation
 * and under each scenario, then renumbers meshes. After a project opens, CheckObjects removes
 * orphan rooms and meshes and adds missing per-scenario children, and message 4101 re-applies
 * methodic-dependent property visibility.
 */
using System.Collections.Generic;
using System.Linq;
using telrara.Buses;
using telrara.Executors;
using telrara.Model;
using telrara.Objects;
using rsk.Info;
using rsk.Objects;
using telrara.Info;

namespace rsk.Executors
{
    /// <summary>
    /// Reads state only from the inherited _model. New objects are requested with CREATE_OBJECT
    /// queries and read back from the query's "Object" parameter; they are not constructed here.
    /// </summary>
    public class rskModelValidatorExecutor : CExecutor
    {
        /// <summary>
        /// base.initialize runs first. Then the four codes handled by execute are registered, and
        /// two subscriptions are added: 4101 for methodic changes and PROJECT_OPEN_FINISHED for
        /// repairing a freshly opened project.
        /// </summary>
        public override void initialize()
        {
            base.initialize();

            addOperationCode(4136);
            addOperationCode(4137);
            addOperationCode(4138);
            addOperationCode(4139);

            MessageBus.subscribeToMessage(4101, onCalculationMethodChanged);
            MessageBus.subscribeToMessage((int)MessageCode.PROJECT_OPEN_FINISHED, CheckObjects);
        }

        /// <summary>
        /// Runs after a project finishes opening; the argument is ignored. It makes three passes.
        /// First it removes unnamed orphan rooms directly from the model. Then it requests the
        /// missing per-scenario children. Last it deletes meshes that have no parent.
        /// </summary>
        private void CheckObjects(object obj)
        {
            foreach (IRoom room in _model.getObjectsCast<IRoom>())
            {
                // Both conditions must hold, so a parentless room with any other name is kept, and
                // so is a "---" room that has a parent.
                if (room.getName() == "---" && room.getParent() == null)
                {
                    _model.removeObject(room);
                }
            }

            foreach (IScenario scenario in _model.getObjectsCast<IScenario>())
            {
                // Only direct children are counted. The new object is attached by passing the
                // scenario as the "Parent" parameter of the create query, not by calling setParent
                // afterwards.
                if (scenario.getChildsCast<IEvacuationStartTimeDetect>().Count == 0)
                {
                    CQuery queryDetector = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskEvacuationStartTimeDetect");
                    queryDetector.setParameter("Parent", scenario);
                    MessageBus.sendQuery(queryDetector);
                }
            }

            // A second pass over a fresh scenario list, making the same check for fire-loading
            // children.
            foreach (IScenario scenario in _model.getObjectsCast<IScenario>())
            {
                if (scenario.getChildsCast<IFireLoading>().Count == 0)
                {
                    CQuery queryDetector = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskFireLoading");
                    queryDetector.setParameter("Parent", scenario);
                    MessageBus.sendQuery(queryDetector);
                }
            }

            var meshes = _model.getObjectsCast<IFDSMesh>();
            // One delete query is reused for every orphan mesh. Its parameters are overwritten
            // before each send, with the dialog and cursor-change flags set to false.
            CQuery queryDelete = new CQuery((int)QueryCode.DELETE_OBJECT);
            foreach (IFDSMesh mesh in meshes)
            {
                // Only a mesh with no parent is deleted; meshes inside a scenario are left alone.
                if (mesh.getParent() == null)
                {
                    queryDelete.setParameter("Object", mesh);
                    queryDelete.setParameter("IsShowQueryDialog", false);
                    queryDelete.setParameter("IsChangeCursorAfterDeleting", false);
                    
                    MessageBus.sendQuery(queryDelete);
                }
            }
        }

        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// Dispatches by operation code. A null query, or any code other than the four registered
        /// in initialize, does nothing.
        /// </summary>
        public override void execute(IQuery query)
        {
            if (query == null)
                return;
            switch (query.OperationCode)
            {
                case 4136:
                    validateScenarioRooms(query);
                    break;
                case 4137:
                    validatePeopleDistribution(query);
                    break;
                case 4138:
                    validateRoomPeopleDistribution(query);
                    break;
                case 4139:
                    checkDefaultObjects(query);
                    break;
            }
        }

        /// <summary>
        /// Handles code 4136: reconciles the scenario rooms of every scenario room manager against
        /// the full room list. The query supplies no input and receives no output parameter.
        /// </summary>
        private void validateScenarioRooms(IQuery query)
        {
            var rooms = _model.getObjectsCast<IRoom>();

            var roomManagers = _model.getObjectsCast<IScenarioRoomManager>();
            for (int i = 0; i < roomManagers.Count; i++)
            {
                var roomManager = roomManagers[i];
                validateScenarioRooms(roomManager, rooms);
            }
        }

        /// <summary>
        /// The two steps must stay in this order. First, every scenario room at any depth under the
        /// manager whose LinkedRoom is not in rooms is collected and deleted in one query. Second,
        /// each room without a matching scenario room gets a new rskScenarioRoom under the manager.
        /// Example: with rooms A and B and scenario rooms linked to B and C, the C link is deleted
        /// and one is created for A.
        /// </summary>
        private void validateScenarioRooms(IScenarioRoomManager roomManager, List<IRoom> rooms)
        {
            if (roomManager == null)
                return;

            if (rooms == null)
                return;

            var scenarioRooms = new List<IScenarioRoom>();
            roomManager.getAllChildsCast(scenarioRooms);

            // Matching is by reference. A scenario room whose LinkedRoom is null never matches and
            // is removed.
            var removedRooms = new List<IObject>();
            for (int i = 0; i < scenarioRooms.Count; i++)
            {
                var scenarioRoom = scenarioRooms[i];
                if (rooms.FirstOrDefault(r => r == scenarioRoom.LinkedRoom) == null)
                {
                    removedRooms.Add(scenarioRoom);
                }
            }

            // The delete query is sent even when removedRooms is empty.
            CQuery queryRemove = new CQuery((int)QueryCode.DELETE_OBJECT);
            queryRemove.setParameter("Objects", removedRooms);
            MessageBus.sendQuery(queryRemove);

            for (int i = 0; i < rooms.Count; i++)
            {
                var calculationRoom = rooms[i];
                // This still scans the list taken before the deletion. The deleted entries link to
                // rooms outside rooms, so they can never match here.
                var scenarioRoom = scenarioRooms.FirstOrDefault(r => r.LinkedRoom == calculationRoom);
                if (scenarioRoom == null)
                {
                    CQuery queryCreate = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskScenarioRoom");
                    MessageBus.sendQuery(queryCreate);
                    // A null result means the create query returned no object, and this room is
                    // skipped.
                    scenarioRoom = queryCreate.getParameter<IScenarioRoom>("Object", null);

                    if (scenarioRoom != null)
                    {
                        // Notifications are turned off while parent, link and name are set, and
                        // turned back on after all three.
                        scenarioRoom.IsChangeNotificationEnabled = false;

                        scenarioRoom.setParent(roomManager);
                        scenarioRoom.LinkedRoom  = calculationRoom;
                        scenarioRoom.setName(calculationRoom.getName());

                        scenarioRoom.IsChangeNotificationEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Handles code 4137: for every room, reconciles its people-distribution children against
        /// the full list of people groups.
        /// </summary>
        private void validatePeopleDistribution(IQuery query)
        {
            var groups = _model.getObjectsCast<IPeopleGroup>();

            var rooms = _model.getObjectsCast<IRoom>();
            for (int i = 0; i < rooms.Count; i++)
            {
                var room = rooms[i];
                validatePeopleDistribution(room, groups);
            }
        }

        /// <summary>
        /// Has the same delete-then-create shape as the scenario-room check, with the room as
        /// parent and PeopleGroup as the link. Distributions at any depth whose group is gone are
        /// deleted together. Then each group lacking a distribution in this room gets a new
        /// rskPeopleDistribution named after the group. Example: 3 groups and 2 rooms with no
        /// distributions end with 6.
        /// </summary>
        private void validatePeopleDistribution(IRoom room, List<IPeopleGroup> groups)
        {
            if (room == null)
                return;

            if (groups == null)
                return;

            var peoples = new List<IPeopleDistribution>();
            room.getAllChildsCast(peoples);

            var removedPeople = new List<IObject>();
            for (int i = 0; i < peoples.Count; i++)
            {
                var peopleDistribution = peoples[i];
                // Matched by reference against groups, so a distribution whose PeopleGroup is null
                // is always deleted.
                if (groups.FirstOrDefault(g => g == peopleDistribution.PeopleGroup) == null)
                {
                    removedPeople.Add(peopleDistribution);
                }
            }

            // Removals for this room go out in a single query, even when the list is empty.
            CQuery queryRemove = new CQuery((int)QueryCode.DELETE_OBJECT);
            queryRemove.setParameter("Objects", removedPeople);
            MessageBus.sendQuery(queryRemove);

            for (int i = 0; i < groups.Count; i++)
            {
                var group = groups[i];
                var peopleDistribution = peoples.FirstOrDefault(p => p.PeopleGroup == group);
                if (peopleDistribution == null)
                {
                    CQuery queryCreate = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPeopleDistribution");
                    MessageBus.sendQuery(queryCreate);
                    peopleDistribution = queryCreate.getParameter<IPeopleDistribution>("Object", null);

                    if (peopleDistribution != null)
                    {
                        peopleDistribution.IsChangeNotificationEnabled = false;
                        peopleDistribution.setParent(room);
                        peopleDistribution.PeopleGroup = group;
                        peopleDistribution.setName(group.getName());
                        peopleDistribution.IsChangeNotificationEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Handles code 4138, the inverse pairing of 4137: iterates groups and reconciles each
        /// group's room distributions against every room.
        /// </summary>
        private void validateRoomPeopleDistribution(IQuery query)
        {
            var groups = _model.getObjectsCast<IPeopleGroup>();

            var rooms = _model.getObjectsCast<IRoom>();
            for (int i = 0; i < groups.Count; i++)
            {
                var group = groups[i];
                validateRoomPeopleDistribution(group, rooms);
            }
        }

        /// <summary>
        /// The parent is the people group and the link is LinkedRoom. Entries linked to rooms no
        /// longer in the model are deleted together. Then every room without an entry under this
        /// group gets a new rskRoomPeopleDistribution named after the room.
        /// </summary>
        private void validateRoomPeopleDistribution(IPeopleGroup group, List<IRoom> rooms)
        {
            if (rooms == null)
                return;

            if (group == null)
                return;

            var roomPeopleDistributions  = new List<IRoomPeopleDistribution>();
            group.getAllChildsCast(roomPeopleDistributions);

            var removedPeople = new List<IObject>();
            for (int i = 0; i < roomPeopleDistributions.Count; i++)
            {
                var roomPeopleDistribution = roomPeopleDistributions[i];
                if (rooms.FirstOrDefault(r => r == roomPeopleDistribution.LinkedRoom) == null)
                {
                    removedPeople.Add(roomPeopleDistribution);
                }
            }

            // One delete query per group, sent even when nothing was collected.
            CQuery queryRemove = new CQuery((int)QueryCode.DELETE_OBJECT);            
            queryRemove.setParameter("Objects", removedPeople);
            MessageBus.sendQuery(queryRemove);

            for (int i = 0; i < rooms.Count; i++)
            {
                var room = rooms[i];
                var roomPeopleDistribution = roomPeopleDistributions.FirstOrDefault(p => p.LinkedRoom == room);
                if (roomPeopleDistribution == null)
                {
                    CQuery queryCreate = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskRoomPeopleDistribution");
                    MessageBus.sendQuery(queryCreate);
                    roomPeopleDistribution = queryCreate.getParameter<IRoomPeopleDistribution>("Object", null);

                    if (roomPeopleDistribution != null)
                    {
                        roomPeopleDistribution.IsChangeNotificationEnabled = false;
                        roomPeopleDistribution.setParent(group);
                        roomPeopleDistribution.LinkedRoom = room;
                        roomPeopleDistribution.setName(room.getName());
                        roomPeopleDistribution.IsChangeNotificationEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Handler for bus message 4101; the argument is ignored. It reads the methodic from the
        /// first ICalculation and passes it to every scenario, calculation point, point manager and
        /// evacuation start-time detector so each can adjust which properties are visible. With no
        /// calculation, nothing changes and no refresh is sent.
        /// </summary>
        private void onCalculationMethodChanged(object arg)
        {
            var calculation = _model.getFirstObject<ICalculation>() as ICalculation;
            if (calculation == null)
                return;

            var methodic = calculation.getCalculationMethodic();
            var scenarios = _model.getObjectsCast<IScenario>();
            for (int i = 0; i < scenarios.Count; i++)
            {
                var scenario = scenarios[i];
                scenario.setPropertiesVisibleByMethodic(methodic);
            }

            var points = _model.getObjectsCast<ICalculationPoint>();
            for (int i = 0; i < points.Count; i++)
            {
                var point = points[i];
                point.setPropertiesVisibleByMethodic(methodic);
            }

            var pointManagers = _model.getObjectsCast<IPointManager>();
            foreach (var manager in pointManagers)
            {
                manager.setPropertiesVisibleByMethodic(methodic);
            }

            var fireLoadings = _model.getObjectsCast<IEvacuationStartTimeDetect>();
            foreach (var loading in fireLoadings)
            {
                loading.setPropertiesVisibleByMethodic(methodic);
            }

            // A single UPDATE_ALL_VIEWS message, with this executor as sender, is sent after every
            // object has been updated.
            MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, this);
        }

        /// <summary>
        /// Check default objects (IProjectSettings, IRoomManager, IScenarioManager, IPeopleGroupManager)
        /// and create them if needed
        /// </summary>
        private void checkDefaultObjects(IQuery query)
        {
            // calculation is used only as the parent for the managers created below.
            var calculation = _model.getFirstObject<ICalculation>() as ICalculation;

            // Each top-level manager is looked up first and created only when absent, so existing
            // managers are not duplicated when code 4139 runs again.
            var roomManager = _model.getFirstObject<IRoomManager>() as IRoomManager;
            if (roomManager == null)
            {
                CQuery roomQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskRoomManager");
                MessageBus.sendQuery(roomQuery);
                roomManager = roomQuery.getParameter<IRoomManager>("Object", null);

                if (roomManager != null)
                {
                    roomManager.IsChangeNotificationEnabled = false;
                    roomManager.setParent(calculation);
                    roomManager.IsChangeNotificationEnabled = true;
                }
            }

            // Scenarios are read before the scenario manager is checked so that, if a manager must
            // be created, every existing scenario can be moved under it.
            var scenarios = _model.getObjectsCast<IScenario>();

            var scenarioManager = _model.getFirstObject<IScenarioManager>() as IScenarioManager;
            if (scenarioManager == null)
            {
                CQuery scenarioManagerQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskScenarioManager");
                MessageBus.sendQuery(scenarioManagerQuery);
                scenarioManager = scenarioManagerQuery.getParameter<IScenarioManager>("Object", null);

                if (scenarioManager != null)
                {
                    scenarioManager.IsChangeNotificationEnabled = false;
                    scenarioManager.setParent(calculation);
                    scenarioManager.IsChangeNotificationEnabled = true;

                    // Re-parenting happens only for a newly created manager; scenarios under an
                    // existing manager stay where they are.
                    for (int i = 0; i < scenarios.Count; i++)
                    {
                        scenarios[i].setParent(scenarioManager);
                    }
                }
            }

            var peopleGroupManager = _model.getFirstObject<IPeopleGroupManager>() as IPeopleGroupManager;
            if (peopleGroupManager == null)
            {
                CQuery peopleManagerQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPeopleGroupManager");
                MessageBus.sendQuery(peopleManagerQuery);
                peopleGroupManager = peopleManagerQuery.getParameter<IPeopleGroupManager>("Object", null);

                if (peopleGroupManager != null)
                {
                    peopleGroupManager.IsChangeNotificationEnabled = false;
                    peopleGroupManager.setParent(calculation);
                    peopleGroupManager.IsChangeNotificationEnabled = true;
                }
            }

            // The composite scenario manager is looked for as a child of the scenario manager and
            // is created there when absent.
            if (scenarioManager.getChildCast<ICompositeScenarioManager>() == null)
            {
                CQuery managerQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskCompositeScenarioManager");
                MessageBus.sendQuery(managerQuery);
                var compositeManager = managerQuery.getParameter<ICompositeScenarioManager>("Object", null);
                compositeManager.IsChangeNotificationEnabled = false;
                compositeManager.setParent(scenarioManager);
                compositeManager.IsChangeNotificationEnabled = true;
            }

            // Per-scenario pass, in which order matters. importFDS must be found or created first,
            // because the device, surface, 3D surface, geometry and bounding-surface managers are
            // parented to it. report must exist before the chart, image and extern-image managers
            // placed under it.
            for (int i = 0; i < scenarios.Count; i++)
            {
                var scenario = scenarios[i];

                // importManager serves only as the parent of a newly created FDS import manager.
                var importManager = scenario.getChildCast<IImportObjectsManager>();
                var importFDS = scenario.getChildCast<IImportFDSObjectManager>();
                if (importFDS == null)
                {
                    CQuery importQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskImportFDSObjectManager");
                    MessageBus.sendQuery(importQuery);

                    importFDS = importQuery.getParameter<IImportFDSObjectManager>("Object", null);
                    importFDS.IsChangeNotificationEnabled = false;
                    importFDS.setParent(importManager);
                    importFDS.IsChangeNotificationEnabled = true;
                }

                // An existing device manager is always moved under importFDS, whether or not
                // importFDS was just created.
                var deviceManager = scenario.getChildCast<IFDSDeviceManager>();
                if (deviceManager != null)
                {
                    deviceManager.IsChangeNotificationEnabled = false;
                    deviceManager.setParent(importFDS);
                    // The name is compared with the localized "FDSObjects" text ignoring case and,
                    // when equal, replaced with the localized "FDSDevices" text.
                    if (deviceManager.getName().Equals(LocalizerBus.getL("FDSObjects"),
                        System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        deviceManager.setName(LocalizerBus.getL("FDSDevices"));
                    }
                    deviceManager.IsChangeNotificationEnabled = true;
                }

                // The surface, 3D surface, geometry and bounding-surface managers are each created
                // only when the scenario yields none, and they go under importFDS rather than
                // under the scenario.
                if (scenario.getChildCast<IFDSSurfaceManager>() == null)
                {
                    CQuery surfaceQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskFDSSurfaceManager");
                    MessageBus.sendQuery(surfaceQuery);
                    var surfaceManager = surfaceQuery.getParameter<IFDSSurfaceManager>("Object", null);
                    surfaceManager.IsChangeNotificationEnabled = false;
                    surfaceManager.setParent(importFDS);
                    surfaceManager.IsChangeNotificationEnabled = true;
                }

                if (scenario.getChildCast<IFDS3DSurfaceManager>() == null)
                {
                    CQuery surface3DQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskFDS3DSurfaceManager");
                    MessageBus.sendQuery(surface3DQuery);
                    var surface3DManager = surface3DQuery.getParameter<IFDS3DSurfaceManager>("Object", null);
                    surface3DManager.IsChangeNotificationEnabled = false;
                    surface3DManager.setParent(importFDS);
                    surface3DManager.IsChangeNotificationEnabled = true;
                }

                if (scenario.getChildCast<IFDSGeometryManager>() == null)
                {
                    CQuery geometryQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskFDSGeometryManager");
                    MessageBus.sendQuery(geometryQuery);

                    var geometryManager = geometryQuery.getParameter<IFDSGeometryManager>("Object", null);
                    geometryManager.IsChangeNotificationEnabled = false;
                    geometryManager.setParent(importFDS);
                    geometryManager.IsChangeNotificationEnabled = true;
                }

                if (scenario.getChildCast<IFDSBoundingSurfacesManager>() == null)
                {
                    CQuery boundingSurfacesManagerQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskFDSBoundingSurfacesManager");
                    MessageBus.sendQuery(boundingSurfacesManagerQuery);
                    var boundingSurfacesManager = boundingSurfacesManagerQuery.getParameter<IFDSBoundingSurfacesManager>("Object", null);
                    boundingSurfacesManager.IsChangeNotificationEnabled = false;
                    boundingSurfacesManager.setParent(importFDS);
                    boundingSurfacesManager.IsChangeNotificationEnabled = true;
                }

                // The possibility and risk fields are parented directly to the scenario.
                if (scenario.getChildCast<IPossibilityField>() == null)
                {
                    CQuery queryPossibilityField = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPossibilityField");
                    MessageBus.sendQuery(queryPossibilityField);
                    var possibilityField = queryPossibilityField.getParameter<IPossibilityField>("Object", null);
                    possibilityField.IsChangeNotificationEnabled = false;
                    possibilityField.setParent(scenario);
                    possibilityField.IsChangeNotificationEnabled = true;
                }

                if (scenario.getChildCast<IRiskField>() == null)
                {
                    CQuery queryRiskField = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskRiskField");
                    MessageBus.sendQuery(queryRiskField);
                    var riskField = queryRiskField.getParameter<IRiskField>("Object", null);
                    riskField.IsChangeNotificationEnabled = false;
                    riskField.setParent(scenario);
                    riskField.IsChangeNotificationEnabled = true;
                }

                // report is kept because the later image and extern-image managers are parented to
                // it.
                var report = scenario.getChildCast<IScenarioReport>();
                if (report == null)
                {
                    CQuery reportQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskScenarioReport");
                    MessageBus.sendQuery(reportQuery);
                    report = reportQuery.getParameter<IScenarioReport>("Object", null);
                    report.IsChangeNotificationEnabled = false;
                    report.setParent(scenario);
                    report.IsChangeNotificationEnabled = true;
                }

                var reportChartManager = scenario.getChildCast<IReportChartManager>();
                // An existing chart manager is moved under the report only when it sits elsewhere;
                // no chart manager is created here.
                if (reportChartManager != null && reportChartManager.getParent() != report)
                {
                    reportChartManager.IsChangeNotificationEnabled = false;
                    reportChartManager.setParent(report);
                    reportChartManager.IsChangeNotificationEnabled = true;
                }

                if (scenario.getChildCast<IReportImageManager>() == null)
                {
                    CQuery reportImagesQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskReportImageManager");
                    MessageBus.sendQuery(reportImagesQuery);
                    var imageReporManager = reportImagesQuery.getParameter<IReportImageManager>("Object", null);
                    imageReporManager.IsChangeNotificationEnabled = false;
                    imageReporManager.setParent(report);
                    imageReporManager.IsChangeNotificationEnabled = true;
                }

                // reportExternImages is kept because the Evac and VELBELIA image managers below
                // are parented to it.
                var reportExternImages = scenario.getChildCast<IReportExternImageManager>();
                if (reportExternImages == null)
                {
                    CQuery reportExternImagesQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskReportExternImageManager");
                    MessageBus.sendQuery(reportExternImagesQuery);
                    reportExternImages = reportExternImagesQuery.getParameter<IReportExternImageManager>("Object", null);
                    reportExternImages.IsChangeNotificationEnabled = false;
                    reportExternImages.setParent(report);
                    reportExternImages.IsChangeNotificationEnabled = true;
                }

                if (scenario.getChildCast<IReportExternImagesEvac>() == null)
                {
                    CQuery reportExternImagesEvac = new CQuery((int)QueryCode.CREATE_OBJECT,
                        "ClassName", "rskReportExternImagesEvac");
                    MessageBus.sendQuery(reportExternImagesEvac);
                    var reportEvac = reportExternImagesEvac.getParameter<IReportExternImagesEvac> ("Object", null);
                    reportEvac.IsChangeNotificationEnabled = false;
                    reportEvac.setParent(reportExternImages);
                    reportEvac.IsChangeNotificationEnabled = true;
                }

                if (scenario.getChildCast<IReportExternImagesVELBELIA>() == null)
                {
                    CQuery reportExternImagesVELBELIA = new CQuery((int)QueryCode.CREATE_OBJECT,
                        "ClassName", "rskReportExternImagesVELBELIA");
                    MessageBus.sendQuery(reportExternImagesVELBELIA);
                    var reportVELBELIA = reportExternImagesVELBELIA.getParameter<IReportExternImagesVELBELIA>("Object", null);
                    reportVELBELIA.IsChangeNotificationEnabled = false;
                    reportVELBELIA.setParent(reportExternImages);
                    reportVELBELIA.IsChangeNotificationEnabled = true;
                }

                // Renumbers the scenario's meshes at any depth so that each ends with MeshIndex of
                // at least 1 and only the first mesh holding 1 keeps it. A mesh below 1, or
                // holding 1 after a 1 was seen, gets its position k + 1. Example: indices 1, 1, 0
                // become 1, 2, 3. The first 1 sets foundIndex, the second is a repeat set to 2,
                // and the 0 is set to 3.
                var meshes = new List<IFDSMesh>();
                scenario.getAllChildsCast(meshes);
                bool foundIndex = false;
                for (int k = 0; k < meshes.Count; k++)
                {
                    var mesh = meshes[k];
                    if (mesh.MeshIndex < 1 || (foundIndex && mesh.MeshIndex == 1))
                    {
                        mesh.IsChangeNotificationEnabled = false;
                        mesh.MeshIndex = k + 1;
                        // A reassigned index equals 1 only at k = 0. After that, later meshes
                        // holding 1 count as repeats.
                        foundIndex |= mesh.MeshIndex == 1;
                        mesh.IsChangeNotificationEnabled = true;
                    }
                    else if (!foundIndex)
                    {
                        if (mesh.MeshIndex == 1)
                        {
                            foundIndex = true;
                        }
                    }
                }
            }

            // Project settings are created last and only if none exist; no parent is set on them
            // here.
            var projectSettings = _model.getFirstObject<IProjectSettings>() as IProjectSettings;
            if (projectSettings == null)
            {
                MessageBus.sendQuery(new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName",
                    "rskProjectSettings"));
            }
        }
    }
}
