using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Collections.Generic;

using telrara.Executors;
using telrara.Objects;
using telrara.Info;
using telrara.Buses;
using telrara.Data;
using telrara.Helpers;
using telrara.Utils;

using rsk.Objects;
using rsk.Helpers;

using PF = Parser.PF;
using PFO = Parser.PF.Objects;
using ControlsHelper = telrara.Controls;
using PathFinderToDXF;
using rsk.Data;

namespace rsk.Executors
{
    /// <summary>
    /// Executor for seven operation codes. Its fields outlive a single query, so what one query
    /// loads (floor names, parsed doors, the current query) changes how later queries on the same
    /// instance behave.
    /// </summary>
    public class rskImportPathFinderFileExecutor : CExecutor
    {
        /// <summary>
        /// The query most recently passed to execute. ParsePositionAndTime hands it to
        /// CPeopleDataCalculation, and addPFObjectsFast reads its UnknownNearestDoorPositions list.
        /// Both therefore expect it to be the query that is running now.
        /// </summary>
        private IQuery _CurrentQuery = null;
        /// <summary>
        /// Doors parsed from a "_doors" file. They are not put into the model at once; a later
        /// geometry .txt import adds them after stairs and ramps. The field stays null until a
        /// doors file is imported, and the door overload of addPFObjects returns at once on null.
        /// </summary>
        List<PFO.CPFDoor> _pfObjectsDoors = null;
        /// <summary>
        /// Name mapper shared by all imports. updatePathFinderFloors stores the file version and
        /// floor names on it. Room, door, summary, node and position imports then pass their names
        /// through GetName, so floor data loaded by code 4100 affects the names those imports
        /// produce.
        /// </summary>
        private PFNameHelper _pFNameHelper = new PFNameHelper();

        /// <summary>
        /// Each code registered here needs a case in execute. A registered code without a case
        /// reaches execute and falls through the switch, doing nothing.
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            this.addOperationCode(4097);
            this.addOperationCode(4098);
            this.addOperationCode(4099);
            this.addOperationCode(4100);
            this.addOperationCode(4101);
            this.addOperationCode(4148);
            this.addOperationCode(4150);
        }

        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// Ignores a null query and otherwise runs one handler chosen by operation code. Handlers
        /// give their results back as parameters set on the same query, not as return values.
        /// </summary>
        public override void execute(IQuery query)
        {
            if (query == null)
                return;

            // Stored before dispatch so that helpers deep in the occupant-position path can read
            // this query's parameters without it being passed down to them.
            _CurrentQuery = query;

            switch (query.OperationCode)
            {
                case 4097:
                    this.importFile(query);
                    break;
                case 4098:
                    // With null behaviours and null curves, UpdateBehaviorStartEvacuationTime
                    // takes its second branch. Each behaviour's start time is raised to the latest
                    // start time among the people linked to it; it is never lowered.
                    this.UpdateBehaviorStartEvacuationTime(query.getParameter<IScenario>("Scenario"), null, null);
                    break;
                case 4099:
                    getPathFinderFileVersion(query);
                    break;
                case 4100:
                    updatePathFinderFloors(query);
                    break;
                case 4101:
                    getPathFinderProgramVersion(query);
                    break;
                case 4148:
                    updateOccupantsResourcesList(query);
                    break;
                case 4150:
                    getOccupantsPositions(query);
                    break;
            }
        }

        /// <summary>
        /// "Positions": the tracks of the scenario's occupants, one list per occupant in file
        /// order, read from the occupant files of its Pathfinder objects (listed by 4148).
        /// </summary>
        private void getOccupantsPositions(IQuery query)
        {
            // A missing scenario, objects manager or resource property ends the method before
            // "Positions" is set. The caller then reads whatever default it asks for.
            IScenario currentScenario = query.getParameter<IScenario>("Scenario", null);
            IObject PFObjectsManager = currentScenario == null ? null : currentScenario.getChildCast<IPFObjectsManager>() as IObject;
            CResourceListProperty resourceProp = PFObjectsManager == null ? null : PFObjectsManager.getProperty<CResourceListProperty>();
            if (resourceProp == null)
                return;
            var positions = new Dictionary<int, List<PF.Objects.CPFOccupantPosition>>();
            // The paths are those listed by updateOccupantsResourcesList. A path whose file no
            // longer exists is skipped without any message. All files are parsed into one shared
            // dictionary, so several files add to the same set of tracks.
            foreach (string occupantFile in resourceProp.getResourcePaths())
            {
                if (File.Exists(occupantFile))
                    new PF.CParserPF().parse_alloccupants_positions(occupantFile, positions);
            }
            // Only the lists are handed back; the integer keys of the dictionary are dropped.
            query.setParameter("Positions", positions.Values.ToList());
        }

        private void getPathFinderFileVersion(IQuery query)
        {
            // Blank or missing file names return without setting "Version". This parser keeps its
            // default encoding, unlike the floor and program-version handlers, which take an
            // "Encoding" parameter.
            var fileName = query.getParameter<string>("FileName");
            if (String.IsNullOrWhiteSpace(fileName))
                return;
            if (!File.Exists(fileName))
                return;

            var parser = new PF.CParserPF();
            var res = parser.getVersion(fileName);
            query.setParameter("Version", res);
        }

        /// <summary>
        /// Loads the floor list of a Pathfinder file into the shared name helper and sets nothing
        /// on the query. This is why it should run before imports whose names are mapped through
        /// the helper.
        /// </summary>
        private void updatePathFinderFloors(IQuery query)
        {
            var fileName = query.getParameter<string>("FileName");
            if (String.IsNullOrWhiteSpace(fileName))
                return;
            if (!File.Exists(fileName))
                return;

            // When the query has no "Encoding" parameter, Encoding.Default is used.
            var encoding = query.getParameter<Encoding>("Encoding", Encoding.Default);
            var parser = new PF.CParserPF() { Encoding = encoding };

            // The file version is stored on the shared helper next to the floor names, so the
            // helper keeps both for the imports that follow.
            var version = parser.getVersion(fileName);
            _pFNameHelper.Version = version;

            List<PFO.CPFFloor> res = parser.parse_common_floors(fileName);
            // Only the floor names are kept. Index and Z of the parsed floors are not used here.
            _pFNameHelper.SetFloors(res.ConvertAll(x => x.Name));
        }

        private void getPathFinderProgramVersion(IQuery query)
        {
            var fileName = query.getParameter<string>("FileName");
            if (String.IsNullOrWhiteSpace(fileName))
                return;
            if (!File.Exists(fileName))
                return;

            // Same guards and encoding rule as the floor handler. The result goes back as
            // "PFProgramVersion".
            var encoding = query.getParameter<Encoding>("Encoding", Encoding.Default);
            var parser = new PF.CParserPF() { Encoding = encoding };
            var res = parser.getPFProgramVersion(fileName);
            query.setParameter("PFProgramVersion", res);
        }

        /// <summary>
        /// Checks the query parameters, picks a scenario, and passes the work to the overload that
        /// parses the file. Each failure here goes to ErrorBus with high priority and ends the
        /// import.
        /// </summary>
        private void importFile(IQuery query)
        {
            var fileName = query.getParameter<string>("FileName");

            // Precondition: the query must carry a "ProgressBarHelper". CreateSubProgressBarHelper
            // is called at once on the value read with a null default, and this method does not
            // catch the exception that a missing helper raises.
            using (var progressBarHelper =
                query.getParameter<ControlsHelper.ProgressBarHelper>("ProgressBarHelper", null).
                    CreateSubProgressBarHelper(1))
            {
                if (string.IsNullOrWhiteSpace(fileName))
                {
                    ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. FileName is Empty.");
                    // DoEvents lets pending UI work run after the error is reported and before the
                    // method returns.
                    ThreadHelper.DoEvents();
                    return;
                }
                if (!File.Exists(fileName))
                {
                    ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. File " + fileName + " not found.");
                    ThreadHelper.DoEvents();
                    return;
                }

                // When the query names no scenario, the first scenario found in the model is used.
                IScenario currentScenario = query.getParameter<IScenario>("Scenario", null);
                if (currentScenario == null)
                    currentScenario = _model.getFirstObject<IScenario>() as IScenario;
                if (currentScenario == null)
                {
                    ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. Scenario not found in project.");
                    ThreadHelper.DoEvents();
                    return;
                }

                // The geometry resource path comes from the scenario's PfFileName, not from the
                // imported file. For example, "C:\m\b.pth" gives "C:\m\b.txt". It is set on every
                // import, whatever kind of file is being read.
                currentScenario.PFGeometryFileResourcePath = Path.ChangeExtension(currentScenario.PfFileName, "txt");

                // Encoding.Default is used when the query gives no "Encoding"; the parser overload
                // uses it for every branch.
                Encoding encoding = query.getParameter<Encoding>("Encoding", Encoding.Default);
                importFile(currentScenario, fileName, encoding, progressBarHelper);
            }
        }

