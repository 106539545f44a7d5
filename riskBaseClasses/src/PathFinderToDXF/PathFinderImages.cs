/*
 * Geometry is read by OpenPFFile into section parsers, which are then kept in fields.
 * GetEdgesByFloor splits the edges into height bands, one band per floor, and most queries and the
 * plan layout take that split as input. SetCurrentFloor fills the shared _current list with plan
 * objects, each tagged with a layer, and GetBitmap, SaveBitmap and SaveAsDXF only read that list.
 * So the calls must come in this order: open the file, split the edges by floor, lay out the plan,
 * then draw or save it. Opening a file again, or laying out again, replaces the earlier plan.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using OpenCvSharp;
using rsk.Objects;
using telrara.Controls;

namespace PathFinderToDXF
{
    /// <summary>
    /// The Pathfinder geometry of a scenario: the geometry file's vertices, edges, nodes, stairs,
    /// floors and navigation mesh. It answers questions on floors, rooms, stairs and ramps, and lays
    /// out a plan (SetCurrentFloor) that is drawn as an image or written as DXF. Plan objects lie in
    /// layers: Geometry, RoomNames, RenameRooms (names replaced by the caller), Dimension,
    /// CalculationPoints, People, PlaceOfFire, CombustionSurface, EvacuationPaths.
    /// </summary>
    public class PathFinderImages
    {
        /// <summary>
        /// A room: its vertices and the triangles of its navigation mesh.
        /// </summary>
        public class RoomPoints
        {
            /// <summary>
            /// One navigation-mesh triangle, with its corners in file coordinates.
            /// </summary>
            public class Triangle
            {
                public Point3f Point1 { get; set; }
                public Point3f Point2 { get; set; }
                public Point3f Point3 { get; set; }
            }

            public List<Point3f> Points { get; set; }
            public List<Triangle> Triangles { get; set; }
        }

        /// <summary>
        /// A named point supplied by the caller; SetCurrentFloor draws it as a red cross when its Z
        /// lies in the height band being drawn.
        /// </summary>
        public class CalculationPoint
        {
            public Point3f Location { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Heights are compared with this slack, in the file's units. Floor heights are rounded to
        /// two decimals when parsed, so a vertex sitting right at a floor height can fall a hair
        /// below it.
        /// </summary>
        private const double FloorTolerance = 0.01;

        private CPFSectionVerteces _verteces = new CPFSectionVerteces();
        private CPFSectionStairs _stairs = new CPFSectionStairs();
        private CPFSectionNavMesh _navMesh = new CPFSectionNavMesh();
        private CPFSectionEdges _edges = new CPFSectionEdges();
        private CPFSectionFloors _floors = new CPFSectionFloors();
        /// <summary>
        /// The laid-out plan. SetCurrentFloor fills it, the drawing and DXF methods read it, and
        /// OpenPFFile clears it.
        /// </summary>
        private List<IPFGeometryObject> _current = new List<IPFGeometryObject>();

        public CPFSectionNodes SectionNodes { get; private set; } = new CPFSectionNodes();
        public IScenario Scenario { get; set; }
        public List<CalculationPoint> CalculationPoints { get; set; } = new List<CalculationPoint>();
        /// <summary>
        /// Profiles of people with reduced mobility, drawn in their own colour.
        /// </summary>
        public List<string> MGNList { get; } = new List<string>();
        public bool IsDrawPeople { get; set; }
        public bool IsDrawPlaceOfFire { get; set; } = true;
        public bool IsDrawCombustionSurface { get; set; } = true;
        /// <summary>
        /// A plan taller than wide is turned to lie across the image unless this is set.
        /// </summary>
        public bool IsLockRotation { get; set; }
        /// <summary>
        /// The long side of the plan image in pixels.
        /// </summary>
        public float PIXELS_SIZE { get; set; } = 2000f;

        /// <summary>
        /// Reads the geometry file; an empty name drops what was read before.
        /// </summary>
        public void OpenPFFile(string fileName, ProgressBarHelper progressBarHelper)
        {
            // Every section parser is replaced, so data from an earlier file never mixes with the
            // new one, even when the new name is empty or missing.
            _verteces = new CPFSectionVerteces();
            SectionNodes = new CPFSectionNodes();
            _stairs = new CPFSectionStairs();
            _navMesh = new CPFSectionNavMesh();
            _edges = new CPFSectionEdges();
            _floors = new CPFSectionFloors();
            _current.Clear();
            // On an empty or missing file name the method returns before the progress step,
            // leaving every section empty.
            if (string.IsNullOrWhiteSpace(fileName) || !File.Exists(fileName))
                return;

            // Every line is offered to every section. Each section notices the "[...]" header
            // lines on its own and parses only the lines under its own header, so the order of
            // sections in the file does not matter.
            CPFSectionBase[] sections = { _verteces, SectionNodes, _stairs, _navMesh, _edges, _floors };
            foreach (string line in File.ReadLines(fileName))
            {
                foreach (CPFSectionBase section in sections)
                    section.ParseLine(line);
            }
            // The progress bar advances once for the whole file, not once per line.
            if (progressBarHelper != null)
                progressBarHelper.Step();
        }

        private List<CPFFloor> getFloors()
        {
            // The list is a copy, so the sort below never reorders the parsed floors.
            List<CPFFloor> floors = new List<CPFFloor>(_floors.Floors);
            // A file without a [floors] section is given one floor named "0" at the lowest
            // possible height. Every Z then maps to index 0 and all edges land on that floor.
            if (floors.Count == 0)
                floors.Add(new CPFFloor() { Index = 0, Name = "0", Z = double.MinValue });
            // Sorting by height is what getFloorIndex relies on. The list built by GetEdgesByFloor
            // is sorted the same way, so an index from one lines up with the other.
            floors.Sort((a, b) => a.Z.CompareTo(b.Z));
            return floors;
        }

        /// <summary>
        /// The floor whose height band (from its Z up to the next floor's) holds z; below the
        /// lowest floor, the lowest.
        /// </summary>
        private static int getFloorIndex(List<CPFFloor> floors, double z)
        {
            // Starting at 0 means a height below every floor goes to the lowest floor.
            int index = 0;
            for (int i = 0; i < floors.Count; i++)
            {
                // Because floors are sorted upward, the last match is the highest floor not above
                // z. Example with floors at 0, 3 and 6: z = 2.995 passes 3 <= 3.005 and gets index
                // 1; z = 7 gets index 2; z = -1 matches nothing and keeps 0.
                if (floors[i].Z <= z + FloorTolerance)
                    index = i;
            }
            return index;
        }

        /// <summary>
        /// The edges of each floor, floors by height; an edge belongs to the floor of its lower
        /// vertex.
        /// </summary>
        public List<KeyValuePair<CPFFloor, CPFSectionEdges>> GetEdgesByFloor(ProgressBarHelper progressBarHelper)
        {
            List<CPFFloor> floors = getFloors();
            // The result has one entry per floor, in the same order as getFloors, each with its
            // own empty edge collection. A floor with no edges still appears.
            List<KeyValuePair<CPFFloor, CPFSectionEdges>> result = floors.ConvertAll(f => new KeyValuePair<CPFFloor, CPFSectionEdges>(f, new CPFSectionEdges()));
            foreach (CPFEdge edge in _edges.Edges)
            {
                // Taking the lower vertex puts an edge that joins two floors, such as one along a
                // stair, on the floor it starts from.
                double z = Math.Min(_verteces[edge.VertecesIndexes[0]].Z, _verteces[edge.VertecesIndexes[1]].Z);
                result[getFloorIndex(floors, z)].Value.Edges.Add(edge);
            }
            if (progressBarHelper != null)
                progressBarHelper.Step();
            return result;
        }

        /// <summary>
        /// Every room's name and area, floor by floor.
        /// </summary>
        public List<KeyValuePair<string, double>> GetAllRoomsArea(List<KeyValuePair<CPFFloor, CPFSectionEdges>> edgesByFloor)
        {
            if (edgesByFloor == null)
                return new List<KeyValuePair<string, double>>();
            // The navigation mesh measures the rooms of each floor using that floor's edges; the
            // lists for all floors are joined in floor order.
            return edgesByFloor.SelectMany(floor => _navMesh.GetRoomsArea(floor, _verteces, SectionNodes)).ToList();
        }

        /// <summary>
        /// The navigation-mesh triangles of the ramps.
        /// </summary>
        public List<CPFNavMesh> FindRamps()
        {
            // Triangles of every mesh object are pooled, so ramps from different objects come back
            // together in one flat list.
            return _navMesh.NavMeshes.Values.SelectMany(triangles => triangles).Where(t => t.Type == "ramp").ToList();
        }

        /// <summary>
        /// The type of an object of the file: its navigation-mesh type ("room", "stair", "ramp") or
        /// its edge type ("door", "exit_door", ...); empty when the id is unknown.
        /// </summary>
        public string GetTypeByID(int id)
        {
            List<CPFNavMesh> triangles;
            // A mesh object's type is read from its first triangle. An id that has no triangles
            // falls through to the edges.
            if (_navMesh.NavMeshes.TryGetValue(id, out triangles) && triangles.Count > 0)
                return triangles[0].Type;
            // The first edge with this object id decides the type.
            CPFEdge edge = _edges.Edges.Find(e => e.ObjectID == id);
            return edge == null ? string.Empty : edge.Type;
        }

        /// <summary>
        /// The box that holds the vertices of the edges; false when there are none.
        /// </summary>
        public bool GetBox(CPFSectionEdges edges, out double minX, out double minY, out double minZ, out double maxX, out double maxY, out double maxZ)
        {
            // Starting from the opposite extremes lets the first vertex set both the minimum and
            // the maximum. With no vertices the outputs keep these extremes, so callers must check
            // the return value before using the box.
            minX = minY = minZ = double.MaxValue;
            maxX = maxY = maxZ = double.MinValue;
            // Each vertex is counted once, even when several edges share it.
            List<int> indexes = edges.GetAllEdgeIndexes();
            foreach (int index in indexes)
            {
                CPFVertex v = _verteces[index];
                minX = Math.Min(minX, v.X); minY = Math.Min(minY, v.Y); minZ = Math.Min(minZ, v.Z);
                maxX = Math.Max(maxX, v.X); maxY = Math.Max(maxY, v.Y); maxZ = Math.Max(maxZ, v.Z);
            }
            return indexes.Count > 0;
        }

        /// <summary>
        /// Each stair: the floor it starts from, its name, its height and the widths of its two
        /// doors (the two nodes that follow it).
        /// </summary>
        public List<IStairDataReport> GetStairsWidthLength()
        {
            List<IStairDataReport> result = new List<IStairDataReport>();
            List<CPFFloor> floors = getFloors();
            foreach (KeyValuePair<int, List<CPFNavMesh>> stair in _navMesh.NavMeshes)
            {
                // Only mesh objects whose first triangle is a stair are reported.
                if (stair.Value.Count == 0 || stair.Value[0].Type != "stair")
                    continue;
                // Heights come from every corner of every triangle. Shared corners repeat, which
                // does not affect the minimum or maximum.
                List<double> heights = stair.Value.SelectMany(t => new[] { t.Vertex1, t.Vertex2, t.Vertex3 }).Select(i => _verteces[i].Z).ToList();
                List<double> widths = new List<double>();
                foreach (CPFEdge edge in _edges.Edges)
                {
                    // The doors of a stair are edges whose object id is one or two above the
                    // stair's id and whose type ends in "door", which covers "door" and
                    // "exit_door". Each such edge adds its length as a width, so the list can hold
                    // more or fewer than two widths.
                    if ((edge.ObjectID == stair.Key + 1 || edge.ObjectID == stair.Key + 2) && edge.Type.EndsWith("door"))
                        widths.Add(CPFVertex.Length(_verteces[edge.VertecesIndexes[0]], _verteces[edge.VertecesIndexes[1]]));
                }
                // The floor is taken from the stair's lowest corner, and Height is the difference
                // between its highest and lowest corners. Example: corners at Z 0 and 3.2 give
                // Height 3.2 and the floor whose band holds 0.
                result.Add(new CStairDataReport()
                {
                    FloorName = floors[getFloorIndex(floors, heights.Min())].Name,
                    Name = SectionNodes.GetNameByID(stair.Key),
                    Height = heights.Max() - heights.Min(),
                    Widths = widths
                });
            }
            return result;
        }

        /// <summary>
        /// The vertices of the room that holds the point and, in roomName, its name; an empty list
        /// when no room holds it, null when the geometry library fails.
        /// </summary>
        public List<System.Windows.Media.Media3D.Point3D> FindRoomByPointTrueGeom(System.Windows.Media.Media3D.Point3D point, ref string roomName)
        {
            List<System.Windows.Media.Media3D.Point3D> result = new List<System.Windows.Media.Media3D.Point3D>();
            try
            {
                // The per-floor split is rebuilt on every call, and the same sorted floor order is
                // used to pick the floor holding point.Z.
                List<KeyValuePair<CPFFloor, CPFSectionEdges>> edgesByFloor = GetEdgesByFloor(null);
                KeyValuePair<CPFFloor, CPFSectionEdges> floor = edgesByFloor[getFloorIndex(getFloors(), point.Z)];
                // The test is done in plan (X and Y). Z is used only to choose the floor.
                Point2f location = new Point2f((float)point.X, (float)point.Y);
                foreach (KeyValuePair<int, RoomPoints> room in _navMesh.MakeTrueGeometryVertex(floor, _verteces))
                {
                    foreach (RoomPoints.Triangle triangle in room.Value.Triangles)
                    {
                        Point2f[] contour = { new Point2f(triangle.Point1.X, triangle.Point1.Y), new Point2f(triangle.Point2.X, triangle.Point2.Y), new Point2f(triangle.Point3.X, triangle.Point3.Y) };
                        // With distance measurement off, PointPolygonTest returns a positive value
                        // inside, zero on the border and a negative value outside. A point on a
                        // triangle edge therefore counts as inside, and the first triangle that
                        // passes wins.
                        if (Cv2.PointPolygonTest(contour, location, false) >= 0)
                        {
                            // roomName is written only when a room is found; otherwise the
                            // caller's value is left as it was.
                            roomName = SectionNodes.GetNameByID(room.Key);
                            result.AddRange(room.Value.Points.Select(p => new System.Windows.Media.Media3D.Point3D(p.X, p.Y, p.Z)));
                            // All of the room's vertices are returned, not just the triangle that
                            // held the point.
                            return result;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure comes back as null, which callers can tell apart from the empty list
                // meaning that no room holds the point.
                return null;
            }
            return result;
        }

        public void AddCalculationPoint(ICalculationPoint point)
        {
            // Coordinates are narrowed to float to match Point3f.
            CalculationPoints.Add(new CalculationPoint() { Location = new Point3f((float)point.X, (float)point.Y, (float)point.Z), Name = point.getName() });
        }

        /// <summary>
        /// Lays out the plan of one floor (flat) or, for an empty floor name, of all floors (in 3D):
        /// its geometry, room and door names (a name found in replaceNames is shown as its value in
        /// the RenameRooms layer), stair dimensions, and the calculation points, people, fires and
        /// evacuation paths between bottomZ and topZ. The layers named in layersToDelete are left out.
        /// </summary>
        public void SetCurrentFloor(List<KeyValuePair<CPFFloor, CPFSectionEdges>> edgesByFloor, string floorName, Dictionary<string, string> replaceNames,
            List<TEvacuationPaths> evacuationPaths, double bottomZ, double topZ, string[] layersToDelete, ProgressBarHelper progressBarHelper)
        {
            // Each call replaces the whole plan, so a layout never keeps objects from an earlier
            // floor.
            _current.Clear();
            HashSet<string> deleted = new HashSet<string>(layersToDelete ?? new string[0]);
            // With a floor name, only that floor is drawn and its objects are flattened. Without
            // one, every floor is drawn and heights are kept.
            bool isFlat = !string.IsNullOrEmpty(floorName);
            // Floor names were cleaned with the same function when parsed, so cleaning the
            // requested name lets an unclean name still match its floor.
            string layerName = AutoCad.Utils.MakeAcceptableName(floorName);

            foreach (KeyValuePair<CPFFloor, CPFSectionEdges> floor in edgesByFloor)
            {
                if (isFlat && floor.Key.Name != layerName)
                    continue;
                addObjects(_navMesh.MakeGeometry(floor, _verteces, isFlat, 0), "Geometry");
                // Labels are skipped only when both label layers are deleted. If just one is
                // deleted, labels are still built and the unwanted ones are removed at the end.
                if (!deleted.Contains("RoomNames") || !deleted.Contains("RenameRooms"))
                {
                    foreach (CPFGeometryTextObject label in _navMesh.MakeLabels(floor, _verteces, SectionNodes, progressBarHelper, isFlat, 0))
                    {
                        string replacement;
                        // A label moves to RenameRooms only when its current name is a key of
                        // replaceNames; the name shown becomes the mapped value.
                        bool isReplaced = replaceNames != null && label.Name != null && replaceNames.TryGetValue(label.Name, out replacement);
                        if (isReplaced)
                            label.Name = replaceNames[label.Name];
                        label.Layer = isReplaced ? "RenameRooms" : "RoomNames";
                        _current.Add(label);
                    }
                }
                addObjects(_navMesh.MakeDimensionStair(floor, _verteces, SectionNodes, isFlat, 0), "Dimension");
            }

            // The band is half-open, from bottomZ up to just below topZ, both shifted down by the
            // tolerance. Example with bottomZ 0 and topZ 3: z = -0.005 is in, z = 2.995 is out
            // because it reaches 2.99.
            Func<double, bool> isInBand = z => z >= bottomZ - FloorTolerance && z < topZ - FloorTolerance;
            foreach (CalculationPoint point in CalculationPoints)
            {
                if (isInBand(point.Location.Z))
                    addMark(point.Location.X, point.Location.Y, isFlat ? 0 : point.Location.Z, 0.3, System.Drawing.Color.Red, point.Name, "CalculationPoints");
            }
            // People and fires come from the scenario's child objects, so nothing is drawn for
            // them without a scenario.
            if (Scenario != null && IsDrawPeople)
                addPeople(isInBand, isFlat);
            if (Scenario != null && (IsDrawPlaceOfFire || IsDrawCombustionSurface))
                addFires(isInBand, isFlat);
            if (evacuationPaths != null && evacuationPaths.Count > 0)
                addEvacuationPaths(evacuationPaths, isInBand, isFlat);

            // Deleted layers are removed after everything has been added, so any layer, including
            // Geometry, can be left out.
            _current.RemoveAll(o => deleted.Contains(o.Layer));
            if (progressBarHelper != null)
                progressBarHelper.Step();
        }

        private void addObjects(List<IPFGeometryObject> objects, string layer)
        {
            foreach (IPFGeometryObject geometryObject in objects)
            {
                // The layer given here overwrites whatever layer the object carried before.
                geometryObject.Layer = layer;
                _current.Add(geometryObject);
            }
        }

        private static CPFVertex vertex(double x, double y, double z)
        {
            return new CPFVertex() { X = x, Y = y, Z = z };
        }

        private void addPolyline(string layer, System.Drawing.Color color, params CPFVertex[] points)
        {
            _current.Add(new CPFGeometryObject(new List<CPFVertex>(points)) { Layer = layer, Color = color });
        }

        /// <summary>
        /// A cross of the given half-size at a point, with its name beside it.
        /// </summary>
        private void addMark(double x, double y, double z, double size, System.Drawing.Color color, string name, string layer)
        {
            // The two diagonals form an X that reaches size to each side of the point.
            addPolyline(layer, color, vertex(x - size, y - size, z), vertex(x + size, y + size, z));
            addPolyline(layer, color, vertex(x - size, y + size, z), vertex(x + size, y - size, z));
            if (!string.IsNullOrEmpty(name))
                _current.Add(new CPFGeometryTextObject() { Align = 1, Origin = vertex(x, y + 2 * size, z), Center = vertex(x, y + 2 * size, z), Name = name, Size = 2 * size, Color = color, Layer = layer });
        }

        /// <summary>
        /// Each occupant at the place where it starts: a square of its radius, red for the profiles
        /// in MGNList, green for the others.
        /// </summary>
        private void addPeople(Func<double, bool> isInBand, bool isFlat)
        {
            List<IPFPeople> people = new List<IPFPeople>();
            Scenario.getAllChildsCast(people);
            foreach (IPFPeople person in people)
            {
                if (!isInBand(person.START_Z))
                    continue;
                // A radius that is missing or not positive is drawn as 0.25.
                double r = person.Radius > 0 ? person.Radius : 0.25;
                double z = isFlat ? 0 : person.START_Z;
                System.Drawing.Color color = MGNList.Contains(person.ProfileName) ? System.Drawing.Color.Red : System.Drawing.Color.Green;
                // Five vertices, with the last equal to the first, close the square.
                addPolyline("People", color, vertex(person.START_X - r, person.START_Y - r, z), vertex(person.START_X + r, person.START_Y - r, z),
                    vertex(person.START_X + r, person.START_Y + r, z), vertex(person.START_X - r, person.START_Y + r, z), vertex(person.START_X - r, person.START_Y - r, z));
            }
        }

        /// <summary>
        /// The vents whose surface releases heat: their outline (combustion surface) and the place of
        /// fire, the vent's XYZ or else its centre.
        /// </summary>
        private void addFires(Func<double, bool> isInBand, bool isFlat)
        {
            List<IFDSSurf> surfs = new List<IFDSSurf>();
            Scenario.getAllChildsCast(surfs);
            // A surface counts as burning when it releases heat per unit area. Single quotes are
            // trimmed from both ids, so 'FIRE' and FIRE match.
            HashSet<string> burning = new HashSet<string>(surfs.Where(s => s.HRRPUA > 0 && s.FDSObjectId != null).Select(s => s.FDSObjectId.Trim('\'')));
            List<IFDSVent> vents = new List<IFDSVent>();
            Scenario.getAllChildsCast(vents);
            foreach (IFDSVent vent in vents)
            {
                // A vent is drawn only when its surface is burning and its lower Z lies in the
                // band.
                if (vent.SURF_ID == null || !burning.Contains(vent.SURF_ID.Trim('\'')) || !isInBand(vent.ZMin))
                    continue;
                double z = isFlat ? 0 : vent.ZMin;
                if (IsDrawCombustionSurface)
                {
                    // The outline is the vent's XY rectangle at its lower height, closed back to
                    // its first corner.
                    addPolyline("CombustionSurface", System.Drawing.Color.Orange, vertex(vent.XMin, vent.YMin, z), vertex(vent.XMax, vent.YMin, z),
                        vertex(vent.XMax, vent.YMax, z), vertex(vent.XMin, vent.YMax, z), vertex(vent.XMin, vent.YMin, z));
                }
                if (IsDrawPlaceOfFire)
                {
                    // The vent's XYZ point is used when both its X and Y are numbers; otherwise
                    // the centre of the rectangle is used.
                    bool isXYZ = !double.IsNaN(vent.XYZ_X) && !double.IsNaN(vent.XYZ_Y);
                    addMark(isXYZ ? vent.XYZ_X : (vent.XMin + vent.XMax) / 2, isXYZ ? vent.XYZ_Y : (vent.YMin + vent.YMax) / 2, z, 0.5, System.Drawing.Color.Red, string.Empty, "PlaceOfFire");
                }
            }
        }

        private void addEvacuationPaths(List<TEvacuationPaths> evacuationPaths, Func<double, bool> isInBand, bool isFlat)
        {
            foreach (TEvacuationPaths path in evacuationPaths)
            {
                List<CPFVertex> points = new List<CPFVertex>();
                foreach (System.Windows.Media.Media3D.Point3D p in path.Data)
                {
                    // Points outside the band are dropped and the rest are joined in their
                    // original order, so a path that leaves the band and comes back is drawn with
                    // a straight jump across the gap.
                    if (isInBand(p.Z))
                        points.Add(vertex(p.X, p.Y, isFlat ? 0 : p.Z));
                }
                // A single remaining point cannot make a line, so such paths are skipped.
                if (points.Count > 1)
                    _current.Add(new CPFGeometryObject(points) { Layer = "EvacuationPaths", Color = path.Color });
            }
        }

        /// <summary>
        /// Gives the points that define each object's extent: all vertices of a polyline, the
        /// centre of a text, and both ends of a dimension.
        /// </summary>
        private IEnumerable<CPFVertex> getPoints(IPFGeometryObject geometryObject)
        {
            if (geometryObject is CPFGeometryObject)
                return ((CPFGeometryObject)geometryObject).Points;
            if (geometryObject is CPFGeometryTextObject)
                return new[] { ((CPFGeometryTextObject)geometryObject).Center };
            // Anything that is neither a polyline nor a text is taken as a dimension.
            CPFGeometryDimensionObject dimension = (CPFGeometryDimensionObject)geometryObject;
            return new[] { dimension.Point1, dimension.Point2 };
        }

        /// <summary>
        /// Draws the laid-out plan on a white image whose long side is PIXELS_SIZE.
        /// </summary>
        public System.Drawing.Bitmap GetBitmap()
        {
            List<CPFVertex> all = _current.SelectMany(getPoints).ToList();
            // An empty plan yields a 1×1 image.
            if (all.Count == 0)
                return new System.Drawing.Bitmap(1, 1);
            double minX = all.Min(p => p.X), maxX = all.Max(p => p.X), minY = all.Min(p => p.Y), maxY = all.Max(p => p.Y);
            // A plan taller than wide is turned so its long side runs across the image.
            bool isRotated = !IsLockRotation && (maxY - minY) > (maxX - minX);
            double width = isRotated ? maxY - minY : maxX - minX;
            double height = isRotated ? maxX - minX : maxY - minY;
            const float margin = 20f;
            // The long side fills PIXELS_SIZE less the margins, and the 0.001 floor keeps a plan
            // of one point from dividing by zero. Example: a 50 × 20 plan with PIXELS_SIZE 2000
            // gives a scale of 1960 / 50 = 39.2 pixels per unit and a 2000 × 824 image.
            double scale = (PIXELS_SIZE - 2 * margin) / Math.Max(Math.Max(width, height), 0.001);
            // Unturned plans flip Y, because image rows grow downward. Turned plans map Y across
            // and X down, which also keeps the drawing from being mirrored.
            Func<CPFVertex, System.Drawing.PointF> toImage = p => isRotated
                ? new System.Drawing.PointF(margin + (float)((p.Y - minY) * scale), margin + (float)((p.X - minX) * scale))
                : new System.Drawing.PointF(margin + (float)((p.X - minX) * scale), margin + (float)((maxY - p.Y) * scale));

            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap((int)Math.Ceiling(width * scale + 2 * margin), (int)Math.Ceiling(height * scale + 2 * margin));
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
            {
                graphics.Clear(System.Drawing.Color.White);
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                foreach (IPFGeometryObject geometryObject in _current)
                {
                    if (geometryObject is CPFGeometryObject)
                    {
                        CPFGeometryObject polyline = (CPFGeometryObject)geometryObject;
                        using (System.Drawing.Pen pen = new System.Drawing.Pen(polyline.Color, 1.5f))
                            graphics.DrawLines(pen, polyline.Points.Select(toImage).ToArray());
                    }
                    else if (geometryObject is CPFGeometryDimensionObject)
                    {
                        CPFGeometryDimensionObject dimension = (CPFGeometryDimensionObject)geometryObject;
                        System.Drawing.PointF p1 = toImage(dimension.Point1), p2 = toImage(dimension.Point2);
                        graphics.DrawLine(System.Drawing.Pens.DarkGreen, p1, p2);
                        // Dimension text is 0.3 plan units high, scaled to pixels, and is centred
                        // on the middle of the line.
                        drawText(graphics, getDimensionText(dimension), new System.Drawing.PointF((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2), 0.3 * scale, System.Drawing.Color.DarkGreen);
                    }
                    else
                    {
                        CPFGeometryTextObject text = (CPFGeometryTextObject)geometryObject;
                        // Text height is given in plan units and scaled like the geometry.
                        drawText(graphics, text.Name, toImage(text.Center), text.Size * scale, text.Color);
                    }
                }
            }
            return bitmap;
        }

        private static void drawText(System.Drawing.Graphics graphics, string text, System.Drawing.PointF center, double height, System.Drawing.Color color)
        {
            if (string.IsNullOrEmpty(text))
                return;
            // Fonts smaller than 6 pixels are raised to 6 so labels stay readable on large plans.
            using (System.Drawing.Font font = new System.Drawing.Font("Arial", (float)Math.Max(6, height), System.Drawing.GraphicsUnit.Pixel))
            using (System.Drawing.Brush brush = new System.Drawing.SolidBrush(color))
            using (System.Drawing.StringFormat format = new System.Drawing.StringFormat() { Alignment = System.Drawing.StringAlignment.Center, LineAlignment = System.Drawing.StringAlignment.Center })
            {
                // AutoCAD's "\P" line breaks become real newlines, and the text is centred on the
                // point both ways.
                graphics.DrawString(text.Replace(AutoCad.AutoCADEnvironment.AutoCadNewLine, "\n"), font, brush, center, format);
            }
        }

        private static string getDimensionText(CPFGeometryDimensionObject dimension)
        {
            // Invariant culture with two decimals, so 1.5 becomes "1.50" with a dot. The image and
            // the DXF use the same text.
            return CPFVertex.Length(dimension.Point1, dimension.Point2).ToString("0.00", CultureInfo.InvariantCulture);
        }

        public void SaveBitmap(string fileName)
        {
            // The target folder is created first. The image is always written as PNG, whatever the
            // file's extension.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            using (System.Drawing.Bitmap bitmap = GetBitmap())
                bitmap.Save(fileName, System.Drawing.Imaging.ImageFormat.Png);
        }

        /// <summary>
        /// Writes the laid-out plan as an ASCII DXF (R12): a layer table, then lines for polylines and
        /// dimensions and single-line texts (a multi-line text becomes one text per line).
        /// </summary>
        public void SaveAsDXF(string fileName)
        {
            // Layer colours are AutoCAD Color Index numbers: 7 white or black, 5 blue, 3 green, 1
            // red, 30 orange and 6 magenta.
            Dictionary<string, int> layerColors = new Dictionary<string, int>()
            {
                { "Geometry", 7 }, { "RoomNames", 5 }, { "RenameRooms", 5 }, { "Dimension", 3 }, { "CalculationPoints", 1 },
                { "People", 3 }, { "PlaceOfFire", 1 }, { "CombustionSurface", 30 }, { "EvacuationPaths", 6 },
            };
            // UTF-8 is written without a byte-order mark.
            using (StreamWriter writer = new StreamWriter(fileName, false, new System.Text.UTF8Encoding(false)))
            {
                // DXF is a list of pairs, a group code and then its value, each on its own line.
                // Invariant culture keeps the decimal separator a dot.
                Action<int, object> pair = (code, value) =>
                {
                    writer.Write(code.ToString(CultureInfo.InvariantCulture) + "\r\n");
                    writer.Write(Convert.ToString(value, CultureInfo.InvariantCulture) + "\r\n");
                };
                Action<string, CPFVertex, CPFVertex> line = (layer, p1, p2) =>
                {
                    // Code 8 is the layer; codes 10, 20 and 30 give the start point and 11, 21 and
                    // 31 the end point.
                    pair(0, "LINE"); pair(8, layer);
                    pair(10, p1.X); pair(20, p1.Y); pair(30, p1.Z);
                    pair(11, p2.X); pair(21, p2.Y); pair(31, p2.Z);
                };
                Action<string, CPFVertex, double, string> text = (layer, center, height, value) =>
                {
                    string[] lines = value.Split(new[] { AutoCad.AutoCADEnvironment.AutoCadNewLine }, StringSplitOptions.None);
                    for (int i = 0; i < lines.Length; i++)
                    {
                        // Lines are stacked around the centre, one and a half heights apart.
                        // Example with two lines of height 0.5: offsets of +0.375 and -0.375.
                        double y = center.Y + (lines.Length / 2.0 - i - 0.5) * height * 1.5;
                        pair(0, "TEXT"); pair(8, layer);
                        pair(10, center.X); pair(20, y); pair(30, center.Z);
                        // Code 72 = 1 centres the text horizontally, and it is then placed at the
                        // second point (codes 11, 21, 31), so both points are written.
                        pair(40, height); pair(1, lines[i]); pair(72, 1);
                        pair(11, center.X); pair(21, y); pair(31, center.Z);
                    }
                };

                // $ACADVER AC1009 marks the file as R12.
                pair(0, "SECTION"); pair(2, "HEADER"); pair(9, "$ACADVER"); pair(1, "AC1009"); pair(0, "ENDSEC");
                // Code 70 gives the number of layer entries that follow.
                pair(0, "SECTION"); pair(2, "TABLES"); pair(0, "TABLE"); pair(2, "LAYER"); pair(70, layerColors.Count);
                foreach (KeyValuePair<string, int> layer in layerColors)
                {
                    pair(0, "LAYER"); pair(2, layer.Key); pair(70, 0); pair(62, layer.Value); pair(6, "CONTINUOUS");
                }
                pair(0, "ENDTAB"); pair(0, "ENDSEC");

                pair(0, "SECTION"); pair(2, "ENTITIES");
                foreach (IPFGeometryObject geometryObject in _current)
                {
                    if (geometryObject is CPFGeometryObject)
                    {
                        List<CPFVertex> points = ((CPFGeometryObject)geometryObject).Points;
                        // A polyline of n points becomes n - 1 separate LINE entities.
                        for (int i = 0; i + 1 < points.Count; i++)
                            line(geometryObject.Layer, points[i], points[i + 1]);
                    }
                    else if (geometryObject is CPFGeometryDimensionObject)
                    {
                        CPFGeometryDimensionObject dimension = (CPFGeometryDimensionObject)geometryObject;
                        line(geometryObject.Layer, dimension.Point1, dimension.Point2);
                        // The dimension's label sits at the 3D midpoint with a fixed height of
                        // 0.3.
                        CPFVertex middle = vertex((dimension.Point1.X + dimension.Point2.X) / 2, (dimension.Point1.Y + dimension.Point2.Y) / 2, (dimension.Point1.Z + dimension.Point2.Z) / 2);
                        text(geometryObject.Layer, middle, 0.3, getDimensionText(dimension));
                    }
                    else
                    {
                        CPFGeometryTextObject label = (CPFGeometryTextObject)geometryObject;
                        // Empty labels are skipped, as they are when drawing the image.
                        if (!string.IsNullOrEmpty(label.Name))
                            text(geometryObject.Layer, label.Center, label.Size, label.Name);
                    }
                }
                pair(0, "ENDSEC");
                // EOF ends the file after the last section.
                pair(0, "EOF");
            }
        }
    }
}