        /// <summary>
        /// Parses one Pathfinder output file and applies it to the scenario, choosing the branch by
        /// the file's name. Any exception from parsing or from the model updates is caught at the
        /// end and reported once with the file name, so a failure part way through leaves the
        /// updates already made in place.
        /// </summary>
        private void importFile(IScenario currentScenario, string fileName, Encoding encoding, ControlsHelper.ProgressBarHelper progressBarHelper)
        {
            try
            {
                // One parser instance serves every branch, and the query's encoding is set on it
                // before any parse call.
                PF.CParserPF parser = new PF.CParserPF();
                parser.Encoding = encoding;

                using (var subProgresBar = progressBarHelper.CreateSubProgressBarHelper(3))
                {
                    // Pathfinder images are cleared before any branch runs, including for a .json
                    // file, which then returns without importing anything.
                    currentScenario.ClearPathFinderImages(subProgresBar);

                    if (Path.GetExtension(fileName).ToLower() == ".json")
                        // Выгрузка json-файла геометрии промашины (terrain-box).
                        return;

                    // The name tests are case-insensitive substring checks, so their order decides
                    // the branch. "b_occupants_detailed.csv" also contains "_occupants", and
                    // "b_occupant_params.csv" also contains "_occupant_", so the more specific
                    // tests come first. A name containing both "_rooms" and "_doors" takes the
                    // rooms branch. The final test catches any other .txt file, so "_summary.txt"
                    // must be tested before it.
                    string justFileName = Path.GetFileName(fileName);
                    if (justFileName.ToLower().Contains("_rooms"))
                    {
                        // Replace removes the long-path prefix "\\?\" from the shown file name.
                        // The start message is sent as LOG_VIEW_MESSAGE. The end message uses
                        // LOG_LAST_STRING_MESSAGE, the same code onImportCallback uses for
                        // progress.
                        string msg = string.Format(LocalizerBus.getL("ImportFileProcessStart"), fileName.Replace(@"\\?\", ""));
                        MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, msg);

                        List<PFO.CPFRoom> pFObjects = parser.parse_rooms(fileName, onImportCallback);
                        // Names are mapped before the rooms are added, because the room overload
                        // finds model rooms by PFName and so must compare mapped names with mapped
                        // names.
                        pFObjects.ForEach(x => x.Name = _pFNameHelper.GetName(x.Name));
                        // Besides creating and updating rooms, this overload deletes model rooms
                        // that the file does not list and sets room areas from the Pathfinder
                        // images.
                        addPFObjects(currentScenario, pFObjects, subProgresBar);

                        msg = string.Format(LocalizerBus.getL("ImportFileProcessEnd"), fileName.Replace(@"\\?\", ""));
                        MessageBus.sendMessage((int)MessageCode.LOG_LAST_STRING_MESSAGE, msg);
                        // A null room adds an empty string, which CheckDublicatesAndLogging skips.
                        // The duplicate check runs after the rooms have been added, so it only
                        // reports and does not stop the import.
                        if (pFObjects != null && pFObjects.Count > 0)
                            // с начала идёт проверка на строки с одинаковыми комнатами, ID которых отличается,
                            // чтобы на них обратить внимание пользователя
                            CheckDublicatesAndLogging(pFObjects.ConvertAll(x => x == null ? string.Empty : x.Name), "DublicateRoomsExists");
                    }
                    else if (justFileName.ToLower().Contains("_doors"))
                    {
                        string msg = string.Format(LocalizerBus.getL("ImportFileProcessStart"), fileName.Replace(@"\\?\", ""));
                        MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, msg);

                        // The parsed doors are kept in the field and are not added here; the
                        // geometry .txt branch adds them. Importing only a doors file therefore
                        // creates no door objects and leaves the earlier list in place until it is
                        // replaced.
                        _pfObjectsDoors = parser.parse_doors(fileName, onImportCallback);
                        _pfObjectsDoors.ForEach(x =>
                        {
                            x.Name = _pFNameHelper.GetName(x.Name);
                            // Floor names are mapped as well as door names, because door lookups
                            // compare PFName and FloorName together.
                            x.Floor = _pFNameHelper.GetName(x.Floor);
                        });

                        msg = string.Format(LocalizerBus.getL("ImportFileProcessEnd"), fileName.Replace(@"\\?\", ""));
                        MessageBus.sendMessage((int)MessageCode.LOG_LAST_STRING_MESSAGE, msg);
                        // Doors with no floor add an empty string, which the duplicate check
                        // skips, so only doors that have a floor are compared by name.
                        if (_pfObjectsDoors != null && _pfObjectsDoors.Count > 0)
                            // с начала идёт проверка на строки с одинаковыми дверями, ID которых отличается,
                            // чтобы на них обратить внимание пользователя
                            CheckDublicatesAndLogging(_pfObjectsDoors.ConvertAll(x => x == null || string.IsNullOrEmpty(x.Floor) ? string.Empty /*только для дверей, которые связаны с комнатами*/ : x.Name/*на один этаж не может быть двух дверей одинаковых по имени*/), "DublicateDoorsExists");
                    }
                    else if (justFileName.ToLower().Contains("_measurement-regions"))
                    {
                        string msg = string.Format(LocalizerBus.getL("ImportFileProcessStart"), fileName.Replace(@"\\?\", ""));
                        MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, msg);

                        // The region overload matches regions by name only, records their Density
                        // and Velocity series, and deletes model regions the file does not list.
                        List<PFO.CPFRegion> pFObjects = parser.parse_regions(fileName, onImportCallback);
                        addPFObjects(currentScenario, pFObjects);

                        msg = string.Format(LocalizerBus.getL("ImportFileProcessEnd"), fileName.Replace(@"\\?\", ""));
                        MessageBus.sendMessage((int)MessageCode.LOG_LAST_STRING_MESSAGE, msg);
                    }
                    else if (justFileName.ToLower().Contains("_occupants_detailed"))
                    {
                        // The detailed occupant file is streamed record by record through
                        // ParsePositionAndTime. This branch sends no start or end log messages
                        // itself.
                        ParsePositionAndTime(currentScenario, parser, fileName);
                    }
                    else if (justFileName.ToLower().Contains("_occupant_params.csv"))
                    {
                        string msg = string.Format(LocalizerBus.getL("ImportFileProcessStart"), fileName.Replace(@"\\?\", ""));
                        MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, msg);

                        // Occupant parameters only update people already in the model: their
                        // radius, and an area computed from that radius.
                        List<PFO.CPFOccupantParams> pFObjects = parser.parse_occupant_params_file(fileName, onImportCallback);
                        addPFObjects(currentScenario, pFObjects);

                        msg = string.Format(LocalizerBus.getL("ImportFileProcessEnd"), fileName.Replace(@"\\?\", ""));
                        MessageBus.sendMessage((int)MessageCode.LOG_LAST_STRING_MESSAGE, msg);
                    }
                    else if (justFileName.ToLower().Contains("_occupants"))
                    {
                        string msg = string.Format(LocalizerBus.getL("ImportFileProcessStart"), fileName.Replace(@"\\?\", ""));
                        MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, msg);

                        // Unlike occupant parameters, this overload creates people that are
                        // missing and deletes model people with a missing or unknown ID or name.
                        List<PFO.CPFPeople> pFObjects = parser.parse_occupants(fileName, onImportCallback);
                        addPFObjects(currentScenario, pFObjects);

                        msg = string.Format(LocalizerBus.getL("ImportFileProcessEnd"), fileName.Replace(@"\\?\", ""));
                        MessageBus.sendMessage((int)MessageCode.LOG_LAST_STRING_MESSAGE, msg);
                    }
                    else if (justFileName.ToLower().Contains("_occupant_"))
                    {
                        // A per-occupant track file goes through the same streaming path as the
                        // detailed file.
                        ParsePositionAndTime(currentScenario, parser, fileName);
                    }
                    else if (justFileName.ToLower().Contains("_summary.txt"))
                    {
                        string msg = string.Format(LocalizerBus.getL("ImportFileProcessStart"), fileName.Replace(@"\\?\", ""));
                        MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, msg);

                        List<PFO.CSummaryResult> pFObjects = parser.parse_summary_file(fileName, onImportCallback);

                        pFObjects.ForEach(x =>
                        {
                            List<string> names = new List<string>();
                            // GetNames splits the raw summary name into parts. When it returns
                            // exactly two parts, the first is kept as the floor name, so the later
                            // summary match can tell apart objects with the same name on different
                            // floors. The name itself is then mapped like other imports.
                            PFNameHelper.GetNames(x.Name, names);
                            if (names.Count == 2)
                                x.FloorName = names[0];
                            x.Name = _pFNameHelper.GetName(x.Name);
                        });
                        addPFObjects(currentScenario, pFObjects);
                        // After the summary values are copied, the largest profile MaxTime is
                        // written to every floor screenshot in the scenario.
                        UpdateEvacuationTime(currentScenario, pFObjects);

                        msg = string.Format(LocalizerBus.getL("ImportFileProcessEnd"), fileName.Replace(@"\\?\", ""));
                        MessageBus.sendMessage((int)MessageCode.LOG_LAST_STRING_MESSAGE, msg);
                    }
                    else if (Path.GetExtension(fileName).Equals(".txt", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Выгрузка txt-файла геометрии промашины с сегментами объекта.
                        string msg = string.Format(LocalizerBus.getL("ImportFileProcessStart"), fileName.Replace(@"\\?\", ""));
                        MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, msg);

                        List<PFO.CPFNode> pFObjectsNodes = parser.parse_common_nodes(fileName);
                        pFObjectsNodes.ForEach(x => x.Name = _pFNameHelper.GetName(x.Name));
                        // Fixed progress steps are reported between parse calls. With 20 of 100,
                        // onImportCallback shows (int)((20 + 1) / 100f * 100) = 21 percent.
                        onImportCallback(fileName, 20, 100);
                        List<PFO.CPFFloor> pFObjectsFloors = parser.parse_common_floors(fileName);
                        // Sorted in place, so the same ascending-by-Z list reaches
                        // addGeometryPFObjects, addPFObjects and addPFFloorScreeshot.
                        pFObjectsFloors.Sort((PFO.CPFFloor x, PFO.CPFFloor y) => { return x.Z.CompareTo(y.Z); });
                        List<IPFDoor> pFObjectsDoors = new List<IPFDoor>();
                        List<PFO.CPFStair> pFObjectsStairs = parser.parse_common_stairs(fileName);
                        // Each calculation point's linked door is recorded now, before stair, ramp
                        // and door objects are deleted and recreated. A point whose LinkedDoor is
                        // null later on can then be relinked to the nearest door with the old
                        // door's name and floor.
                        Dictionary<ICalculationPoint, IObject> calcPointDoors = new Dictionary<ICalculationPoint, IObject>();
                        List<ICalculationPoint> calcPoints = new List<ICalculationPoint>();
                        currentScenario.getAllChildsCast<ICalculationPoint>(calcPoints);
                        foreach (var item in calcPoints)
                        {
                            if (item.LinkedDoor != null)
                                calcPointDoors.Add(item, item.LinkedDoor);
                        }

                        // removeStairsAndStairDoors does more than delete: it fills in each parsed
                        // stair's Name, Floor, Door1 and Door2 from the nodes. The stair overload
                        // of addPFObjects needs those values, so the remove call must come first.
                        removeStairsAndStairDoors(currentScenario,pFObjectsStairs, pFObjectsNodes, pFObjectsFloors);
                        addPFObjects(currentScenario, pFObjectsStairs, pFObjectsNodes, pFObjectsFloors);
                        List<CPFNavMesh> pFObjectsRamps = null;
                        // Ramps are found in the Pathfinder images, built here with their own
                        // progress helper. When no images are available, pFObjectsRamps stays null
                        // and both ramp calls below return at once.
                        using (ControlsHelper.ProgressBarHelper progressBarHelperRamps = new ControlsHelper.ProgressBarHelper(1, 0, 100))
                        {
                            PathFinderToDXF.PathFinderImages pathFinderImages = currentScenario.GetPathFinderImages(progressBarHelperRamps);
                            if (pathFinderImages != null)
                                pFObjectsRamps = pathFinderImages.FindRamps();
                        }
                        // Old ramps and their doors are deleted before the new ones are created.
                        // In the other order, the delete would match the new objects by name and
                        // floor.
                        removeRampsAndRampsDoors(currentScenario, pFObjectsRamps, pFObjectsNodes, pFObjectsFloors);
                        addPFObjects(currentScenario, pFObjectsRamps, pFObjectsNodes, pFObjectsFloors);
                        
                        // Adds the doors kept from an earlier "_doors" import. When none was
                        // imported the field is null and the call returns at once.
                        addPFObjects(currentScenario, _pfObjectsDoors);

                        List<PFO.CPFVertex> pFObjectsVertex = parser.parse_common_vertexes(fileName);
                        onImportCallback(fileName, 30, 100);
                        List<PFO.CPFEdge> pFObjectsEdges = parser.parse_common_edges(fileName);
                        onImportCallback(fileName, 40, 100);
                        List<PFO.CPFDoorNode> pFObjectsDoorNodes = parser.parse_common_doornodes(fileName);
                        // Nodes are synced into the node manager first. The next call then places
                        // doors at their edge midpoints and fills the door-to-room links, using
                        // the same parsed lists.
                        addPFObjects(currentScenario, pFObjectsNodes);
                        addPFObjects(currentScenario, pFObjectsNodes, pFObjectsVertex, pFObjectsEdges, pFObjectsDoorNodes, pFObjectsFloors, pFObjectsStairs);

                        onImportCallback(fileName, 50, 100);
                        List<PFO.CPFRegion> pFObjectsRegion = parser.parse_common_regions(fileName);
                        // Only regions that already exist, for example from a measurement-regions
                        // import, get bounds and a floor. The geometry file does not create
                        // regions.
                        addGeometryPFObjects(currentScenario, pFObjectsRegion, pFObjectsFloors);
                        onImportCallback(fileName, 60, 100);

                        // Floors are synced before screenshots. The screenshot cut boxes use the
                        // sorted parsed floors, not the model floor objects.
                        addPFObjects(currentScenario, pFObjectsFloors);
                        addPFFloorScreeshot(currentScenario, pFObjectsFloors);

                        {
                            // Each door whose FloorName matches a parsed floor gets that floor's
                            // Index. Doors with no matching floor keep the FloorIndex they had.
                            List<IPFDoor> doors = new List<IPFDoor>();
                            currentScenario.getAllChildsCast<IPFDoor>(doors);
                            foreach (IPFDoor door in doors)
                            {
                                PFO.CPFFloor fl = pFObjectsFloors.Find(x => x.Name == door.FloorName);
                                if (fl != null)
                                    door.FloorIndex = fl.Index;
                            }
                            // Only points that lost their link during the rebuild are handled.
                            // Points that still have a LinkedDoor are left as they are.
                            foreach (var item in calcPointDoors)
                            {
                                if (item.Key.LinkedDoor == null)
                                {
                                    IPFDoor pFDoor = item.Value as IPFDoor;
                                    if (pFDoor != null)
                                    {
                                        IPFDoor search_pFDoor = null;
                                        double max_distantion = double.NaN;
                                        // Candidates must match both PFName and FloorName, joined
                                        // with a space, because the same PFName can appear on
                                        // several floors.
                                        string name = pFDoor.PFName + " " + pFDoor.FloorName;
                                        var mobjs = new List<IPFDoor>(); // объекты с совпадающим именем и этажом
                                        foreach (var door in doors)
                                        {
                                            string door_name = door.PFName + " " + door.FloorName; // потому что PFName не уникальный
                                            if (name == door_name)
                                                mobjs.Add(door);
                                        }
                                        foreach (var door in mobjs)
                                        {
                                            if (search_pFDoor == null)
                                            {
                                                search_pFDoor = door;
                                                max_distantion = Math.Sqrt(Math.Pow(pFDoor.X - door.X, 2) + Math.Pow(pFDoor.Y - door.Y, 2) + Math.Pow(pFDoor.Z - door.Z, 2));
                                            }
                                            else
                                            {
                                                double distantion = Math.Sqrt(Math.Pow(pFDoor.X - door.X, 2) + Math.Pow(pFDoor.Y - door.Y, 2) + Math.Pow(pFDoor.Z - door.Z, 2));
                                                if (max_distantion > distantion)
                                                {
                                                    search_pFDoor = door;
                                                    max_distantion = distantion;
                                                }
                                            }
                                        }
                                        if (search_pFDoor != null)
                                            item.Key.LinkedDoor = search_pFDoor;
                                    }
                                }
                            }
                        }
                        onImportCallback(fileName, 80, 100);

                        // Curves are keyed by their index. Behaviour scripts and occupant profiles
                        // refer to them by that number.
                        Dictionary<int, PFO.CPFCurve> curves = parser.parse_common_curves(fileName);
                        Dictionary<int, PFO.CPFBehavior> pFObjectsBehavior = parser.parse_common_behavior(fileName);
                        addPFObjects(currentScenario, pFObjectsBehavior.Values.ToList());
                        // Called with both dictionaries, so each behaviour's start time is first
                        // reset to 0 and then taken from its "wait" curve where one is found.
                        // These values become the occupant delays below.
                        UpdateBehaviorStartEvacuationTime(currentScenario, pFObjectsBehavior.Values.ToList(), curves);

                        Dictionary<int, PFO.CPFProfile> pFObjectsProfiles = null;
                        // The scenario's version check chooses the parser for profiles and, below,
                        // for occupant shapes. Both use the same test, so they stay in step.
                        if (currentScenario.PFVersion_2019_3_1210_or_Newer())
                            pFObjectsProfiles = parser.parse_common_profiles_2019_3_1210_or_Newer(fileName);
                        else
                            pFObjectsProfiles = parser.parse_common_profiles(fileName);
                        addPFObjects(currentScenario, pFObjectsProfiles.Values.ToList());
                        onImportCallback(fileName, 90, 100);
                        Dictionary<int, PFO.CPFOccShape> occ_shape_list = null;
                        if (currentScenario.PFVersion_2019_3_1210_or_Newer())
                            occ_shape_list = parser.parse_common_occshapes_2019_3_1210_or_Newer(fileName);
                        else
                            occ_shape_list = parser.parse_common_occshapes(fileName);

                        List<PFO.CPFOccupant> pFObjectsOccupants = parser.parse_common_occupants_json(fileName);

                        // Behaviour index mapped to a model behaviour. When two behaviours share
                        // an index, the first one found is kept.
                        var progile_behaviors = new Dictionary<int, IPFBehavior>();
                        List<IPFBehavior> behaviors = new List<IPFBehavior>();
                        currentScenario.getAllChildsCast<IPFBehavior>(behaviors);
                        foreach (var item in behaviors)
                        {
                            if (!progile_behaviors.ContainsKey(item.BehaviorIndex))
                                progile_behaviors.Add(item.BehaviorIndex, item);
                        }
                        foreach (PFO.CPFOccupant pFPeople in pFObjectsOccupants)
                        {
                            PFO.CPFProfile pFProfile = pFObjectsProfiles.ContainsKey(pFPeople.ProfileIndex) ? pFObjectsProfiles[pFPeople.ProfileIndex] : null;
                            if (pFProfile != null)
                            {
                                // An occupant without a profile keeps the radius, area, velocity
                                // and profile name the parser gave it. Only the behaviour delay
                                // below still applies.
                                PFO.CPFCurve diameterCurve = curves.ContainsKey(pFProfile.DiameterCurveIndex) ? curves[pFProfile.DiameterCurveIndex] : null;
                                if (diameterCurve != null)
                                {
                                    // учитываем, что может задаваться в сантиметрах
                                    pFPeople.Radius = diameterCurve.Value / 2.0;
                                    // A "cm" curve value is turned into metres after halving. A
                                    // diameter of 45 gives a radius of 22.5, then 0.225 m, and an
                                    // area of about 0.159.
                                    if (diameterCurve.MeasureUnit == "cm")
                                        pFPeople.Radius /= 100;
                                    pFPeople.Square = Math.PI * pFPeople.Radius * pFPeople.Radius;
                                }
                                else
                                {
                                    // When the profile has no diameter curve, the fixed diameter
                                    // 45.58 goes through the same divide-by-100 and halving:
                                    // radius 0.2279, area about 0.163.
                                    double d = 45.58;
                                    d /= 100;
                                    pFPeople.Radius = d / 2.0;
                                    pFPeople.Square = Math.PI * pFPeople.Radius * pFPeople.Radius;
                                }
                                PFO.CPFOccShape occ_shape = occ_shape_list.ContainsKey(pFProfile.OccShapeIndex) ? occ_shape_list[pFProfile.OccShapeIndex] : null;
                                if (occ_shape != null)
                                {
                                    // A profile shape replaces the circle area with its own area,
                                    // while the radius from the curve stays.
                                    pFPeople.Square = occ_shape.getSquare();
                                }
                                PFO.CPFCurve velocityCurve = curves.ContainsKey(pFProfile.MaxVelCurveIndex) ? curves[pFProfile.MaxVelCurveIndex] : null;
                                if (velocityCurve != null)
                                {
                                    // Velocity is only changed when the profile's max-velocity
                                    // curve is found; otherwise the parsed value stays.
                                    pFPeople.Velocity = velocityCurve.Value;
                                }
                                pFPeople.ProfileName = pFProfile.Name;
                            }
                            // The delay comes from the behaviour start time set above, so it is
                            // the wait-curve value, 0, or NaN for a wait curve of another type.
                            if (progile_behaviors.ContainsKey(pFPeople.BehaviorIndex))
                                pFPeople.Delay = progile_behaviors[pFPeople.BehaviorIndex].StartEvacuationTime;
                        }
                        // This overload only updates people that already exist, matched by PFID
                        // and then by PFName. Occupants not yet in the model are skipped.
                        addPFObjects(currentScenario, pFObjectsOccupants);

                        // 100 of 100 computes to 101 percent and is clamped to 100.
                        onImportCallback(fileName, 100, 100);
                        msg = string.Format(LocalizerBus.getL("ImportFileProcessEnd"), fileName.Replace(@"\\?\", ""));
                        MessageBus.sendMessage((int)MessageCode.LOG_LAST_STRING_MESSAGE, msg);

                        StringBuilder sb = new StringBuilder();
                        foreach (IPFDoor d in pFObjectsDoors)
                        {
                            if (!string.IsNullOrEmpty(d.LinkedRoomName1) && !string.IsNullOrEmpty(d.LinkedRoomName2) && d.LinkedRoomName1.Equals(d.LinkedRoomName2))
                                if (string.IsNullOrWhiteSpace(sb.ToString()))
                                    sb.Append(d.getName());
                                else
                                    sb.Append(", " + d.getName());
                        }
                        if (sb.Length > 0)
                        {
                            msg = string.Format(LocalizerBus.getL("DoorsWithEqualRoomNames"), sb.ToString());
                            MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, msg);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. File " + fileName + " parsing error. Message: " + ex.Message);
            }
        }

        /// <summary>
        /// Counts each non-blank name. If any name occurs twice or more, one message built from the
        /// localized format msg_key lists those names joined by ", ". For example,
        /// ["A","B","A",""," "] counts A twice and B once, so only "A" is listed, and the blank
        /// entries are ignored.
        /// </summary>
        private void CheckDublicatesAndLogging(List<string> names, string msg_key)
        {
            var dict_names_count = new Dictionary<string, int>(); // в этом словаре хранится количество встречаемоссти каждой строки
            bool dublicates = false;
            for (int i = 0; i < names.Count; i++)
            {
                if (names.Count != 0)
                {
                    string key = names[i];
                    if (!string.IsNullOrWhiteSpace(key))
                        if (dict_names_count.ContainsKey(key))
                        {
                            dict_names_count[key]++;
                            dublicates = true;
                        }
                        else
                            dict_names_count.Add(key, 1);
                }
            }
            if (dublicates)
            {
                StringBuilder dubstr = new StringBuilder();
                foreach (var item in dict_names_count)
                {
                    if (item.Value > 1)
                    {
                        // Keys are never blank, so an empty builder means this is the first name
                        // and no separator is needed.
                        if (string.IsNullOrWhiteSpace(dubstr.ToString()))
                            dubstr.Append(item.Key);
                        else
                            dubstr.Append(", " + item.Key);
                    }
                }
                string msg = string.Format(LocalizerBus.getL(msg_key), dubstr.ToString());
                MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, msg);
            }
        }

        /// <summary>
        /// Streams one position file. A model person gets a CPeopleDataCalculation on the first
        /// record that matches it, start coordinates from a record at time 0, and a start time from
        /// the first record with positive V. The behaviour start times are raised along the way.
        /// Records are sent to the data collector in batches, and every calculation is finished
        /// once the stream ends.
        /// </summary>
        private void ParsePositionAndTime(IScenario currentScenario, PF.CParserPF pfParser, string fileName)
        {
            List<IPFPeople> peoples = new List<IPFPeople>();
            // Precondition: the scenario has a people manager. getChild is used here without a
            // null check.
            currentScenario.getChild<IPFPeopleManager>().getAllChildsCast<IPFPeople>(peoples);

            Dictionary<int, IPFPeople> dictPeoples = new Dictionary<int, IPFPeople>();
            // Two model people with the same PFID make Add throw, and importFile's catch then ends
            // this import.
            foreach (IPFPeople pfPeopleFromModel in peoples)
                dictPeoples.Add(pfPeopleFromModel.PFID, pfPeopleFromModel);

            Dictionary<int, IPFBehavior> progile_behaviors = new Dictionary<int, IPFBehavior>();
            List<IPFBehavior> behaviors = new List<IPFBehavior>();
            currentScenario.getAllChildsCast<IPFBehavior>(behaviors);
            foreach (var item in behaviors)
            {
                if (!progile_behaviors.ContainsKey(item.BehaviorIndex))
                    progile_behaviors.Add(item.BehaviorIndex, item);
            }

            // Holds the occupant ids whose first moving record has been seen, so the start time is
            // taken once per occupant.
            Dictionary<int, float> ids = new Dictionary<int, float>();
            Dictionary<int, CPeopleDataCalculation> PeopleCalculations = new Dictionary<int, CPeopleDataCalculation>();
            // CPeopleDataCalculation keeps its context in static members: the query, the CSV
            // frequency of the file, the group records returned in the "GroupRecords" parameter of
            // query 4152, and the floor, room, door and region lists. All of it must be set before
            // the first instance is created.
            CPeopleDataCalculation.CurrentQuery = _CurrentQuery;
            CPeopleDataCalculation.CSVfrequency = pfParser.parse_CSVfrequency(fileName);
            CQuery q = new CQuery(4152);
            MessageBus.sendQuery(q);
            CPeopleDataCalculation.GroupRecords = q.getParameter<List<MobilityGroupRecord>>("GroupRecords", new List<MobilityGroupRecord>());
            // The static lists are cleared before they are refilled, so objects from an earlier
            // import or scenario do not stay in them.
            CPeopleDataCalculation.Floors.Clear();
            CPeopleDataCalculation.Rooms.Clear();
            CPeopleDataCalculation.Doors.Clear();
            CPeopleDataCalculation.Regions.Clear();
            currentScenario.getChild<IPFFloorManager>().getAllChildsCast<IPFFloor>(CPeopleDataCalculation.Floors);
            currentScenario.getAllChildsCast<IPFRoom>(CPeopleDataCalculation.Rooms);
            currentScenario.getAllChildsCast<IPFDoor>(CPeopleDataCalculation.Doors);
            currentScenario.getAllChildsCast<IPFRegion>(CPeopleDataCalculation.Regions);
            // Floors are ordered by ascending Z for the calculations that use this shared list.
            CPeopleDataCalculation.Floors.Sort((IPFFloor a, IPFFloor b) => { return a.Z > b.Z ? 1 : -1; });

            // Records are batched in groups of 1000 before being sent to the data collector.
            int toAddCursor = 1000;
            List<PF.Objects.CPFOccupantPosition> atracker = null;
            atracker = new List<PF.Objects.CPFOccupantPosition>(toAddCursor);

            foreach (PF.Objects.CPFOccupantPosition pFObject in pfParser.parse_alloccupants_positions_Coroutine(fileName))
            {
                CPeopleDataCalculation pc = null;
                IPFPeople people = null;
                // Locations are mapped like room names, so comparing them with model room PFNames
                // compares mapped values on both sides.
                pFObject.Location = _pFNameHelper.GetName(pFObject.Location);

                if (PeopleCalculations.ContainsKey(pFObject.Id))
                {
                    pc = PeopleCalculations[pFObject.Id];
                    people = pc.People;
                }
                else if (dictPeoples.ContainsKey(pFObject.Id) && dictPeoples[pFObject.Id].PFName == pFObject.Name)
                {
                    people = dictPeoples[pFObject.Id];
                    pc=new CPeopleDataCalculation() { People = people };
                    pc.Init(pFObject);
                    PeopleCalculations.Add(people.PFID, pc);

                    // Start coordinates are set only when that first matching record is at time 0.
                    if (pFObject.Time == 0)
                    {
                        people.START_X = (double)pFObject.X;
                        people.START_Y = (double)pFObject.Y;
                        people.START_Z = (double)pFObject.Z;
                    }
                }

                // The start time is the first record with V above 0. For records at t=0 with V=0,
                // t=1.5 with V=0, and t=2 with V=1.2, the start is 2. It is set only when the
                // person's value is still NaN. The id is recorded even when no person matched, so
                // later records with that id are not checked again.
                if (!ids.ContainsKey(pFObject.Id))
                {
                    if (pFObject.V > 0)
                    {
                        ids.Add(pFObject.Id, pFObject.Time);
                        if (people != null)
                        {
                            if (double.IsNaN(people.StartEvacuationTime))
                                people.StartEvacuationTime = (double)pFObject.Time;
                            // задание минимального значения StartEvacuationTime поведению для которого имеет смысл (NaN не учитывается)
                            if (!double.IsNaN(people.StartEvacuationTime) && progile_behaviors.ContainsKey(people.BehaviorIndex))
                            {
                                double start = progile_behaviors[people.BehaviorIndex].StartEvacuationTime;
                                // The behaviour keeps the largest start time seen so far: it is
                                // replaced when NaN or when smaller than this person's value.
                                if (double.IsNaN(start) || start < people.StartEvacuationTime)
                                    progile_behaviors[people.BehaviorIndex].StartEvacuationTime = people.StartEvacuationTime;
                            }
                        }
                    }
                }
                if (pc != null)
                    pc.Tick(currentScenario, pFObject);

                atracker.Add(pFObject);
                // AddPositionToDataCollector clears the list after sending it, so the same list
                // fills up again for the next batch.
                if (atracker.Count >= toAddCursor)
                    AddPositionToDataCollector(currentScenario, atracker);
            }
            // Sends the last partial batch. An empty list sends nothing.
            AddPositionToDataCollector(currentScenario, atracker);
            // OnEnd runs only after every record has been ticked.
            foreach (var item in PeopleCalculations)
                item.Value.OnEnd();
        }
        /// <summary>
        /// Turns each position into one data record and sends them all in a single ADD_DATA_RECORDS
        /// query for the scenario. The SourceID comes from CStringGlobalStorage.GetString of the
        /// occupant name, and V is the value. The list is cleared even when it was empty, so the
        /// caller can keep using it.
        /// </summary>
        private void AddPositionToDataCollector(IScenario currentScenario, List<PF.Objects.CPFOccupantPosition> positions)
        {
            if (positions.Count > 0)
            {
                List<IDataRecord> data = new List<IDataRecord>();
                foreach (PF.Objects.CPFOccupantPosition pos in positions)
                {
                    IDataRecord dataRecord = new CDataRecord();
                    data.Add(dataRecord);
                    dataRecord.SourceID = telrara.CStringGlobalStorage.GetString(pos.Name);
                    dataRecord.SourceFilePrefix = _pFNameHelper.GetName(@"position");
                    dataRecord.ParameterName = _pFNameHelper.GetName(@"MST");
                    dataRecord.RelativeTime = pos.Time;
                    dataRecord.Value = pos.V;
                    dataRecord.Tag = _pFNameHelper.GetName("PF");
                }
                string id = currentScenario.getId();
                CQuery q = new CQuery((int)QueryCode.ADD_DATA_RECORDS, "DataRecords", data);
                q.setParameter("SectionId", id);
                MessageBus.sendQuery(q);
            }
            positions.Clear();
        }

        /// <summary>
        /// Sets behaviour start times in one of two ways. With both the parsed behaviours and the
        /// curves, each behaviour is reset to 0 and then read from the first statement of its
        /// script. Otherwise each behaviour is raised to the latest start time of its people. Both
        /// ways need the scenario's people manager, or the method reports an error and returns.
        /// </summary>
        public void UpdateBehaviorStartEvacuationTime(IScenario currentScenario, List<PFO.CPFBehavior> pfObjects, Dictionary<int, PFO.CPFCurve> curves)
        {
            if (currentScenario == null)
                return;

            // Behaviour index mapped to a model behaviour. When two behaviours share an index, the
            // first one found is kept.
            Dictionary<int, IPFBehavior> behaviors = new Dictionary<int, IPFBehavior>();
            List<IPFBehavior> allbehav = new List<IPFBehavior>();
            currentScenario.getAllChildsCast<IPFBehavior>(allbehav);
            foreach (var item in allbehav)
            {
                if (!behaviors.ContainsKey(item.BehaviorIndex))
                    behaviors.Add(item.BehaviorIndex, item);
            }

            IObject objectManager = currentScenario.getChild<IPFPeopleManager>();
            if (objectManager == null)
            {
                ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. ObjectManager not found in scenario " + currentScenario.getName());
                return;
            }

            if (pfObjects != null && curves != null)
            {
                foreach (var behavior in allbehav)
                {
                    // Stays 0 when the behaviour is missing from the file, has no script, or has
                    // no "wait" in the first statement.
                    behavior.StartEvacuationTime = 0; // значения не установлены или значение в graph_behavior неправильный, на всякий случай StartEvacuationTime=0
                    PFO.CPFBehavior cPFBehavior = pfObjects.Find(x => x.Index == behavior.BehaviorIndex);
                    // The curve is looked up by the number named in the script.
                    if (cPFBehavior != null && !string.IsNullOrEmpty(cPFBehavior.Script))
                    {
                        // The script is wrapped in a JSON object and read back as a string token,
                        // which decodes JSON escape sequences in the script text. An unescaped
                        // quote inside the script makes the reader throw; on the import path that
                        // exception ends up in importFile's catch.
                        var _reader = new Newtonsoft.Json.JsonTextReader(new StringReader("{\"script\":\"" + cPFBehavior.Script + "\"}"));
                        string _propname = "";
                        while (_reader.Read())
                        {
                            if (_reader.Value != null)
                            {
                                if (_reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                                    _propname = _reader.Value.ToString();
                                else if (_reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    if (_propname == "script")
                                    {
                                        // Only the first ";"-separated statement is read. For
                                        // "wait curve 12; goto exits" the statement "wait curve
                                        // 12" splits into [wait, curve, 12]. If curve 12 exists
                                        // with type "cc", its Value becomes the start time and
                                        // WaitTimeIndex becomes 12. Another type sets NaN, and a
                                        // missing curve leaves 0.
                                        string[] script = _reader.Value.ToString().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                                        if (script != null && script.Length > 0)
                                        {
                                            string ss = script[0];
                                            if (ss.Contains("wait"))
                                            {
                                                string[] words = ss.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                                for (int i = 0; i < words.Length; i++)
                                                {
                                                    int curve;
                                                    if (words[i] == "curve" && (i + 1) < words.Length && int.TryParse(words[i + 1], out curve))
                                                    {
                                                        if (!curves.ContainsKey(curve))//нет кривой wait для поведения
                                                            break;
                                                        PF.Objects.CPFCurve c = curves[curve];
                                                        if (c.CurveType == "cc")
                                                        {
                                                            cPFBehavior.WaitTimeIndex = curve;
                                                            behavior.StartEvacuationTime = c.Value;
                                                            break;//нашли сценарий
                                                        }
                                                        else
                                                        {
                                                            behavior.StartEvacuationTime = double.NaN;
                                                            break; // сценарий не задан как нужно
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // The property name is reset after each string value, so a
                                    // later string cannot be taken as a script value.
                                    _propname = "";
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Fallback mode: each person with a start time raises its behaviour's value when
                // that value is NaN or smaller. Values are only ever raised, and nothing is reset
                // first.
                List<IPFPeople> allpeoples = new List<IPFPeople>();
                objectManager.getAllChildsCast<IPFPeople>(allpeoples);
                foreach (var people in allpeoples)
                {
                    if (!double.IsNaN(people.StartEvacuationTime) && behaviors.ContainsKey(people.BehaviorIndex))
                    {
                        double old = behaviors[people.BehaviorIndex].StartEvacuationTime;
                        if (double.IsNaN(old) || old < people.StartEvacuationTime)
                            behaviors[people.BehaviorIndex].StartEvacuationTime = people.StartEvacuationTime;
                    }
                }
            }
        }

        /// <summary>
        /// Reports import progress as a localized log line, then calls DoEvents so the UI can
        /// update during long parses. The percent is (currentLine + 1) / totalLine * 100, truncated
        /// and capped at 100. For example, 49 of 200 gives 25. A total of 0 shows 0 percent.
        /// </summary>
        private void onImportCallback(string file, int currentLine, int totalLine)
        {
            int percent = 0;
            if (totalLine != 0)
            {
                percent = (int)((currentLine + 1) / (float)totalLine * 100);
                if (percent > 100)
                    percent = 100;
            }

            string msg = string.Format(LocalizerBus.getL("ImportFileProcess"), file.Replace(@"\\?\", ""), percent);
            MessageBus.sendMessage((int)MessageCode.LOG_LAST_STRING_MESSAGE, msg);
            ThreadHelper.DoEvents();
        }

        /// <summary>
        /// Syncs parsed doors into the door manager. Virtual model doors are matched first, by name
        /// only, and give their floor to the parsed door. Other doors are matched by name and
        /// floor, or created with the configured chart type. Each model door is updated once, with
        /// its people-count series sent as data records. Model doors that the file no longer lists
        /// are then deleted.
        /// </summary>
        private void addPFObjects(IScenario scenario, List<PF.Objects.CPFDoor> pfObjects)
        {
            if (pfObjects == null || pfObjects.Count == 0 || scenario == null)
                return;

            IObject objectManager = scenario.getChild<IPFDoorManager>();
            if (objectManager == null)
            {
                ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. ObjectManager not found in scenario " + scenario.getName());
                return;
            }

            List<IPFDoor> pFObjects = new List<IPFDoor>();
            objectManager.getAllChildsCast<IPFDoor>(pFObjects);

            HashSet<IPFDoor> doorsToMove = new HashSet<IPFDoor>();
            Dictionary<PFO.CPFDoor, IPFDoor> virtualDoors = new Dictionary<PF.Objects.CPFDoor, IPFDoor>();
            List<ICalculationPoint> calcPoints = new List<ICalculationPoint>();
            scenario.getAllChildsCast<ICalculationPoint>(calcPoints);
            List<IObject> calcPointDoors = new List<IObject>();
            // Working copy, so that each virtual model door takes at most one parsed door and one
            // parsed door is not matched to two virtual doors.
            List<PFO.CPFDoor> pfObjectsToMatch = new List<PFO.CPFDoor>(pfObjects);
            for (int i = 0; i < pFObjects.Count; i++)
            {
                var door = pFObjects[i];
                if (door.IsVirtual)
                {
                    PFO.CPFDoor pFObject = pfObjectsToMatch.FirstOrDefault(obj => door.PFName == obj.Name);
                    if (pFObject != null)
                    {
                        // The parsed door takes the model door's floor, so the floor-based lookups
                        // and records below use the model's floor for virtual doors.
                        pFObject.Floor = door.FloorName;
                        pFObject.IsVirtual = door.IsVirtual;
                        pfObjectsToMatch.Remove(pFObject);
                        virtualDoors.Add(pFObject, door);
                    }
                }
            }
            // Room is reserved for the doors that may be created below.
            pFObjects.Capacity = pFObjects.Count + pfObjects.Count;

            for (int i = 0; i < pfObjects.Count; i++)
            {
                var pFObject = pfObjects[i];
                if (pFObject != null)
                {
                    string name = pFObject.Name;
                    string floor_name = pFObject.Floor;
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        IPFDoor pFObjectOfModel = null;
                        if (virtualDoors.ContainsKey(pFObject))
                            pFObjectOfModel = virtualDoors[pFObject];
                        else
                            pFObjectOfModel = pFObjects.FirstOrDefault(obj => obj.PFName == name && obj.FloorName == floor_name);

                        if (pFObjectOfModel == null)
                        {
                            CQuery query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPFDoor");
                            MessageBus.sendQuery(query);
                            pFObjectOfModel = query.getParameter<IPFDoor>("Object", null);
                            if (pFObjectOfModel == null)
                                continue;
                            pFObjectOfModel.ChartName = ConfigBus.getParameter<string>("DoorChartTypeSelected", "PeopleCountDoors");
                            pFObjects.Add(pFObjectOfModel);
                        }

                        // A model door already updated by an earlier parsed door in this call is
                        // skipped entirely. Its first match wins and sends no second series.
                        if (doorsToMove.Add(pFObjectOfModel))
                        {
                            pFObjectOfModel.IsChangeNotificationEnabled = false;
                            pFObjectOfModel.setParent(objectManager);
                            pFObjectOfModel.PFName = name;
                            pFObjectOfModel.FloorName = floor_name;
                            pFObjectOfModel.IsVirtual = pFObject.IsVirtual;
                            pFObjectOfModel.IsChangeNotificationEnabled = true;
                            // A per-door cache of sub-door lookups, so the same name is not
                            // searched for again at every time step.
                            Dictionary<string, IPFDoor> dictDoors = new Dictionary<string, IPFDoor>();
                            double? width = null;

                            List<IDataRecord> data = new List<IDataRecord>();
                            foreach (float time in pFObject.Time)
                            {
                                double tm = time;

                                string[] parNames = { "width(m)", "total boundary(m)", pFObject.Name, "[+X]", "[-X]", "[+Y]", "[-Y]", "(Q)", "Remaining (Total)", "Exited (Total)" };
                                string[] recordTypes = { "WIDTH", "BOUNDARY", "PEOPLE COUNT", "PEOPLE COUNT [+X]", "PEOPLE COUNT [-X]", "PEOPLE COUNT [+Y]", "PEOPLE COUNT [-Y]", "PEOPLE COUNT WAIT", "PEOPLE COUNT REMAINING", "PEOPLE COUNT EXITED" };

                                double[] recordValues = new double[parNames.Length];
                                // getData fills ten values for one time in the order of parNames.
                                // NaN means the value is missing for that time.
                                pFObject.getData(tm, ref recordValues[0], ref recordValues[1], ref recordValues[2], ref recordValues[3], ref recordValues[4], ref recordValues[5], ref recordValues[6], ref recordValues[7], ref recordValues[8], ref recordValues[9]);
                                // Width is taken from the first time step that has one and set
                                // only once per door.
                                if (width == null && !double.IsNaN(recordValues[0]))
                                {
                                    width = recordValues[0];
                                    pFObjectOfModel.IsChangeNotificationEnabled = false;
                                    pFObjectOfModel.Width = width.Value;
                                    pFObjectOfModel.IsChangeNotificationEnabled = true;
                                }

                                // Only index 2, the total people count, is recorded. parNames[2]
                                // is the door's own name, so each record's SourceID is the door
                                // name.
                                for (int i2 = 2; i2 < 3; i2++)//только полное количество
                                    if (!double.IsNaN(recordValues[i2]))
                                    {
                                        IDataRecord dataRecord = new CDataRecord();
                                        string name_sub = pFObject.Name;
                                        if (pFObject.Name != parNames[i2])
                                        {
                                            name_sub = pFObject.Name + " " + parNames[i2];
                                            IPFDoor pFDoor = null;
                                            if (dictDoors.ContainsKey(name_sub))
                                                pFDoor = dictDoors[name_sub];
                                            else
                                            {
                                                pFDoor = pFObjects.FirstOrDefault(obj => obj.PFName == name_sub && obj.FloorName == pFObject.Floor);
                                                if (pFDoor != null)
                                                    dictDoors.Add(name_sub, pFDoor);
                                            }
                                            if (pFDoor == null)
                                            {
                                                string className;
                                                if (i2 == 2)
                                                    className = "rskPFDoor";
                                                else
                                                    className = "rskPFDoorParameter";

                                                CQuery query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", className);
                                                MessageBus.sendQuery(query);
                                                pFDoor = query.getParameter<IPFDoor>("Object", null);
                                                if (pFDoor == null)
                                                    continue;
                                                pFObjects.Add(pFDoor);
                                            }

                                            pFDoor.IsChangeNotificationEnabled = false;
                                            pFDoor.setParent(pFObjectOfModel);
                                            pFDoor.PFName = name_sub;
                                            pFDoor.IsChangeNotificationEnabled = true;
                                            dataRecord.SourceID = name_sub;
                                        }
                                        else
                                            dataRecord.SourceID = name_sub;
                                        dataRecord.SourceFilePrefix = "door";
                                        dataRecord.ParameterName = recordTypes[i2];
                                        dataRecord.RelativeTime = tm;
                                        dataRecord.Value = recordValues[i2];
                                        dataRecord.Tag = "PF";
                                        data.Add(dataRecord);
                                    }
                            }
                            string id = scenario.getId();
                            if (data.Count > 0)
                            {
                                CQuery q = new CQuery((int)QueryCode.ADD_DATA_RECORDS, "DataRecords", data);
                                q.setParameter("SectionId", id);
                                MessageBus.sendQuery(q);
                            }
                        }
                    }
                }
            }

            // Добавляем через UndoQuery
            for (int i = 0; i < pFObjects.Count; i++)
            {
                var pFObject = pFObjects[i];
                // Deletion candidates are model doors directly under a door manager whose PFName
                // matches no parsed door. Before the delete query is sent, calculation points
                // whose LinkedDoorName equals such a door's name are linked to it.
                if (pfObjects.All(obj => obj.Name != pFObject.PFName) && pFObject.getParent() is IPFDoorManager)
                {
                    calcPointDoors.Add(pFObject);
                    for (int j = 0; j < calcPoints.Count; j++)
                    {
                        ICalculationPoint calcPoint = calcPoints[j];
                        if (calcPoint.LinkedDoorName == pFObject.PFName)
                            calcPoint.LinkedDoor = pFObject;
                    }
                }
            }
            if (calcPointDoors.Count > 0)
            {
                CQuery query = new CQuery((int)QueryCode.DELETE_OBJECT);
                query.setParameter("Objects", calcPointDoors);
                MessageBus.sendQuery(query);
            }
            // Query 4116 is sent once the sync and deletions are done.
            MessageBus.sendQuery(new CQuery(4116));
        }

        /// <summary>
        /// Rebuilds stair objects from stairs that removeStairsAndStairDoors has already filled in.
        /// Each stair gets two virtual doors, created through CreatePFDoor, on the stair's floor.
        /// The new rskPFStair goes under the stair manager, linked to both doors. Its FloorIndex
        /// comes from the parsed floor with the same name, or stays -1.
        /// </summary>
        private void addPFObjects(IScenario scenario, List<PF.Objects.CPFStair> pfObjects, List<PFO.CPFNode> nodes, List<PFO.CPFFloor> floors)
        {
            if (pfObjects == null || pfObjects.Count == 0 || scenario == null)
                return;

            IPFDoorManager doorManager = scenario.getChildCast<IPFDoorManager>();
            if (doorManager == null)
            {
                ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. IPFDoorManager not found in scenario " + scenario.getName());
                return;
            }
            IPFStairManager stairManager = scenario.getChildCast<IPFStairManager>();
            if (stairManager == null)
            {
                ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. IPFStairManager not found in scenario " + scenario.getName());
                return;
            }

            List<IPFDoor> pFObjects = new List<IPFDoor>();

            // A stair whose doors are not created is skipped; the stair query can return no
            // object, which throws and ends the import in the outer catch.
            foreach (PF.Objects.CPFStair stair in pfObjects)
            {
                IPFDoor pFDoor1 = this.CreatePFDoor(stair.Door1, ref pFObjects, doorManager);
                IPFDoor pFDoor2 = this.CreatePFDoor(stair.Door2, ref pFObjects, doorManager);
                // A stair whose node had no description never got Door1 or Door2, so CreatePFDoor
                // returns null and the stair is not rebuilt.
                if (pFDoor1 == null || pFDoor2 == null)
                    continue;
                pFDoor1.IsVirtual = true;
                pFDoor2.IsVirtual = true;
                pFDoor1.FloorName = stair.Floor;
                pFDoor2.FloorName = stair.Floor;
                CQuery query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPFStair");
                MessageBus.sendQuery(query);
                IPFStair rskPFStair = query.getParameter<IPFStair>("Object", null);
                rskPFStair.IsChangeNotificationEnabled = false;
                rskPFStair.setParent(stairManager);
                rskPFStair.setName(stair.Name);
                rskPFStair.FloorName = stair.Floor;
                rskPFStair.FloorIndex = -1;
                rskPFStair.LinkedDoor1 = pFDoor1;
                rskPFStair.LinkedDoor2 = pFDoor2;
                PFO.CPFFloor fl = floors.Find(x => x.Name == rskPFStair.FloorName);
                if (fl != null)
                    rskPFStair.FloorIndex = fl.Index;
                rskPFStair.IsChangeNotificationEnabled = true;
            }
        }

        /// <summary>
        /// For each parsed stair found among the nodes by ID, takes its name from the node, its
        /// floor from the first name part of the node's description, and its two doors from the two
        /// nodes after it. The stair object is changed in place. Then model stairs and doors that
        /// match by name and floor are deleted in one query.
        /// </summary>
        private void removeStairsAndStairDoors(IScenario scenario, List<PF.Objects.CPFStair> pfObjects, List<PFO.CPFNode> nodes, List<PFO.CPFFloor> floors)
        {
            if (pfObjects == null || pfObjects.Count == 0 || scenario == null)
                return;

            IPFDoorManager doorManager = scenario.getChildCast<IPFDoorManager>();
            if (doorManager == null)
            {
                ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. IPFDoorManager not found in scenario " + scenario.getName());
                return;
            }
            IPFStairManager stairManager = scenario.getChildCast<IPFStairManager>();
            if (stairManager == null)
            {
                ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. IPFStairManager not found in scenario " + scenario.getName());
                return;
            }
            List<IPFDoor> doors = new List<IPFDoor>();
            doorManager.getAllChildsCast(doors);
            List<IPFStair> stairs = new List<IPFStair>();
            stairManager.getAllChildsCast(stairs);
            List<IObject> objectsToDelete = new List<IObject>();
            foreach (var stair in pfObjects)
            {
                // The stair is found by the node's Index, and its doors are the next two list
                // positions. Precondition: a described stair node has at least two nodes after it,
                // or the indexer throws.
                int ind = nodes.FindIndex(x => x.Index == stair.ID);
                if (ind != -1)
                {
                    PFO.CPFNode stairNode = nodes[ind];
                    if (!string.IsNullOrEmpty(stairNode.Description))
                    {
                        stair.Name = stairNode.Name;
                        List<string> names = new List<string>();
                        PFNameHelper.GetNames(stairNode.Description, names);
                        string floorName = names.FirstOrDefault();
                        stair.Floor = floorName;
                        PFO.CPFNode node1 = nodes[ind+1];
                        PFO.CPFNode node2 = nodes[ind+2];
                        stair.Door1 = new PF.Objects.CPFDoor() { Name = node1.Name, Floor = floorName };
                        stair.Door2 = new PF.Objects.CPFDoor() { Name = node2.Name, Floor = floorName };
                    }
                }
                // Stairs whose node was not found or had no description are still matched for
                // deletion, using whatever Name and Floor the parser gave them.
                objectsToDelete.AddRange(stairs.FindAll(x => x.getName() == stair.Name && x.FloorName == stair.Floor));
                if (stair.Door1 != null)
                     objectsToDelete.AddRange(doors.FindAll(x => x.PFName == stair.Door1.Name && x.FloorName == stair.Door1.Floor));
                if(stair.Door2!=null)
                    objectsToDelete.AddRange(doors.FindAll(x => x.PFName == stair.Door2.Name && x.FloorName == stair.Door2.Floor));
            }
            if (objectsToDelete.Count > 0)
            {
                CQuery query = new CQuery((int)QueryCode.DELETE_OBJECT);
                query.setParameter("Objects", objectsToDelete);
                MessageBus.sendQuery(query);
            }
        }
        /// <summary>
        /// Builds ramp objects from the navigation-mesh ramps found in the images. Several mesh
        /// pieces with the same ObjectID give one ramp. Node ObjectID supplies the floor and name
        /// from its description, and nodes ObjectID+1 and +2 supply the two virtual door names. For
        /// ObjectID 40 that means nodes[40], nodes[41] and nodes[42].
        /// </summary>
        private void addPFObjects(IScenario scenario, List<CPFNavMesh> pfObjects, List<PFO.CPFNode> nodes, List<PFO.CPFFloor> floors)
        {
            if (pfObjects == null || pfObjects.Count == 0 || scenario == null)
                return;

            IPFDoorManager doorManager = scenario.getChildCast<IPFDoorManager>();
            if (doorManager == null)
            {
                ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. IPFDoorManager not found in scenario " + scenario.getName());
                return;
            }
            IPFRampManager rampManager = scenario.getChildCast<IPFRampManager>();
            if (rampManager == null)
            {
                ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. IPFStairManager not found in scenario " + scenario.getName());
                return;
            }
            List<IPFDoor> pFObjects = new List<IPFDoor>();
            HashSet<int> objectsIDs = new HashSet<int>();
            foreach (var ramp in pfObjects)
            {
                if (objectsIDs.Add(ramp.ObjectID))
                {
                    List<string> names = new List<string>();
                    // Nodes are indexed by ObjectID as a list position. Precondition: the node
                    // list is ordered so that position equals node index, with two more nodes
                    // after each ramp node.
                    PFNameHelper.GetNames(nodes[ramp.ObjectID].Description, names);
                    string rampFloor = names.Count > 0 ? names[0] : string.Empty;
                    string rampName = names.Count > 1 ? names[1] : string.Empty;
                    string door1Name = nodes[ramp.ObjectID + 1].Name;
                    string door2Name = nodes[ramp.ObjectID + 2].Name;
                    // The doors are marked virtual, so CreatePFDoor skips its lookup and always
                    // creates new door objects for them.
                    IPFDoor door1 = this.CreatePFDoor(new PF.Objects.CPFDoor() { ID = ramp.ObjectID + 1, Name = door1Name, Floor = rampFloor, IsVirtual = true }, ref pFObjects, doorManager);
                    IPFDoor door2 = this.CreatePFDoor(new PF.Objects.CPFDoor() { ID = ramp.ObjectID + 2, Name = door2Name, Floor = rampFloor, IsVirtual = true }, ref pFObjects, doorManager);
                    CQuery query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPFRamp");
                    MessageBus.sendQuery(query);
                    // The created ramp is used without a null check; if the create query returns
                    // no object, the exception ends the import in importFile's catch.
                    IPFRamp rskPFRamp = query.getParameter<IPFRamp>("Object", null);
                    rskPFRamp.IsChangeNotificationEnabled = false;
                    rskPFRamp.setParent(rampManager);
                    rskPFRamp.setName(rampName);
                    rskPFRamp.FloorName = rampFloor;
                    rskPFRamp.FloorIndex = -1;
                    rskPFRamp.LinkedDoor1 = door1;
                    rskPFRamp.LinkedDoor2 = door2;
                    PFO.CPFFloor fl = floors.Find(x => x.Name == rskPFRamp.FloorName);
                    if (fl != null)
                        rskPFRamp.FloorIndex = fl.Index;
                    rskPFRamp.IsChangeNotificationEnabled = true;
                }
            }
        }
        /// <summary>
        /// Mirrors the ramp build: for each distinct ObjectID, it reads the same nodes to find the
        /// floor, the ramp name and the two door names. It then deletes model ramps and doors that
        /// match by name and floor, in one query, so the rebuild that follows does not create
        /// duplicates.
        /// </summary>
        private void removeRampsAndRampsDoors(IScenario scenario, List<CPFNavMesh> ramps, List<PFO.CPFNode> nodes, List<PFO.CPFFloor> floors)
        {
            if (ramps == null || ramps.Count == 0 || scenario == null)
                return;

            IPFDoorManager doorManager = scenario.getChildCast<IPFDoorManager>();
            if (doorManager == null)
            {
                ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. IPFDoorManager not found in scenario " + scenario.getName());
                return;
            }
            IPFRampManager rampManager = scenario.getChildCast<IPFRampManager>();
            if (rampManager == null)
            {
                ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. IPFRampManager not found in scenario " + scenario.getName());
                return;
            }                  
            List<IPFDoor> doors = new List<IPFDoor>();
            doorManager.getAllChildsCast(doors);
            List<IPFRamp> pfRamps = new List<IPFRamp>();
            rampManager.getAllChildsCast(pfRamps);
            HashSet<int> objectsIDs = new HashSet<int>();
            List<IObject> objectsToDelete = new List<IObject>();
            foreach (var ramp in ramps)
            {
                if (objectsIDs.Add(ramp.ObjectID))
                {
                    List<string> names = new List<string>();
                    PFNameHelper.GetNames(nodes[ramp.ObjectID].Description, names);
                    string floor = names.Count > 0 ? names[0] : string.Empty;
                    string name = names.Count > 1 ? names[1] : string.Empty;
                    string door_name1 = nodes[ramp.ObjectID + 1].Name;
                    string door_name2 = nodes[ramp.ObjectID + 2].Name;

                    objectsToDelete.AddRange(pfRamps.FindAll(x => x.getName() == name && x.FloorName == floor));
                    // Empty door names are skipped, so doors with empty names on that floor are
                    // not deleted.
                    if (!String.IsNullOrEmpty(door_name1))
                        objectsToDelete.AddRange(doors.FindAll(x => x.PFName == door_name1 && x.FloorName == floor));
                    if (!String.IsNullOrEmpty(door_name2))
                        objectsToDelete.AddRange(doors.FindAll(x => x.PFName == door_name2 && x.FloorName == floor));
                }
            }
            if (objectsToDelete.Count > 0)
            {
                CQuery query = new CQuery((int)QueryCode.DELETE_OBJECT);
                query.setParameter("Objects", objectsToDelete);
                MessageBus.sendQuery(query);
            }
        }
        /// <summary>
        /// Gets or creates one model door for a parsed door and puts it under the given manager. A
        /// non-virtual door reuses a model door with the same name and floor; a virtual one is
        /// always created. New doors are added to the caller's list, so later calls can find them.
        /// The people-count series is sent under the id of the manager's scenario. Returns null for
        /// a null door, a blank name, or a failed create.
        /// </summary>
        private IPFDoor CreatePFDoor(PF.Objects.CPFDoor door, ref List<IPFDoor> doors, IPFDoorManager objectManager)
        {
            IPFDoor result = null;
            // Precondition: the manager is not null and belongs to a scenario, because s is used
            // for the data section id without a check.
            IScenario s = objectManager.getObjectCast<IScenario>();
            {
                PF.Objects.CPFDoor pFObject = door;
                if (pFObject != null)
                {
                    string name = pFObject.Name;
                    string floor_name = pFObject.Floor;
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        if (!pFObject.IsVirtual)
                            result = doors.FirstOrDefault(obj => obj.PFName == name && obj.FloorName == floor_name);

                        if (result == null)
                        {
                            CQuery query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPFDoor");
                            MessageBus.sendQuery(query);
                            result = query.getParameter<IPFDoor>("Object", null);
                            if (result != null)
                            {
                                // Only newly created doors get the configured chart type. Reused
                                // doors keep the chart they had.
                                result.ChartName = ConfigBus.getParameter<string>("DoorChartTypeSelected", "PeopleCountDoors");
                                doors.Add(result);
                            }
                        }
                        if (result != null)
                        {
                            result.IsChangeNotificationEnabled = false;
                            result.setParent(objectManager);
                            result.PFName = name;
                            result.FloorName = floor_name;
                            result.IsVirtual = pFObject.IsVirtual;
                            result.IsChangeNotificationEnabled = true;
                            Dictionary<string, IPFDoor> dictDoors = new Dictionary<string, IPFDoor>();
                            double? width = null;
                            System.Collections.Generic.List<IDataRecord> data = new System.Collections.Generic.List<IDataRecord>();
                            foreach (float time in pFObject.Time)
                            {
                                double tm = time;

                                string[] parNames = { "width(m)", "total boundary(m)", pFObject.Name, "[+X]", "[-X]", "[+Y]", "[-Y]", "(Q)", "Remaining (Total)", "Exited (Total)" };
                                string[] recordTypes = { "WIDTH", "BOUNDARY", "PEOPLE COUNT", "PEOPLE COUNT [+X]", "PEOPLE COUNT [-X]", "PEOPLE COUNT [+Y]", "PEOPLE COUNT [-Y]", "PEOPLE COUNT WAIT", "PEOPLE COUNT REMAINING", "PEOPLE COUNT EXITED" };

                                double[] recordValues = new double[parNames.Length];
                                pFObject.getData(tm, ref recordValues[0], ref recordValues[1], ref recordValues[2], ref recordValues[3], ref recordValues[4], ref recordValues[5], ref recordValues[6], ref recordValues[7], ref recordValues[8], ref recordValues[9]);
                                if (width == null && !double.IsNaN(recordValues[0]))
                                {
                                    width = recordValues[0];
                                    result.IsChangeNotificationEnabled = false;
                                    result.Width = width.Value;
                                    result.IsChangeNotificationEnabled = true;
                                }

                                // As in the door overload, only the total people count at index 2
                                // is recorded, with the door's own name as SourceID.
                                for (int i2 = 2; i2 < 3; i2++)//только полное количество
                                    if (!double.IsNaN(recordValues[i2]))
                                    {
                                        IDataRecord dataRecord = new CDataRecord();
                                        string name_sub = pFObject.Name;
                                        if (pFObject.Name != parNames[i2])
                                        {
                                            name_sub = pFObject.Name + " " + parNames[i2];
                                            IPFDoor pFDoor = null;
                                            if (dictDoors.ContainsKey(name_sub))
                                                pFDoor = dictDoors[name_sub];
                                            else
                                            {
                                                pFDoor = doors.FirstOrDefault(obj => obj.PFName == name_sub && obj.FloorName == pFObject.Floor);
                                                if (pFDoor != null)
                                                    dictDoors.Add(name_sub, pFDoor);
                                            }
                                            if (pFDoor == null)
                                            {
                                                string className;
                                                if (i2 == 2)
                                                    className = "rskPFDoor";
                                                else
                                                    className = "rskPFDoorParameter";

                                                CQuery query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", className);
                                                MessageBus.sendQuery(query);
                                                pFDoor = query.getParameter<IPFDoor>("Object", null);
                                                if (pFDoor == null)
                                                    continue;
                                                doors.Add(pFDoor);
                                            }

                                            pFDoor.IsChangeNotificationEnabled = false;
                                            pFDoor.setParent(result);
                                            pFDoor.PFName = name_sub;
                                            pFDoor.IsChangeNotificationEnabled = true;
                                            dataRecord.SourceID = name_sub;
                                        }
                                        else
                                            dataRecord.SourceID = name_sub;
                                        dataRecord.SourceFilePrefix = "door";
                                        dataRecord.ParameterName = recordTypes[i2];
                                        dataRecord.RelativeTime = tm;
                                        dataRecord.Value = recordValues[i2];
                                        dataRecord.Tag = "PF";
                                        data.Add(dataRecord);
                                    }
                            }
                            string id = s.getId();
                            if (data.Count > 0)
                            {
                                CQuery q = new CQuery((int)QueryCode.ADD_DATA_RECORDS, "DataRecords", data);
                                q.setParameter("SectionId", id);
                                MessageBus.sendQuery(q);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Syncs measurement regions by name alone, not by floor. Missing regions are created and
        /// each region's PFName is set. Density and Velocity are sent for every time step where
        /// they are not NaN. Regions under the region manager that the file no longer lists are
        /// then deleted.
        /// </summary>
        private void addPFObjects(IScenario scenario, List<PF.Objects.CPFRegion> pfObjects)
        {
            if (pfObjects == null || pfObjects.Count == 0 || scenario == null)
                return;

            IObject objectManager = scenario.getChild<IPFRegionManager>();
            if (objectManager == null)
            {
                ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. ObjectManager not found in scenario " + scenario.getName());
                return;
            }

            List<IPFRegion> pFObjects = new List<IPFRegion>();
            objectManager.getAllChildsCast<IPFRegion>(pFObjects);

            for (int i = 0; i < pfObjects.Count; i++)
            {
                var pFObject = pfObjects[i];
                if (pFObject != null)
                {
                    string name = pFObject.Name;
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        IPFRegion pFObjectOfModel = pFObjects.FirstOrDefault(obj => obj.PFName == name);

                        if (pFObjectOfModel == null)
                        {
                            CQuery query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPFRegion");
                            MessageBus.sendQuery(query);
                            pFObjectOfModel = query.getParameter<IPFRegion>("Object", null);
                            if (pFObjectOfModel == null)
                                continue;

                            pFObjects.Add(pFObjectOfModel);
                        }

                        {
                            pFObjectOfModel.IsChangeNotificationEnabled = false;
                            pFObjectOfModel.setParent(objectManager);
                            pFObjectOfModel.PFName = name;
                            pFObjectOfModel.IsChangeNotificationEnabled = true;
                            List<IDataRecord> data = new List<IDataRecord>();
                            foreach (double time in pFObject.Time)
                            {
                                double tm = time;

                                string[] parNames = { "Density", "Velocity" };
                                string[] recordTypes = { "Density", "Velocity" };

                                double[] recordValues = new double[parNames.Length];
                                // getData fills Density and Velocity for one time; a NaN value is
                                // left out of the records.
                                pFObject.getData(tm, ref recordValues[0], ref recordValues[1]);

                                for (int i2 = 0; i2 < 2; i2++)
                                {
                                    if (!double.IsNaN(recordValues[i2]))
                                    {
                                        IDataRecord dataRecord = new CDataRecord();
                                        string name_sub = pFObject.Name;
                                        {
                                            dataRecord.SourceID = name_sub;
                                        }
                                        dataRecord.SourceFilePrefix = "region";
                                        dataRecord.ParameterName = recordTypes[i2];
                                        dataRecord.RelativeTime = tm;
                                        dataRecord.Value = recordValues[i2];
                                        dataRecord.Tag = "PF";
                                        data.Add(dataRecord);
                                    }
                                }
                            }
                            string id = scenario.getId();
                            if (data.Count > 0)
                            {
                                CQuery q = new CQuery((int)QueryCode.ADD_DATA_RECORDS, "DataRecords", data);
                                q.setParameter("SectionId", id);
                                MessageBus.sendQuery(q);
                            }
                        }
                    }
                }
            }

            List<IObject> objectsToAdd = new List<IObject>();
            for (int i = 0; i < pFObjects.Count; i++)
            {
                var region = pFObjects[i];
                // Only regions directly under a region manager are deleted, and only when no
                // parsed region has their PFName.
                if (pfObjects.All(obj => obj.Name != region.PFName) && region.getParent() is IPFRegionManager)
                {
                    objectsToAdd.Add(region);
                }
            }
            if (objectsToAdd.Count > 0)
            {
                CQuery query = new CQuery((int)QueryCode.DELETE_OBJECT);
                query.setParameter("Objects", objectsToAdd);
                MessageBus.sendQuery(query);
            }
        }

        /// <summary>
        /// Copies the geometry bounds onto regions that already exist with the same name and picks
        /// each region's floor from its middle height. Regions that are not yet in the model are
        /// ignored.
        /// </summary>
        private void addGeometryPFObjects(IScenario scenario, List<PF.Objects.CPFRegion> pfObjects, List<PFO.CPFFloor> floors)
        {
            if (pfObjects == null || pfObjects.Count == 0 || scenario == null)
                return;

            IObject objectManager = scenario.getChild<IPFRegionManager>();
            if (objectManager == null)
            {
                ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. ObjectManager not found in scenario " + scenario.getName());
                return;
            }

            List<IPFRegion> pFObjects = new List<IPFRegion>();
            objectManager.getAllChildsCast<IPFRegion>(pFObjects);

            for (int i = 0; i < pfObjects.Count; i++)
            {
                var pFObject = pfObjects[i];
                if (pFObject != null)
                {
                    string name = pFObject.Name;
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        IPFRegion pFObjectOfModel = pFObjects.FirstOrDefault(obj => obj.PFName == name);

                        if (pFObjectOfModel != null)
                        {
                            pFObjectOfModel.IsChangeNotificationEnabled = false;
                            pFObjectOfModel.MinX=(double)pFObject.MinX;
                            pFObjectOfModel.MinY=(double)pFObject.MinY;
                            pFObjectOfModel.MinZ=(double)pFObject.MinZ;
                            pFObjectOfModel.MaxX = (double)pFObject.MaxX;
                            pFObjectOfModel.MaxY = (double)pFObject.MaxY;
                            pFObjectOfModel.MaxZ = (double)pFObject.MaxZ;

                            PFO.CPFFloor floor = null;
                            // The floor is the one with floor Z at or below the middle height and
                            // the next floor above it. With floors at Z 0, 3.5 and 7, a region
                            // from 3.5 to 5.5 has middle 4.5 and gets the floor at 3.5.
                            // Precondition: floors are sorted by ascending Z.
                            double z = (pFObjectOfModel.MinZ + pFObjectOfModel.MaxZ) / 2;
                            for (int j = 0; j < floors.Count; j++)
                            {
                                var fl = floors[j];
                                var fl_next = j + 1 < floors.Count ? floors[j + 1] : null;
                                if (z >= fl.Z)
                                {
                                    if(fl_next==null || z < fl_next.Z)
                                        floor = fl;
                                }
                            }
                            // A middle height below the lowest floor gives FloorIndex -1 and an
                            // empty FloorName. The top floor has no upper limit.
                            if (floor == null)
                            {
                                pFObjectOfModel.FloorIndex = -1;
                                pFObjectOfModel.FloorName = string.Empty;
                            }else
                            {
                                pFObjectOfModel.FloorIndex = floor.Index;
                                pFObjectOfModel.FloorName = floor.Name;
                            }

                            pFObjectOfModel.IsChangeNotificationEnabled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Syncs occupant profiles by name. Missing profiles are created, and each one gets its
        /// Pathfinder name and colour. Profiles under the profile manager that the file no longer
        /// lists are then deleted.
        /// </summary>
        private void addPFObjects(IScenario scenario, List<PF.Objects.CPFProfile> pfObjects)
        {
            if (pfObjects == null || pfObjects.Count == 0 || scenario == null)
                return;

            IObject objectManager = scenario.getChild<IPFProfileManager>();
            if (objectManager == null)
            {
                ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. ObjectManager not found in scenario " + scenario.getName());
                return;
            }

            List<IPFProfile> pFObjects = new List<IPFProfile>();
            objectManager.getAllChildsCast<IPFProfile>(pFObjects);

            for (int i = 0; i < pfObjects.Count; i++)
            {
                var pFObject = pfObjects[i];
                if (pFObject != null)
                {
                    string name = pFObject.Name;
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        IPFProfile pFObjectOfModel = pFObjects.FirstOrDefault(obj => obj.PFName == name);

                        if (pFObjectOfModel == null)
                        {
                            CQuery query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPFProfile");
                            MessageBus.sendQuery(query);
                            pFObjectOfModel = query.getParameter<IPFProfile>("Object", null);
                            if (pFObjectOfModel == null)
                                continue;

                            pFObjects.Add(pFObjectOfModel);
                        }

                        {
                            pFObjectOfModel.IsChangeNotificationEnabled = false;
                            pFObjectOfModel.setParent(objectManager);
                            pFObjectOfModel.PFName = name;
                            pFObjectOfModel.PFColor = pFObject.Color;
                            pFObjectOfModel.IsChangeNotificationEnabled = true;
                        }
                    }
                }
            }

            List<IObject> objectsToAdd = new List<IObject>();
            for (int i = 0; i < pFObjects.Count; i++)
            {
                var profile = pFObjects[i];
                if (pfObjects.All(obj => obj.Name != profile.PFName) && profile.getParent() is IPFProfileManager)
                {
                    objectsToAdd.Add(profile);
                }
            }
            if (objectsToAdd.Count > 0)
            {
                CQuery query = new CQuery((int)QueryCode.DELETE_OBJECT);
                query.setParameter("Objects", objectsToAdd);
                MessageBus.sendQuery(query);
            }
        }

        /// <summary>
        /// Syncs behaviours by name and copies their index and safety zones. The index is what
        /// people and profiles use to find their behaviour. Behaviours under the behaviour manager
        /// that the file no longer lists are then deleted.
        /// </summary>
        private void addPFObjects(IScenario scenario, List<PF.Objects.CPFBehavior> pfObjects)
        {
            if (pfObjects == null || pfObjects.Count == 0 || scenario == null)
                return;

            IObject objectManager = scenario.getChild<IPFBehaviorManager>();
            if (objectManager == null)
            {
                ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. ObjectManager not found in scenario " + scenario.getName());
                return;
            }

            List<IPFBehavior> pFObjects = new List<IPFBehavior>();
            objectManager.getAllChildsCast<IPFBehavior>(pFObjects);

            for (int i = 0; i < pfObjects.Count; i++)
            {
                var pFObject = pfObjects[i];
                if (pFObject != null)
                {
                    string name = pFObject.Name;
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        IPFBehavior pFObjectOfModel = pFObjects.FirstOrDefault(obj => obj.PFName == name);

                        if (pFObjectOfModel == null)
                        {
                            CQuery query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPFBehavior");
                            MessageBus.sendQuery(query);
                            pFObjectOfModel = query.getParameter<IPFBehavior>("Object", null);
                            if (pFObjectOfModel == null)
                                continue;

                            pFObjects.Add(pFObjectOfModel);
                        }

                        {
                            pFObjectOfModel.IsChangeNotificationEnabled = false;
                            pFObjectOfModel.setParent(objectManager);
                            pFObjectOfModel.PFName = name;
                            pFObjectOfModel.BehaviorIndex = pFObject.Index;
                            pFObjectOfModel.SafetyZones = pFObject.SafetyZones;
                            pFObjectOfModel.IsChangeNotificationEnabled = true;
                        }
                    }
                }
            }

            List<IObject> objectsToAdd = new List<IObject>();
            for (int i = 0; i < pFObjects.Count; i++)
            {
                var behavior = pFObjects[i];
                if (pfObjects.All(obj => obj.Name != behavior.PFName) && behavior.getParent() is IPFBehaviorManager)
                {
                    objectsToAdd.Add(behavior);
                }
            }
            if (objectsToAdd.Count > 0)
            {
                CQuery query = new CQuery((int)QueryCode.DELETE_OBJECT);
                query.setParameter("Objects", objectsToAdd);
                MessageBus.sendQuery(query);
            }
        }

        /// <summary>
        /// Syncs rooms by name and sends their people count over time. Rooms the file no longer
        /// lists are deleted. Room areas come from the Pathfinder images, worked out before the
        /// sync.
        /// </summary>
        private void addPFObjects(IScenario scenario, List<PF.Objects.CPFRoom> pfObjects, ControlsHelper.ProgressBarHelper progressBarHelper)
        {
            if (pfObjects == null || pfObjects.Count == 0 || scenario == null)
                return;

            IObject objectManager = scenario.getChild<IPFRoomManager>();
            if (objectManager == null)
            {
                ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. ObjectManager not found in scenario " + scenario.getName());
                return;
            }

            List<KeyValuePair<string, double>> names_areas = new List<KeyValuePair<string, double>>();
            // Areas are worked out from the floor edges of the images. When no images are
            // available the list stays empty and room areas are not changed.
            using (ControlsHelper.ProgressBarHelper roomProgressBarHelper = progressBarHelper.CreateSubProgressBarHelper(2))
            {
                PathFinderToDXF.PathFinderImages pathFinderImages = scenario.GetPathFinderImages(roomProgressBarHelper);
                if (pathFinderImages != null)
                {
                    List<KeyValuePair<PathFinderToDXF.CPFFloor, PathFinderToDXF.CPFSectionEdges>> tabs = pathFinderImages.GetEdgesByFloor(roomProgressBarHelper);
                    names_areas = pathFinderImages.GetAllRoomsArea(tabs);
                }
            }

            List<IPFRoom> pFObjects = new List<IPFRoom>();
            objectManager.getAllChildsCast<IPFRoom>(pFObjects);


            for (int i = 0; i < pfObjects.Count; i++)
            {
                var pFObject = pfObjects[i];
                if (pFObject != null)
                {
                    string name = pFObject.Name;
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        IPFRoom pFObjectOfModel = pFObjects.FirstOrDefault(obj => obj.PFName == name);

                        if (pFObjectOfModel == null)
                        {
                            CQuery query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPFRoom");
                            MessageBus.sendQuery(query);
                            pFObjectOfModel = query.getParameter<IPFRoom>("Object", null);
                            if (pFObjectOfModel == null)
                                continue;

                            pFObjects.Add(pFObjectOfModel);
                        }
                        pFObjectOfModel.IsChangeNotificationEnabled = false;
                        pFObjectOfModel.setParent(objectManager);
                        pFObjectOfModel.PFName = name;
                        pFObjectOfModel.IsChangeNotificationEnabled = true;

                        List<IDataRecord> data = new List<IDataRecord>();
                        // Each PersonCount pair gives one record: the key is the time and the
                        // value is the count.
                        data.Capacity = pFObject.PersonCount.Count;
                        foreach (KeyValuePair<double, double> personcount in pFObject.PersonCount)
                        {
                            IDataRecord dataRecord = new CDataRecord();
                            dataRecord.SourceID = pFObject.Name;
                            dataRecord.SourceFilePrefix = "room";
                            dataRecord.ParameterName = "PEOPLE_COUNT";
                            dataRecord.RelativeTime = personcount.Key;
                            dataRecord.Value = personcount.Value;
                            dataRecord.Tag = "PF";
                            data.Add(dataRecord);
                        }
                        string id = scenario.getId();
                        if (data.Count > 0)
                        {
                            CQuery q = new CQuery((int)QueryCode.ADD_DATA_RECORDS, "DataRecords", data);
                            q.setParameter("SectionId", id);
                            MessageBus.sendQuery(q);
                        }
                    }
                }
            }

            List<IObject> objectsToAdd = new List<IObject>();
            for (int i = 0; i < pFObjects.Count; i++)
            {
                var room = pFObjects[i];
                // Unlike the other overloads, there is no parent check here: every model room
                // whose PFName is not in the file is deleted.
                if (pfObjects.All(obj => obj.Name != room.PFName))
                {
                    objectsToAdd.Add(room);
                }
            }
            if (objectsToAdd.Count > 0)
            {
                CQuery query = new CQuery((int)QueryCode.DELETE_OBJECT);
                query.setParameter("Objects", objectsToAdd);
                MessageBus.sendQuery(query);
            }
            // Each room gets the area of the first entry with the same name. Rooms with no entry
            // keep their old area.
            foreach (var room in pFObjects)
            {
                int ind = names_areas.FindIndex(x => x.Key == room.PFName);
                if (ind >= 0)
                    room.Area = names_areas[ind].Value;
            }

            MessageBus.sendQuery(new CQuery(4116));
        }

        /// <summary>
        /// Syncs people. A model person is found by PFID first, and by name only if that person has
        /// no ID yet. Each person gets its ID, name and jam times, has its evacuation path cleared,
        /// and gets one JAM_TIME_MAX_CONTINUOUS record at time 0. Then people with a negative ID,
        /// or whose ID or name is no longer in the file, are deleted, and the people count is
        /// updated.
        /// </summary>
        private void addPFObjects(IScenario scenario, List<PF.Objects.CPFPeople> pfObjects)
        {
            if (pfObjects == null || pfObjects.Count == 0 || scenario == null)
                return;

            IObject objectManager = scenario.getChild<IPFPeopleManager>();
            if (objectManager == null)
            {
                ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. ObjectManager not found in scenario " + scenario.getName());
                return;
            }

            List<IPFPeople> pFObjects = new List<IPFPeople>();
            objectManager.getAllChildsCast<IPFPeople>(pFObjects);

            for (int i = 0; i < pfObjects.Count; i++)
            {
                var pFObject = pfObjects[i];
                if (pFObject != null)
                {
                    string name = pFObject.Name;
                    int id = pFObject.ID;
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        IPFPeople pFObjectOfModel = pFObjects.FirstOrDefault(obj => obj.PFID == id);
                        if (pFObjectOfModel == null)
                        {
                            pFObjectOfModel = pFObjects.FirstOrDefault(obj => obj.getName() == name);
                            // Matching by name is only for people without an ID. For example, a
                            // model person "Occ 5" with ID 7 does not take a file entry "Occ 5"
                            // with ID 9: a new person is created, and the old one is later deleted
                            // because ID 7 is gone.
                            if (pFObjectOfModel != null && pFObjectOfModel.PFID >= 0) // по имени привязываются только люди без ID
                                pFObjectOfModel = null;
                        }
                        if (pFObjectOfModel == null)
                        {
                            CQuery query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPFPeople");
                            MessageBus.sendQuery(query);
                            pFObjectOfModel = query.getParameter<IPFPeople>("Object", null);
                            if (pFObjectOfModel == null)
                                continue;

                            pFObjects.Add(pFObjectOfModel);
                        }

                        {
                            pFObjectOfModel.IsChangeNotificationEnabled = false;
                            pFObjectOfModel.PFID = pFObject.ID;
                            pFObjectOfModel.setParent(objectManager);
                            pFObjectOfModel.PFName = name;
                            pFObjectOfModel.JamTime = pFObject.JamTimeMaxContinuous;
                            pFObjectOfModel.JamTimeTotal = pFObject.JamTimeTotal;

                            pFObjectOfModel.IsChangeNotificationEnabled = true;
                            // The path is cleared here because the position import adds points to
                            // it. Without this, a new import would add to the old path.
                            pFObjectOfModel.EvacuationPath.Clear();
                            
                            List<IDataRecord> data = new List<IDataRecord>();
                            {
                                IDataRecord dataRecord = new CDataRecord();
                                dataRecord.SourceID = pFObject.Name;
                                dataRecord.SourceFilePrefix = "people";
                                dataRecord.ParameterName = "JAM_TIME_MAX_CONTINUOUS";
                                dataRecord.RelativeTime = 0d;
                                dataRecord.Value = pFObject.JamTimeMaxContinuous;
                                dataRecord.Tag = "PF";
                                data.Add(dataRecord);
                            }
                            string sectionId = scenario.getId();
                            if (data.Count > 0)
                            {
                                CQuery q = new CQuery((int)QueryCode.ADD_DATA_RECORDS, "DataRecords", data);
                                q.setParameter("SectionId", sectionId);
                                MessageBus.sendQuery(q);
                            }
                        }
                    }
                }
            }

            List<IObject> objectsToAdd = new List<IObject>();
            for (int i = 0; i < pFObjects.Count; i++)
            {
                // A person is deleted if any one check fails: negative ID, an ID the file lacks,
                // or a name the file lacks. ID and name are checked separately, not as a pair.
                bool mustbe_moved = false;
                var people = pFObjects[i];
                if (people.PFID < 0)
                    mustbe_moved = true;
                int id = people.PFID;
                if (!pfObjects.Any(p => p.ID == id))
                    mustbe_moved = true;
                string name = people.PFName;
                if (!pfObjects.Any(p => p.Name == name))
                    mustbe_moved = true;
                if (mustbe_moved)
                    objectsToAdd.Add(people);
            }
            if (objectsToAdd.Count > 0)
            {
                CQuery query = new CQuery((int)QueryCode.DELETE_OBJECT);
                query.setParameter("Objects", objectsToAdd);
                MessageBus.sendQuery(query);
            }
            MessageBus.sendQuery(new CQuery(4116));
            scenario.updatePeopleCount();
        }

        /// <summary>
        /// Runs addPFObjectsFast once for each occupant's list of positions. The group records and
        /// the floor, room, door and region lists are gathered once and shared by all the calls.
        /// </summary>
        private void AddAllOccupantsPositionsFast(IScenario scenario, Dictionary<int, List<PF.Objects.CPFOccupantPosition>> pfAllOccupantsPositions)
        {
            var q = new CQuery(4152);
            MessageBus.sendQuery(q);
            var _groupRecords = q.getParameter<List<MobilityGroupRecord>>("GroupRecords", new List<MobilityGroupRecord>());

            List<IPFFloor> pFFloors = new List<IPFFloor>();
            List<IPFRoom> pFRooms = new List<IPFRoom>();
            List<IPFDoor> pFDoors = new List<IPFDoor>();
            List<IPFRegion> pFRegions = new List<IPFRegion>();
            scenario.getChild<IPFFloorManager>().getAllChildsCast<IPFFloor>(pFFloors);
            scenario.getAllChildsCast<IPFRoom>(pFRooms);
            scenario.getAllChildsCast<IPFDoor>(pFDoors);

            IObject objectManager = scenario.getChild<IPFPeopleManager>();
            if (objectManager == null)
            {
                ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. ObjectManager not found in scenario " + scenario.getName());
            }

            List<IPFPeople> pFObjects = new List<IPFPeople>();
            objectManager.getAllChildsCast<IPFPeople>(pFObjects);

            objectManager.getAllChildsCast<IPFRegion>(pFRegions);

            foreach (var positions in pfAllOccupantsPositions)
            {
                addPFObjectsFast(scenario, positions.Value, pFObjects, pFFloors, pFRooms, pFDoors, pFRegions, _groupRecords);
            }
        }
        /// <summary>
        /// Adds the point only if no point already in the path is closer than eps in 3D, and
        /// returns whether it was added. With eps 0.01 and (0,0,0) already in the path, (0.005,0,0)
        /// is rejected and (0.01,0,0) is added, because the distance test is strict. Each call
        /// scans the whole path.
        /// </summary>
        public bool AddUniqOccupantPosition(List<PFO.CPFOccupantPosition> EvacuationPath, PFO.CPFOccupantPosition point, double eps)
        {
            int index = EvacuationPath.FindIndex(p =>
            {
                double dx = p.X - point.X;
                double dy = p.Y - point.Y;
                double dz = p.Z - point.Z;
                return Math.Sqrt(dx * dx + dy * dy + dz * dz) < eps;
            });
            if (index < 0)
                EvacuationPath.Add(point);
            return index < 0;
        }

        /// <summary>
        /// Эту функцию необходимо вызывать до нанесения пути движения на графику
        /// </summary>
        internal List<PFO.CPFOccupantPosition> LimitOccupantPositionPointsCount(List<PFO.CPFOccupantPosition> EvacuationPath, int maxPathPoints)
        {
            // drag is the step between kept points. With 10 points and a limit of 4, drag = 10 / 3
            // ≈ 3.33, and the counter keeps points 0, 4 and 7. Point 9 is then added as the last
            // point, giving 4 points. When drag is at most 1, the same list object is returned
            // unchanged; that includes an empty list.
            double drag = (double)EvacuationPath.Count / (maxPathPoints-1);
            if (drag >1)
            {
                List<PFO.CPFOccupantPosition> res = new List<PFO.CPFOccupantPosition>();
                double counter = 1;// 1 нужно, чтобы взять первый элемент цикла
                foreach (PFO.CPFOccupantPosition person in EvacuationPath)
                {
                    --counter;
                    if (counter <= 0)// вследствие округлений counter может не стать равным нулю точно, а будет < 0.
                    {
                        res.Add(person);
                        // важно, чтобы counter плавал, так точки будут распределены по пути равномерно.
                        counter = drag + counter;
                    }
                }
                // The last point is always kept, so the thinned path still ends where the occupant
                // stopped.
                if (EvacuationPath.Last()!= res.Last())
                    res.Add(EvacuationPath.Last());
                return res;
            }
            return EvacuationPath;
        }
        /// <summary>
        /// Works through one occupant's positions in time order. It finds the model person, applies
        /// the mobility group's minimum speeds, and adds up jam time. It records the start room and
        /// floor, region and door visits, the door-to-door distances, and a thinned evacuation
        /// path. Records before the first one that matches a model person are skipped.
        /// </summary>
        private void addPFObjectsFast(IScenario scenario, List<PF.Objects.CPFOccupantPosition> pfObjects, List<IPFPeople> peoples, List<IPFFloor> floors, List<IPFRoom> rooms, List<IPFDoor> doors, List<IPFRegion> regions, List<MobilityGroupRecord> groupRecords)
        {
            IPFPeople people = null;
            // Defaults used until the person's mobility group record replaces them.
            double _minVelocity = 0.55;
            double _minVelocityStairUp = 999;
            double _minVelocityStairDown = 999;
            double _minVelocityRampUp = 999;
            double _minVelocityRampDown = 999;
            double t0 = 0; double counti0 = 0;

            double jamTimeMobilityGroup = 0;
            double jamTimeTotalMobilityGroup = 0;

            bool movedEnabled = false;
            bool isJam = false;

            string prevLocation = string.Empty;
            string location = string.Empty;
            string destination = string.Empty;

            IPFObject prevPFObject = null;


            double last_distance = 0;
            double delta_time = 0;
            PF.Objects.CPFOccupantPosition levelPosition = null;
            bool isMovingUp = false;
            // Sets the starting direction: the last record whose Z differs from the first decides
            // whether the occupant rises, measured from the first record. If all records have the
            // same Z, levelPosition stays null and the stair and ramp speed limits are never used.
            for (int p_count = 1; p_count < pfObjects.Count; p_count++)
            {
                if (Math.Abs(pfObjects[0].Z - pfObjects[p_count].Z) > 0.001)//то есть они не равны
                {
                    isMovingUp = pfObjects[0].Z < pfObjects[p_count].Z;
                    levelPosition = pfObjects[0];
                }
            }

            List<PF.Objects.CPFOccupantPosition> evacuation_path = new List<PF.Objects.CPFOccupantPosition>();
            rsk.Data.CEvacuationPathsHelper evacHelper = new rsk.Data.CEvacuationPathsHelper(null);
            for (int counti = 0; counti < pfObjects.Count; counti++)
            {
                var ppp = pfObjects[counti];

                if (people == null)
                {
                    people = peoples.FirstOrDefault((p)=>p.PFID == ppp.Id && p.PFName == ppp.Name);
                    if (people == null)
                        continue;
                    // Group minimum speeds replace the defaults once, when the person is first
                    // found.
                    MobilityGroupRecord mGroupRecord = people.getMobilityGroupRecord(groupRecords);
                    _minVelocity = mGroupRecord.MinVelocity;
                    _minVelocityStairUp = mGroupRecord.MinVelocityStairUp;
                    _minVelocityStairDown = mGroupRecord.MinVelocityStairDown;
                    _minVelocityRampUp = mGroupRecord.MinVelocityRampUp;
                    _minVelocityRampDown = mGroupRecord.MinVelocityRampDown;
                    IPFRoom pFRoom = rooms.FirstOrDefault((r) => r.PFName.Equals(ppp.Location));
                    if (pFRoom != null)
                        prevPFObject = pFRoom;
                    // The gap between the first two records is used below to skip unknown-door
                    // reporting for closely spaced records.
                    if (pfObjects.Count > 1)
                        delta_time = (double)(pfObjects[1].Time - pfObjects[0].Time);
                }
                if (people != null)
                {
                    AddUniqOccupantPosition(evacuation_path, ppp, 0.01);
                }
                double velocity = (double)ppp.V;

                // Jam counting starts only after the first record with V of at least 0.001, so
                // standing still before moving is not counted.
                if (!movedEnabled && velocity >= 0.001)
                    movedEnabled = true;

                if (movedEnabled)
                {
                    double _minVelocity_cut = _minVelocity;
                    // The level and direction are updated on each Z change while moving. On stair
                    // or ramp terrain, the minimum speed used depends on whether the occupant is
                    // going up or down.
                    if (Math.Abs(velocity) > 0.0000001 && levelPosition != null)
                    {
                        if (Math.Abs(levelPosition.Z - ppp.Z) > 0.0000001)
                        {
                            isMovingUp = levelPosition.Z < ppp.Z;
                            levelPosition = ppp;
                        }
                        switch (ppp.Terrain)
                        {
                            case Parser.PF.Objects.CPFOccupantPosition.TerrainType.stair:
                                _minVelocity_cut = isMovingUp ? _minVelocityStairUp : _minVelocityStairDown;
                                break;
                            case Parser.PF.Objects.CPFOccupantPosition.TerrainType.ramp:
                                _minVelocity_cut = isMovingUp ? _minVelocityRampUp : _minVelocityRampDown;
                                break;
                            default:
                                break;
                        }
                    }
                    // A record slower than the limit while active starts or continues a jam. For a
                    // limit of 0.55 and records at t=10 with V=0.3, t=11 with V=0.2, and t=12 with
                    // V=1.0, the jam starts at 10, the total becomes 1 and then 2, and the longest
                    // run is 2.
                    if (velocity < _minVelocity_cut && ppp.IsActive)
                    {
                        if (isJam)
                        {
                            jamTimeTotalMobilityGroup += (double)ppp.Time - t0;
                            t0 = (double)ppp.Time;
                            double count = t0 - counti0;
                            if (count > jamTimeMobilityGroup)
                                jamTimeMobilityGroup = count;
                        }
                        else
                        {
                            isJam = true;
                            counti0 = (double)ppp.Time;
                            t0 = (double)ppp.Time;
                        }
                    }
                    else
                    {
                        // The first faster record still adds the time since the last slow record,
                        // and then ends the jam.
                        if (isJam)
                        {
                            jamTimeTotalMobilityGroup += (double)ppp.Time - t0;
                            t0 = (double)ppp.Time;
                            double count = t0 - counti0;
                            if (count > jamTimeMobilityGroup)
                                jamTimeMobilityGroup = count;
                        }
                        isJam = false;
                    }
                }

                location = ppp.Location;

                // The first non-empty location becomes the person's room. Its floor is the last
                // floor in list order, starting from the second, whose Z is at or below the
                // record's Z; it is 0 if none is.
                if (string.IsNullOrEmpty(destination) && !string.IsNullOrEmpty(location))
                {
                    destination = location;
                    people.RoomName = destination;
                    people.FloorIndex = 0;
                    for (int floorCounter = 1; floorCounter < floors.Count; floorCounter++)
                    {
                        IPFFloor fl = floors[floorCounter];
                        if ((double)ppp.Z >= fl.Z)
                            people.FloorIndex = fl.FloorIndex;
                    }
                }

                if (counti == 0)
                    prevLocation = location;

                double time = (double)ppp.Time;

                // When regions overlap, the last region in the list whose box contains the point
                // is recorded for this time.
                IPFRegion matchingRegion = null;
                foreach (IPFRegion region in regions)
                {
                    if (region.MinZ > ppp.Z)
                        continue;
                    if (region.MaxZ < ppp.Z)
                        continue;
                    if (region.MinX <= ppp.X && region.MinY <= ppp.Y && region.MaxX >= ppp.X && region.MaxY >= ppp.Y)
                    {
                        matchingRegion = region;
                    }
                }
                if (matchingRegion != null)
                    people.PeopleTravel.Add(time, matchingRegion);

                // When the room changes, the nearest door that links the old and the new room,
                // within 10 units, is taken as the door passed through.
                if (prevLocation != location)
                {
                    IPFDoor current_rskPFDoor = null;
                    double min_distance = double.NaN;
                    {
                        foreach (IPFDoor door in doors)
                        {
                            string doorName1 = door.LinkedRoomName1;
                            string doorName2 = door.LinkedRoomName2;

                            if (location != doorName1 && location != doorName2)
                                continue;

                            if (prevLocation != doorName1 && prevLocation != doorName2)
                                continue;

                            double dist = Math.Sqrt((door.X - ppp.X) * (door.X - ppp.X) + (door.Y - ppp.Y) * (door.Y - ppp.Y) + (door.Z - ppp.Z) * (door.Z - ppp.Z));

                            if (dist > 10)//дверь разделяет эти комнаты, но находится слишком далеко
                                continue;
                            if (double.IsNaN(min_distance) || min_distance > dist)
                            {
                                current_rskPFDoor = door;
                                min_distance = dist;
                            }
                        }
                    }

                    if (current_rskPFDoor == null)
                    {
                        // A change of room with no matching door is reported under the previous
                        // room's name in the query's UnknownNearestDoorPositions list.
                        // Precondition: the current query must carry that list. The KeyValuePair
                        // is a copy, but its Value list is shared, so adding a name changes the
                        // stored entry.
                        if (!ppp.ReportRefugeReached || !string.IsNullOrEmpty(location))
                        {
                            if (delta_time > 0.1)
                            {
                                List<KeyValuePair<string, List<string>>> UnknownNearestDoorPositions = _CurrentQuery.getParameter<List<KeyValuePair<string, List<string>>>>("UnknownNearestDoorPositions");
                                KeyValuePair<string, List<string>> kvp;
                                if (UnknownNearestDoorPositions.Any(x => x.Key == prevLocation))
                                {
                                    kvp = UnknownNearestDoorPositions.Find(x => x.Key == prevLocation);
                                    kvp.Value.Add(people.PFName);
                                }
                                else
                                {
                                    kvp = new KeyValuePair<string, List<string>>(prevLocation, new List<string>());
                                    kvp.Value.Add(people.PFName);
                                    UnknownNearestDoorPositions.Add(kvp);
                                }

                            }
                        }
                    }
                    prevLocation = location;
                    if (current_rskPFDoor != null)
                    {
                        people.PeopleTravel.Add(time, current_rskPFDoor);
                        people.ExitName = current_rskPFDoor.getName();
                        // The door keeps the start time of the person who reached it earliest: it
                        // is replaced when still NaN, or when this passage is earlier than the
                        // recorded one.
                        if (double.IsNaN(current_rskPFDoor.StartEvacuationTime) || current_rskPFDoor.StartEvacuationTimePeopleTime > time)
                        {
                            current_rskPFDoor.IsChangeNotificationEnabled = false;
                            current_rskPFDoor.StartEvacuationTime = people.StartEvacuationTime;
                            current_rskPFDoor.StartEvacuationTimePeopleTime = time;
                            current_rskPFDoor.IsChangeNotificationEnabled = true;
                        }
                        // The distance added is the travel since the previous room or door. If
                        // ppp.Distance is 12.5 at this door and it was 4.0 at the previous one,
                        // 8.5 is recorded between the two.
                        if (prevPFObject != null && prevPFObject != current_rskPFDoor)
                        {
                            scenario.AddDoorDistanceValue(prevPFObject, current_rskPFDoor, (double)ppp.Distance - last_distance);
                            prevPFObject = current_rskPFDoor;
                            last_distance = (double)ppp.Distance;
                        }
                    }
                }
            }
            // The path is thinned to the MaxPathPoints of a new CEvacuationPathsHelper before it
            // is added to the person. If no record matched a person the path is empty, and nothing
            // is added.
            evacuation_path = LimitOccupantPositionPointsCount(evacuation_path, evacHelper.MaxPathPoints);
            evacuation_path.ForEach(position =>
            {
                people.EvacuationPath.Add(position);
            });

            if (people != null)
            {
                people.JamTimeMobilityGroup = jamTimeMobilityGroup;
                people.JamTimeTotalMobilityGroup = jamTimeTotalMobilityGroup;
            }
        }

        /// <summary>
        /// Gathers the group records and the scenario's floor, room, door and region lists, then
        /// processes one occupant's positions with addPFObjectsFast.
        /// </summary>
        private void addPFObjects(IScenario scenario, List<PF.Objects.CPFOccupantPosition> pfObjects)
        {
            var q = new CQuery(4152);
            MessageBus.sendQuery(q);
            var _groupRecords = q.getParameter<List<MobilityGroupRecord>>("GroupRecords", new List<MobilityGroupRecord>());

            List<IPFFloor> pFFloors = new List<IPFFloor>();
            List<IPFRoom> pFRooms = new List<IPFRoom>();
            List<IPFDoor> pFDoors = new List<IPFDoor>();
            List<IPFRegion> pFRegions = new List<IPFRegion>();
            scenario.getChild<IPFFloorManager>().getAllChildsCast<IPFFloor>(pFFloors);
            scenario.getAllChildsCast<IPFRoom>(pFRooms);
            scenario.getAllChildsCast<IPFDoor>(pFDoors);
            scenario.getAllChildsCast<IPFRegion>(pFRegions);

            IObject objectManager = scenario.getChild<IPFPeopleManager>();
            if (objectManager == null)
            {
                ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. ObjectManager not found in scenario " + scenario.getName());
                return;
            }

            List<IPFPeople> pFObjects = new List<IPFPeople>();
            objectManager.getAllChildsCast<IPFPeople>(pFObjects);

            addPFObjectsFast(scenario, pfObjects, pFObjects, pFFloors, pFRooms, pFDoors, pFRegions, _groupRecords);
        }

        /// <summary>
        /// Syncs graph nodes. A node is found by PFID, then by name; missing nodes are created and
        /// their fields copied. Nodes are then deleted if their ID is negative, or if their ID or
        /// their name no longer appears in the file.
        /// </summary>
        private void addPFObjects(IScenario scenario, List<PFO.CPFNode> pfObjects)
        {
            if (pfObjects == null || pfObjects.Count == 0 || scenario == null)
                return;

            IObject objectManager = scenario.getChild<IPFNodeManager>();
            if (objectManager == null)
            {
                ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. ObjectManager not found in scenario " + scenario.getName());
                return;
            }

            List<IPFNode> pFObjects = new List<IPFNode>();
            objectManager.getAllChildsCast<IPFNode>(pFObjects);

            for (int i = 0; i < pfObjects.Count; i++)
            {
                var pFObject = pfObjects[i];
                if (pFObject != null)
                {
                    string name = pFObject.Name;
                    int id = pFObject.Index;

                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        IPFNode pFObjectOfModel = pFObjects.FirstOrDefault(obj => obj.PFID == id);
                        if (pFObjectOfModel == null)
                            pFObjectOfModel = pFObjects.FirstOrDefault(obj => obj.getName() == name);
                        if (pFObjectOfModel == null)
                        {
                            CQuery query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPFNode");
                            MessageBus.sendQuery(query);
                            pFObjectOfModel = query.getParameter<IPFNode>("Object", null);
                            if (pFObjectOfModel == null)
                                continue;

                            pFObjects.Add(pFObjectOfModel);
                        }

                        {
                            pFObjectOfModel.IsChangeNotificationEnabled = false;
                            pFObjectOfModel.PFID = pFObject.Index;
                            pFObjectOfModel.PFName = name;
                            pFObjectOfModel.DisplayIndex = pFObject.DisplayIndex;
                            pFObjectOfModel.AnimationID = pFObject.AnimationID;
                            pFObjectOfModel.MaxOccupantCountInPers = pFObject.MaxOccupantCountInPers;
                            pFObjectOfModel.MaxOccupantDensityInPers_m2 = pFObject.MaxOccupantDensityInPers_m2;
                            pFObjectOfModel.setParent(objectManager);
                        }
                    }
                }
            }

            List<IObject> objectsToAdd = new List<IObject>();
            for (int i = 0; i < pFObjects.Count; i++)
            {
                bool mustbe_moved = false;
                var node = pFObjects[i];
                if (node.PFID < 0)
                    mustbe_moved = true;
                int id = node.PFID;
                if (pfObjects.FirstOrDefault(p=>p.Index==id)==null)
                    mustbe_moved = true;
                string name = node.PFName;
                if (pfObjects.FirstOrDefault(p => p.Name == name) == null)
                    mustbe_moved = true;
                if (mustbe_moved)
                    objectsToAdd.Add(node);
            }
            if (objectsToAdd.Count > 0)
            {
                CQuery query = new CQuery((int)QueryCode.DELETE_OBJECT);
                query.setParameter("Objects", objectsToAdd);
                MessageBus.sendQuery(query);
            }
        }

        /// <summary>
        /// Places doors on the navigation graph. Each door node is matched to a model door through
        /// its node's description, with a stair's floor added in front when needed. The door is
        /// then set at the middle of the node's edge, and its two linked room names come from the
        /// node's neighbours. Precondition: doorNodes is not null, because only the other lists are
        /// checked.
        /// </summary>
        private void addPFObjects(IScenario scenario, List<PFO.CPFNode> nodes, List<PFO.CPFVertex> vertexes, List<PFO.CPFEdge> edges, List<PFO.CPFDoorNode> doorNodes, List<PFO.CPFFloor> floors, List<PF.Objects.CPFStair> stairs)
        {
            if (scenario == null)
                return;

            if (nodes == null)
                return;

            if (vertexes == null)
                return;

            if (edges == null)
                return;

            List<IPFDoor> pFDoors = new List<IPFDoor>();
            scenario.getAllChildsCast<IPFDoor>(pFDoors);


            // Filled with nulls, so alldoors[i] lines up with doorNodes[i] even when no door
            // matches.
            List<IPFDoor> alldoors = new List<IPFDoor>(new IPFDoor[doorNodes.Count]);
            for (int i = 0; i < doorNodes.Count; i++)
            {
                List<PFO.CPFNode> cFNodes = nodes.FindAll(x => x.Index == doorNodes[i].NodeIndex);
                PFO.CPFNode node = cFNodes.FirstOrDefault();
                if (node != null)
                {
                    string description = node.Description;
                    
                    if (string.IsNullOrEmpty(description))
                    {
                        // A node without a description uses its name. The node is changed too, so
                        // later PFName comparisons with Description see the same value.
                        description = node.Name;
                        node.Description = description;
                    }

                    // A description without "->" has no floor, so stairs one or two indices below
                    // the node are searched. Those are the positions removeStairsAndStairDoors
                    // uses for stair doors.
                    if (!description.Contains("->"))// ищем лестницу
                    {
                        int stair_index = -1;
                        for (int stair_count = 1; stair_count < 3; stair_count++)
                        {
                            int stair_id = node.Index - stair_count;
                            stair_index = stairs.FindIndex(x => x.ID == stair_id);
                            if (stair_index >=0)
                                break;
                        }
                        if (stair_index >= 0)
                        {
                            int pos = stairs[stair_index].ID;
                            PFO.CPFNode nodeStairArea = nodes[pos];
                            List<string> names = new List<string>();
                            PFNameHelper.GetNames(nodeStairArea.Description, names);
                            // The floor is the first name part of the stair node's description.
                            // For a stair whose description gives "Floor 2" and a door description
                            // "D1", the key becomes "Floor 2->D1". nodes[pos] uses the stair ID as
                            // a list position, so position must equal node index.
                            description = names[0] + "->" + node.Description;
                        }
                    }

                    // FloorName + "->" + PFName is tried first; a bare PFName match is the
                    // fallback. A matched door is removed from the candidates, so no model door is
                    // given to two door nodes.
                    List<IPFDoor> doors = pFDoors.FindAll(x => x.FloorName + "->" + x.PFName == description);
                    if (doors.Count == 0)
                        doors = pFDoors.FindAll(x=>x.PFName == node.Description);

                    IPFDoor door = doors.FirstOrDefault();
                    if (door != null)
                    {
                        alldoors[i] = door;
                        pFDoors.Remove(door);
                    }
                }
            }
            for (int i = 0; i < alldoors.Count; i++)
            {
                IPFDoor door = alldoors[i];
                PFO.CPFDoorNode doorNode = doorNodes[i];
                if (door != null)
                {
                    // The node is looked up by list position here, so this also relies on node
                    // positions matching their Index values.
                    PFO.CPFNode node = nodes[doorNode.NodeIndex];
                    
                    // Выставляем координаты двери по середине ребра
                    PFO.CPFEdge edge = edges.FirstOrDefault(x=> x.NodeIndex == node.Index);
                    if (edge != null)
                    {
                        PFO.CPFVertex vertex1 = vertexes.FirstOrDefault(v => v.Index == edge.Vertex1Index);
                        PFO.CPFVertex vertex2 = vertexes.FirstOrDefault(v => v.Index == edge.Vertex2Index);
                        if (vertex1 != null && vertex2 != null)
                        {
                            // Midpoint of the edge: vertices (0,0,0) and (2,4,0) put the door at
                            // (1,2,0).
                            double x = (vertex1.X + vertex2.X) / 2;
                            double y = (vertex1.Y + vertex2.Y) / 2;
                            double z = (vertex1.Z + vertex2.Z) / 2;
                            door.IsChangeNotificationEnabled = false;
                            door.X = x; door.Y = y; door.Z = z;
                            door.IsChangeNotificationEnabled = true;
                        }
                    }

                    // Room links are cleared first. A neighbour value of -1 means no room, so that
                    // side stays empty.
                    door.LinkedRoomName1 = door.LinkedRoomName2 = string.Empty;
                    if (doorNode.LinkedNode1 != -1)
                    {
                        door.LinkedRoomName1 = nodes[doorNode.LinkedNode1].Name;
                    }
                    if (doorNode.LinkedNode2 != -1)
                    {
                        door.LinkedRoomName2 = nodes[doorNode.LinkedNode2].Name;
                    }
                }
            }
        }
        /// <summary>
        /// Copies the occupant data from the geometry file onto people already in the model,
        /// matched by PFID and then by PFName. New people are not created here. StartEvacuationTime
        /// is set from the behaviour delay.
        /// </summary>
        private void addPFObjects(IScenario scenario, List<PFO.CPFOccupant> pfObjects)
        {
            if (pfObjects == null || pfObjects.Count == 0 || scenario == null)
                return;

            IObject objectManager = scenario.getChild<IPFPeopleManager>();
            if (objectManager == null)
            {
                ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. ObjectManager not found in scenario " + scenario.getName());
                return;
            }

            List<IPFPeople> pFObjects = new List<IPFPeople>();
            objectManager.getAllChildsCast<IPFPeople>(pFObjects);

            foreach (PFO.CPFOccupant people in pfObjects)
            {
                string name = people.Name;
                int peopleID = people.Index;
                IPFPeople pFObjectOfModel = pFObjects.FirstOrDefault(p => p.PFID == peopleID);
                if (pFObjectOfModel == null)
                    pFObjectOfModel = pFObjects.FirstOrDefault(p => p.PFName == name);
                if (pFObjectOfModel != null)
                {
                    pFObjectOfModel.IsChangeNotificationEnabled = false;
                    pFObjectOfModel.StartEvacuationTime = people.Delay;
                    pFObjectOfModel.Radius = people.Radius;
                    pFObjectOfModel.ProfileName = people.ProfileName;
                    pFObjectOfModel.IsChangeNotificationEnabled = true;
                    // These fields are set after notifications are turned back on, so their
                    // changes are announced.
                    pFObjectOfModel.Velocity = people.Velocity;
                    pFObjectOfModel.Square = people.Square;
                    pFObjectOfModel.BehaviorIndex = people.BehaviorIndex;
                }
            }
        }

        /// <summary>
        /// Sets each existing person's radius from the parameter file, and its area as a circle of
        /// that radius. Unmatched entries are ignored.
        /// </summary>
        private void addPFObjects(IScenario scenario, List<PFO.CPFOccupantParams> pfObjects)
        {
            if (pfObjects == null || pfObjects.Count == 0 || scenario == null)
                return;

            IObject objectManager = scenario.getChild<IPFPeopleManager>();
            if (objectManager == null)
            {
                ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. ObjectManager not found in scenario " + scenario.getName());
                return;
            }

            List<IPFPeople> pFObjects = new List<IPFPeople>();
            objectManager.getAllChildsCast<IPFPeople>(pFObjects);

            foreach (PFO.CPFOccupantParams people in pfObjects)
            {
                string name = people.Name;
                int peopleID = people.Index;
                IPFPeople pFObjectOfModel = pFObjects.FirstOrDefault(p => p.PFID == peopleID);
                if (pFObjectOfModel == null)
                    pFObjectOfModel = pFObjects.FirstOrDefault(p => p.PFName == name);
                if (pFObjectOfModel != null)
                {
                    pFObjectOfModel.Radius = people.OccupantRadius;
                    pFObjectOfModel.Square = Math.PI * people.OccupantRadius * people.OccupantRadius;
                }
            }
        }

        /// <summary>
        /// The largest MaxTime among profile summaries goes to every floor screenshot. Other kinds
        /// of results count as 0, so profile times of 120 and 95 give 120.
        /// </summary>
        private void UpdateEvacuationTime(IScenario scenario, List<PFO.CSummaryResult> pfObjects)
        {
            if (pfObjects.Count > 0)
            {
                double max_time = pfObjects.Max(x =>  (x is Parser.PF.Objects.CPFProfileSummaryResult) ? ((Parser.PF.Objects.CPFProfileSummaryResult)x).MaxTime: 0);
                List<IPFFloorScreenshot> floors = new List<IPFFloorScreenshot>();
                scenario.getAllChildsCast<IPFFloorScreenshot>(floors);
                floors.ForEach(x => x.MaxTime = max_time);
            }
        }

        /// <summary>
        /// Finds a summary result for each Pathfinder object in the scenario and copies its first
        /// and last times, total use, average flow and evacuation time onto it. Profiles and
        /// behaviours also get their counts, times and distances.
        /// </summary>
        private void addPFObjects(IScenario scenario, List<PFO.CSummaryResult> pfObjects)
        {
            if (pfObjects == null || pfObjects.Count == 0 || scenario == null)
                return;
            List<IPFObject> objectsOfModel = new List<IPFObject>();
            scenario.getAllChildsCast<IPFObject>(objectsOfModel);
            for (int i = 0; i < objectsOfModel.Count; i++)
            {
                IPFObject pFObjectOfModel = objectsOfModel[i];
                string objectName = pFObjectOfModel.PFName;

                PFO.CSummaryResult matchingPFObject = null;

                // Candidates have the object's CleanName and either no floor or the object's
                // floor.
                var searchResult = pfObjects.FindAll(x => x.CleanName.Equals(objectName) && (string.IsNullOrEmpty(x.FloorName) || pFObjectOfModel.FloorName == x.FloorName));

                for (int j = 0; j < searchResult.Count; j++)
                {
                    if ((pFObjectOfModel is IPFBehavior) && (searchResult[j] is Parser.PF.Objects.CPFBehaviorSummaryResult)) { matchingPFObject = searchResult[j]; break; }
                    if ((pFObjectOfModel is IPFDoor) && (searchResult[j] is PFO.CPFDoorSummaryResult)) { matchingPFObject = searchResult[j]; break; }
                    if ((pFObjectOfModel is IPFRoom) && (searchResult[j] is PFO.CPFRoomSummaryResult)) { matchingPFObject = searchResult[j]; break; }
                    if ((pFObjectOfModel is IPFProfile) && (searchResult[j] is PFO.CPFProfileSummaryResult)) { matchingPFObject = searchResult[j]; break; }
                }
                // When no candidate has the matching kind, the first candidate that is not a
                // behaviour result is used.
                if (searchResult.Count > 0 && matchingPFObject == null)
                {
                    for (int j = 0; j < searchResult.Count; j++)
                        if (!(searchResult[j] is PFO.CPFBehaviorSummaryResult))
                        { matchingPFObject = searchResult[j]; break; }
                }

                if (matchingPFObject == null)
                    matchingPFObject = pfObjects.FirstOrDefault(x => x.Name.StartsWith(objectName));

                if (matchingPFObject != null)
                {
                    if (matchingPFObject is PF.Objects.CPFProfileSummaryResult)
                    {
                        PFO.CPFProfileSummaryResult tmp = matchingPFObject as PFO.CPFProfileSummaryResult;
                        IPFProfile tmpp = pFObjectOfModel as IPFProfile;
                        if (tmpp != null)
                        {
                            tmpp.PeopleCount = tmp.PeopleCount;
                            tmpp.MinTime = tmp.MinTime;
                            tmpp.MaxTime = tmp.MaxTime;
                            tmpp.MinDistance = tmp.MinDistance;
                            tmpp.MaxDistance = tmp.MaxDistance;
                        }
                    }
                    if (matchingPFObject is PF.Objects.CPFBehaviorSummaryResult)
                    {
                        PFO.CPFBehaviorSummaryResult tmp = matchingPFObject as PFO.CPFBehaviorSummaryResult;
                        IPFBehavior tmpp = pFObjectOfModel as IPFBehavior;
                        if (tmpp != null)
                        {
                            tmpp.PeopleCount = tmp.PeopleCount;
                            tmpp.MinTime = tmp.MinTime;
                            tmpp.MaxTime = tmp.MaxTime;
                            tmpp.MinDistance = tmp.MinDistance;
                            tmpp.MaxDistance = tmp.MaxDistance;
                        }
                    }
                    pFObjectOfModel.IsChangeNotificationEnabled = false;
                    pFObjectOfModel.FirstPeopleTime = matchingPFObject.FirstIn;
                    pFObjectOfModel.LastPeopleTime = matchingPFObject.LastOut;
                    pFObjectOfModel.TotalPeopleCount = matchingPFObject.TotalUse;
                    pFObjectOfModel.MeanFlowRate = matchingPFObject.FlowAvg;
                    pFObjectOfModel.EvacuationTime = matchingPFObject.LastOut;
                    pFObjectOfModel.IsChangeNotificationEnabled = true;
                }
            }
        }

        /// <summary>
        /// Syncs floors. If the floor manager is missing, it is created and placed under the
        /// Pathfinder objects manager. Model floors whose index, name and Z all match a parsed
        /// floor are kept, and all others are deleted. Missing floors are created, and each floor's
        /// Z is then set.
        /// </summary>
        private void addPFObjects(IScenario scenario, List<PF.Objects.CPFFloor> pfObjects)
        {
            if (pfObjects == null || pfObjects.Count == 0 || scenario == null)
                return;

            IObject objectManager = scenario.getChild<IPFFloorManager>();
            if (objectManager == null)
            {
                CQuery query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPFFloorManager");
                MessageBus.sendMessage((int)MessageCode.QUERY, query);
                objectManager = query.getParameter<IObject>("Object");
                IObject PFObjectsManager = scenario.getChild<IPFObjectsManager>();
                if (objectManager != null && PFObjectsManager != null)
                    objectManager.setParent(PFObjectsManager);
                else
                {
                    ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. ObjectManager not found in scenario " + scenario.getName());
                    return;
                }
            }

            List<IPFFloor> pFObjects = new List<IPFFloor>();
            List<IPFFloor> pFObjects_no_exist = new List<IPFFloor>();
            objectManager.getAllChildsCast<IPFFloor>(pFObjects);

            pfObjects.ForEach(pfObject =>
            {
                // Z is compared for exact equality, so a floor whose height changes is deleted and
                // created again, not updated.
                IPFFloor pFObjectofModel = pFObjects.Find(o=>o.FloorIndex==pfObject.Index && o.FloorName == pfObject.Name && o.Z == pfObject.Z);
                if (pFObjectofModel != null)
                {
                    pFObjects.Remove(pFObjectofModel);
                    pFObjects_no_exist.Add(pFObjectofModel);
                }
            });
            if (pFObjects.Count > 0) // удаление этажей, которых больше нет
            {
                CQuery q = new CQuery((int)QueryCode.DELETE_OBJECT);
                q.setParameter("Objects", new List<IObject>(pFObjects)); MessageBus.sendQuery(q);
            }

            for(int i=0;i<pfObjects.Count;i++)           
            {
                var pfObject = pfObjects[i];
                if (pfObject != null)
                {
                    IPFFloor pFObjectOfModel = null;
                    {
                        pFObjectOfModel = pFObjects_no_exist.FirstOrDefault(o => o.FloorIndex == pfObject.Index && o.FloorName == pfObject.Name && o.Z == pfObject.Z);
                        if (pFObjectOfModel == null)
                        {
                            CQuery query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPFFloor");
                            MessageBus.sendQuery(query);
                            pFObjectOfModel = query.getParameter<IPFFloor>("Object", null);
                            if (pFObjectOfModel == null)
                                continue;
                            pFObjectOfModel.setParent(objectManager);
                            pFObjectOfModel.FloorIndex = pfObject.Index;
                            pFObjectOfModel.PFName = pFObjectOfModel.FloorName = pfObject.Name;
                        }

                        if (pFObjectOfModel != null)
                        {
                            pFObjectOfModel.Z = pfObject.Z;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates or updates one screenshot per floor that has a bounding box in the Pathfinder
        /// images. Screenshots whose name matches no parsed floor are deleted. The cut box runs
        /// from the floor's Z to just below the next floor. Precondition: the parsed floors are
        /// sorted by ascending Z.
        /// </summary>
        private void addPFFloorScreeshot(IScenario scenario, List<PFO.CPFFloor> pfObjects)
        {
            if (pfObjects == null || pfObjects.Count == 0 || scenario == null)
                return;

            IObject objectManager = scenario.getChild<IPFFloorScreenshotManager>();
            if (objectManager == null)
            {
                CQuery query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPFFloorScreenshotManager");
                MessageBus.sendMessage((int)MessageCode.QUERY, query);
                objectManager = query.getParameter<IObject>("Object");
                
                IObject PFObjectsManager = scenario.getChild<IPFObjectsManager>();
                if (objectManager != null && PFObjectsManager != null)
                    objectManager.setParent(PFObjectsManager);
                else
                {
                    ErrorBus.addError(MessagePriority.High, "rskImportPathFinderFileExecutor. ObjectManager not found in scenario " + scenario.getName());
                    return;
                }
            }

            List<IPFFloorScreenshot> pFObjects = new List<IPFFloorScreenshot>();
            List<IPFFloorScreenshot> pFObjects_no_exist = new List<IPFFloorScreenshot>();
            objectManager.getAllChildsCast<IPFFloorScreenshot>(pFObjects);

            pfObjects.ForEach(pfObject =>
            {
                IPFFloorScreenshot pFObjectofModel = pFObjects.Find(o => o.getName() == pfObject.Name);
                if (pFObjectofModel != null)
                {
                    pFObjects.Remove(pFObjectofModel);
                    pFObjects_no_exist.Add(pFObjectofModel);
                }
            });
            if (pFObjects.Count > 0) // удаление снимков этажей, которых больше нет
            {
                CQuery q = new CQuery((int)QueryCode.DELETE_OBJECT);
                q.setParameter("Objects", new List<IObject>(pFObjects)); MessageBus.sendQuery(q);
            }
            pFObjects.Clear();

            PathFinderToDXF.PathFinderImages pathFinderImages;
            List<KeyValuePair<PathFinderToDXF.CPFFloor, PathFinderToDXF.CPFSectionEdges>> tabs;
            // Precondition: images must be available. GetEdgesByFloor is called on the result
            // without a null check.
            using (ControlsHelper.ProgressBarHelper progressBarHelper = new ControlsHelper.ProgressBarHelper(1, 0, 100))
            {
                pathFinderImages = scenario.GetPathFinderImages(progressBarHelper);
                tabs = pathFinderImages.GetEdgesByFloor(progressBarHelper);
            }
            for (int i = 0; i < pfObjects.Count; i++)
            {
                var pfObject = pfObjects[i];
                if (pfObject != null)
                {
                    // The floor name is changed by MakeAcceptableName so that it matches the names
                    // used for the image edge groups.
                    string floorName = AutoCad.Utils.MakeAcceptableName(pfObject.Name);
                    PathFinderToDXF.CPFSectionEdges tab = tabs.Find(x => x.Key.Name == floorName).Value;
                    double optimal_min_x, optimal_max_x, optimal_min_y, optimal_max_y, optimal_min_z, optimal_max_z;
                    // A floor with no edge group or no box gets no screenshot, and a kept
                    // screenshot for it is left unchanged.
                    if (tab != null && pathFinderImages.GetBox(tab, out optimal_min_x, out optimal_min_y, out optimal_min_z, out optimal_max_x, out optimal_max_y, out optimal_max_z))
                    {
                        IPFFloorScreenshot pFObjectofModel = null;

                        pFObjectofModel = pFObjects_no_exist.FirstOrDefault(o => o.getName() == pfObject.Name);

                        if (pFObjectofModel == null)
                        {
                            CQuery query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPFFloorScreenshot");
                            MessageBus.sendQuery(query);
                            pFObjectofModel = query.getParameter<IPFFloorScreenshot>("Object", null);
                            if (pFObjectofModel == null)
                                continue;
                        }

                        pFObjectofModel.setParent(objectManager);
                        pFObjectofModel.setName(pfObject.Name);
                        pFObjectofModel.Order = pfObject.Index;
                        // The centre is the middle of the box, truncated to two decimals.
                        pFObjectofModel.CenterX = ((optimal_min_x + optimal_max_x) / 2).Truncate(2);
                        pFObjectofModel.CenterY = ((optimal_min_y + optimal_max_y) / 2).Truncate(2);
                        pFObjectofModel.CutBoxMinX = optimal_min_x;
                        pFObjectofModel.CutBoxMaxX = optimal_max_x;
                        pFObjectofModel.CutBoxMinY = optimal_min_y;
                        pFObjectofModel.CutBoxMaxY = optimal_max_y;
                        pFObjectofModel.CutBoxMinZ = pfObject.Z;
                        if (i + 1 < pfObjects.Count)
                            // небольшое смещение ниже следующего этажа
                            pFObjectofModel.CutBoxMaxZ = pfObjects[i + 1].Z - 0.000001;
                        else if (!double.IsNaN(optimal_max_z))
                        {
                            // не допускаем слишком малую высоту
                            if (Math.Abs(optimal_max_z - pfObject.Z) < 1)
                                optimal_max_z = pfObject.Z + 1;
                            // For the top floor, the box top is used, but at least 1 above the
                            // floor. A floor at 7 with a box top of 7.4 gets 8.
                            pFObjectofModel.CutBoxMaxZ = optimal_max_z;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the list of occupant track files next to the scenario's Pathfinder file. The
        /// list is cleared first, so a missing file name or file leaves it empty. With IsAllInOne,
        /// the single path "&lt;name&gt;_occupants_detailed.csv" is listed whether or not it
        /// exists. Otherwise every file matching "&lt;name&gt;_occupant_*.csv" is listed; for
        /// "b.pth" that includes "b_occupant_12.csv".
        /// </summary>
        private void updateOccupantsResourcesList(IQuery query)
        {
            IScenario currentScenario = query.getParameter<IScenario>("Scenario");
            if (currentScenario == null)
                return;
            IPFObjectsManager PFObjectsManager = currentScenario.getChildCast<IPFObjectsManager>();
            if (PFObjectsManager == null)
                return;

            CResourceListProperty resourceProp = PFObjectsManager.getProperty<CResourceListProperty>();
            if (resourceProp == null)
                return;

            resourceProp.removeAllResourcePaths();

            string fileName = currentScenario.PfFileName;
            if (String.IsNullOrWhiteSpace(fileName))
                return;
            if (!File.Exists(fileName))
                return;
            string fileNameDir = Path.GetDirectoryName(fileName);
            string fileNameNoExt = Path.GetFileNameWithoutExtension(fileName);

            bool isAllInOne = query.getParameter<bool>("IsAllInOne", false);
            if (isAllInOne)
            {
                string occupantFile = Path.Combine(fileNameDir, fileNameNoExt + "_occupants_detailed.csv");
                resourceProp.setResourcePath(occupantFile);
            }
            else
            {
                string[] foundfiles = Directory.GetFiles(fileNameDir, fileNameNoExt + "_occupant_*.csv");
                foreach (var occupantFile in foundfiles)
                {
                    resourceProp.setResourcePath(occupantFile);
                }
            }
        }
    }
}
