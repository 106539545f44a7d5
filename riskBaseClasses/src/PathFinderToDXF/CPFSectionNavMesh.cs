/*
 * Parses the triangles of the "[navmesh]" section, groups them by room id, and turns them into
 * drawing objects and measurements for one floor at a time. doParse fills the shared _navmeshes
 * dictionary, so it must run over the section's lines before any builder method is called. The
 * builder methods take a floor's edge section and the shared vertex section. Most of them treat a
 * triangle as belonging to the floor only when all three of its vertex indexes are used by that
 * floor's edges. From those triangles they produce room outlines, room point and triangle sets,
 * room and door labels, room areas and stair dimensions. FindCenter chooses where a room label is
 * placed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using telrara.Controls;

namespace PathFinderToDXF
{
    /// <summary>
    /// Секция [navmesh] - содержит комнаты. Каждая комната - это добавление 3 вершин.
    /// Форматы:
    /// Вершина: <Идентификатор комнаты>:R <Индекс вершины 1> <Индекс вершины 2> <Индекс вершины 3>, где
    /// <br></br>Идентификатор комнаты: 0…65535
    /// <br></br>Индекс вершины 1, 2, 3: 0…65535
    /// </summary>
    public class CPFSectionNavMesh : CPFSectionBase
    {
        /// <summary>
        /// Комнаты
        /// Ключ - номер комнаты
        /// Значение - вершина, в состав которой входят три точки
        /// </summary>
        public Dictionary<int, List<CPFNavMesh>> NavMeshes
        {
            // Returns the live dictionary that doParse fills, not a copy, so any change a caller
            // makes to it is seen by every builder method.
            get
            {
                return _navmeshes;
            }
        }



        /// <summary>
        /// Комнаты
        /// Ключ - номер комнаты
        /// Значение - вершина, в состав которой входят три точки
        /// </summary>
        private Dictionary<int, List<CPFNavMesh>> _navmeshes = new Dictionary<int, List<CPFNavMesh>>();

        public CPFSectionNavMesh() : base()
        {
            // The header text that identifies this section.
            SectionName = "[navmesh]";
        }

        /// <summary>
        /// Обработчик чтения данных
        /// </summary>
        /// <param name="line">Очередная строка файла</param>
        /// <returns>true если строка относится к секции</returns>
        protected override bool doParse(string line)
        {
            // The flag is reset for every line, so a line that fails any check below returns
            // false.
            _section_finded = false;
            int split_index_center, int_result;
            // The integer before the colon has to parse, but its value is thrown away. The room id
            // is taken from the first token after the colon.
            split_index_center = line.IndexOf(':');
            if ((split_index_center != -1) && (int.TryParse(line.Substring(0, split_index_center), out int_result)))
            {
                // Example: "7: 3 R 10 11 12" splits into ["3","R","10","11","12"]. That gives room
                // id 3, type "R" and vertex indexes 10, 11 and 12.
                string[] splited = line.Substring(split_index_center + 1).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // Exactly five tokens are required. A line with fewer or more tokens is rejected
                // and nothing is stored.
                if (splited.Length == 5)
                {
                    bool is_ok = 1 != 0;
                    int id = 0, v1 = 0, v2 = 0, v3 = 0;
                    is_ok = is_ok && int.TryParse(splited[0], out id);
                    // The type token is stored as it is, with no check. MakeDimensionStair later
                    // compares it with "stair".
                    string type = splited[1];
                    if (is_ok && int.TryParse(splited[2], out v1) && int.TryParse(splited[3], out v2) && int.TryParse(splited[4], out v3))
                    {
                        // The list is created when a room id is seen for the first time. Repeated
                        // lines are not merged, so the same triangle given twice is stored twice.
                        if (!_navmeshes.ContainsKey(id))
                        {
                            _navmeshes.Add(id, new List<CPFNavMesh>());
                        }
                        // ObjectID is set to the dictionary key, so a triangle's ObjectID always
                        // matches the room it is stored under.
                        _navmeshes[id].Add(new CPFNavMesh { ObjectID = id, Type = type, Vertex1 = v1, Vertex2 = v2, Vertex3 = v3 });
                        _section_finded = true;
                    }
                }
            }
            return _section_finded;
        }

        /// <summary>
        /// Сформировать список объектов графических примитивов, относящихся к этажу
        /// </summary>
        /// <param name="edgesFloor">Секция рёбер для указанного этажа</param>
        /// <param name="verteces">Общая секция вершин</param>
        /// <param name="offset_y">Смещение по оси Y</param>
        /// <returns>Список графических примитивов</returns>
        public List<IPFGeometryObject> MakeGeometry(KeyValuePair<CPFFloor, CPFSectionEdges> edgesFloor, CPFSectionVerteces verteces, bool is_flat, double offset_y)
        {
            // The output has one two-point primitive for each edge of the floor. The navmesh
            // triangles are not used here.
            List<IPFGeometryObject> geometryObjects = new List<IPFGeometryObject>();
            foreach (CPFEdge edge in edgesFloor.Value.Edges)
            {
                // The vertices are cloned so that flattening and shifting below do not change the
                // shared vertex section. The first two indexes of each edge are used. An index
                // beyond the vertex list makes the List indexer throw.
                List<CPFVertex> points = new List<CPFVertex>
                {
                    verteces[edge.VertecesIndexes[0]].Clone(),
                    verteces[edge.VertecesIndexes[1]].Clone()
                };
                // Flattening sets Z to 0, so every floor is drawn in a single plane.
                if (is_flat)
                {
                    foreach (CPFVertex v in points)
                    {
                        v.Z = 0;
                    }
                }
                // An offset whose size is 1e-6 or less is treated as zero and leaves Y unchanged.
                if ((offset_y > 0.000001) || (offset_y < -0.000001))
                {
                    foreach (CPFVertex v in points)
                    {
                        v.Y += offset_y;
                    }
                }
                geometryObjects.Add(new CPFGeometryObject(points));
            }
            return geometryObjects;
        }


        /// <summary>
        /// Сформировать список рёбер
        /// </summary>
        /// <param name="edgesFloor">Секция рёбер для указанного этажа</param>
        /// <param name="verteces">Общая секция вершин</param>
        /// <returns>Список графических примитивов</returns>
        public Dictionary<int, List<OpenCvSharp.Point3f>> MakeTrueGeometry(KeyValuePair<CPFFloor, CPFSectionEdges> edgesFloor, CPFSectionVerteces verteces)
        {
            // Returns, for each room that has triangles on this floor, the distinct vertex
            // coordinates of those triangles. Rooms with no such triangle are left out.
            Dictionary<int, List<OpenCvSharp.Point3f>> GeometryObjects = new Dictionary<int, List<OpenCvSharp.Point3f>>();
            // Holds every vertex index used by any edge of the floor. It is the test for whether a
            // triangle lies on this floor.
            HashSet<int> vertexIndeces = new HashSet<int>();
            HashSet<int> TempVertexIndeces = new HashSet<int>();
            Dictionary<int, List<CPFNavMesh>> roomsFilter = new Dictionary<int, List<CPFNavMesh>>();
            foreach (CPFEdge edge in edgesFloor.Value.Edges)
            {
                foreach (int cpf in edge.VertecesIndexes)
                {
                    vertexIndeces.Add(cpf);
                }
            }
            foreach (KeyValuePair<int, List<CPFNavMesh>> cpf_navmesh in _navmeshes)
            {
                for (int i = 0; i < cpf_navmesh.Value.Count; i++)
                {
                    CPFNavMesh triangle = cpf_navmesh.Value[i];
                    // A triangle is kept only if all three of its vertices are on the floor. A
                    // triangle with only one or two matching vertices is dropped.
                    if (vertexIndeces.Contains(triangle.Vertex1)
                        && vertexIndeces.Contains(triangle.Vertex2)
                        && vertexIndeces.Contains(triangle.Vertex3))
                    {
                        if (!roomsFilter.ContainsKey(triangle.ObjectID))
                        {
                            roomsFilter.Add(triangle.ObjectID, new List<CPFNavMesh>());
                        }
                        roomsFilter[triangle.ObjectID].Add(triangle);
                    }
                }
            }

            foreach (KeyValuePair<int, List<CPFNavMesh>> cpf_navmesh in roomsFilter)
            {
                // The set is reused for every room, so it is cleared first. Otherwise one room's
                // vertices would carry over into the next room.
                TempVertexIndeces.Clear();
                int key = cpf_navmesh.Key;
                foreach (CPFNavMesh triangle in cpf_navmesh.Value)
                {
                    // The set removes shared corners. Example: triangles (1,2,3) and (2,3,4) give
                    // four points, not six.
                    TempVertexIndeces.Add(triangle.Vertex1);
                    TempVertexIndeces.Add(triangle.Vertex2);
                    TempVertexIndeces.Add(triangle.Vertex3);
                }
                List<OpenCvSharp.Point3f> points = new List<OpenCvSharp.Point3f>();
                {
                    foreach (int item in TempVertexIndeces)
                    {
                        // Coordinates are narrowed from double to float for the OpenCvSharp point
                        // type.
                        points.Add(new OpenCvSharp.Point3f((float)verteces[item].X, (float)verteces[item].Y, (float)verteces[item].Z));
                    }
                }
                // Keys in roomsFilter are unique, so each room is added exactly once.
                if (!GeometryObjects.ContainsKey(key))
                {
                    GeometryObjects.Add(key, new List<OpenCvSharp.Point3f>(points));
                }
            }
            return GeometryObjects;
        }


        /// <summary>
        /// Сформировать список рёбер
        /// </summary>
        /// <param name="edgesFloor">Секция рёбер для указанного этажа</param>
        /// <param name="verteces">Общая секция вершин</param>
        /// <returns>Список графических примитивов</returns>
        public Dictionary<int, PathFinderImages.RoomPoints> MakeTrueGeometryVertex(KeyValuePair<CPFFloor, CPFSectionEdges> edgesFloor, CPFSectionVerteces verteces)
        {
            // Uses the same floor filtering as MakeTrueGeometry. Each room also gets the list of
            // its kept triangles with their coordinates.
            Dictionary<int, PathFinderImages.RoomPoints> GeometryObjects = new Dictionary<int, PathFinderImages.RoomPoints>();
            HashSet<int> vertexIndeces = new HashSet<int>();
            HashSet<int> TempVertexIndeces = new HashSet<int>();
            Dictionary<int, List<CPFNavMesh>> roomsFilter = new Dictionary<int, List<CPFNavMesh>>();
            foreach (CPFEdge edge in edgesFloor.Value.Edges)
            {
                foreach (int cpf in edge.VertecesIndexes)
                {
                    vertexIndeces.Add(cpf);
                }
            }
            foreach (KeyValuePair<int, List<CPFNavMesh>> cpf_navmesh in _navmeshes)
            {
                for (int i = 0; i < cpf_navmesh.Value.Count; i++)
                {
                    CPFNavMesh triangle = cpf_navmesh.Value[i];
                    if (vertexIndeces.Contains(triangle.Vertex1)
                        && vertexIndeces.Contains(triangle.Vertex2)
                        && vertexIndeces.Contains(triangle.Vertex3))
                    {
                        if (!roomsFilter.ContainsKey(triangle.ObjectID))
                        {
                            roomsFilter.Add(triangle.ObjectID, new List<CPFNavMesh>());
                        }
                        roomsFilter[triangle.ObjectID].Add(triangle);
                    }
                }
            }

            foreach (KeyValuePair<int, List<CPFNavMesh>> cpf_navmesh in roomsFilter)
            {
                TempVertexIndeces.Clear();
                // A new list is created for each room, so rooms do not share triangle lists.
                List<PathFinderImages.RoomPoints.Triangle> TrianglePoints = new List<PathFinderImages.RoomPoints.Triangle>();
                int key = cpf_navmesh.Key;
                foreach (CPFNavMesh triangle in cpf_navmesh.Value)
                {
                    TempVertexIndeces.Add(triangle.Vertex1);
                    TempVertexIndeces.Add(triangle.Vertex2);
                    TempVertexIndeces.Add(triangle.Vertex3);
                    // Each triangle keeps its own three coordinates. A vertex shared by two
                    // triangles appears in both of them, while Points holds it only once.
                    PathFinderImages.RoomPoints.Triangle temptriangle = new PathFinderImages.RoomPoints.Triangle();
                    temptriangle.Point1 = new OpenCvSharp.Point3f((float)verteces[triangle.Vertex1].X, (float)verteces[triangle.Vertex1].Y, (float)verteces[triangle.Vertex1].Z);
                    temptriangle.Point2 = new OpenCvSharp.Point3f((float)verteces[triangle.Vertex2].X, (float)verteces[triangle.Vertex2].Y, (float)verteces[triangle.Vertex2].Z);
                    temptriangle.Point3 = new OpenCvSharp.Point3f((float)verteces[triangle.Vertex3].X, (float)verteces[triangle.Vertex3].Y, (float)verteces[triangle.Vertex3].Z);
                    TrianglePoints.Add(temptriangle);

                }
                List<OpenCvSharp.Point3f> points = new List<OpenCvSharp.Point3f>();
                {
                    foreach (int item in TempVertexIndeces)
                    {
                        points.Add(new OpenCvSharp.Point3f((float)verteces[item].X, (float)verteces[item].Y, (float)verteces[item].Z));
                    }
                }
                if (!GeometryObjects.ContainsKey(key))
                {
                    GeometryObjects.Add(key, new PathFinderImages.RoomPoints
                    {
                        Points = points,
                        Triangles= TrianglePoints
                    });
                }
            }
            return GeometryObjects;
        }


        /// <summary>
        /// Сформировать список объектов графических примитивов условных обозначений комнат, относящихся к этажу
        /// </summary>
        /// <param name="edgesFloor">Секция рёбер для указанного этажа</param>
        /// <param name="verteces">Общая секция вершин</param>
        /// <param name="sectionNodes">Секция идентификаторов</param>
        /// <param name="progressBarHelper">Прогрессбар текущей операции</param>
        /// <param name="offset_y">Смещение по оси Y</param>
        /// <returns>Список графических примитивов</returns>
        public List<IPFGeometryObject> MakeLabels(KeyValuePair<CPFFloor, CPFSectionEdges> edgesFloor, CPFSectionVerteces verteces, CPFSectionNodes sectionNodes, ProgressBarHelper progressBarHelper, bool is_flat, double offset_y)
        {
            // Builds one text label for each room that has a triangle on this floor, placed with
            // FindCenter. It then adds a label at the midpoint of each door edge.
            List<IPFGeometryObject> geometryObjects = new List<IPFGeometryObject>();


            // The font size comes from the configuration, with 0.3 used when the key is not set.
            double size = telrara.Buses.ConfigBus.getParameter<double>("CadSettingFontSizeM", 0.3);
            // The blue colour channels are shifted into bits 16, 8 and 0 and added to the
            // constant. The resulting integer is the default passed to Color.FromArgb when
            // "PlanTextColor" is not configured.
            int defaultColor = -16777216 + (System.Drawing.Color.Blue.R << 16) + (System.Drawing.Color.Blue.G << 8) + System.Drawing.Color.Blue.B;
            System.Drawing.Color mainColor = System.Drawing.Color.FromArgb(telrara.Buses.ConfigBus.getParameter<int>("PlanTextColor", defaultColor));

            // Holds the vertex indexes of one room's kept triangles, three per triangle and
            // repeats included. It is cleared for every room.
            List<int> points = new List<int>();
            HashSet<int> indexNavMeshes = new HashSet<int>();

            var indexVerteces = edgesFloor.Value.GetAllEdgeIndexes();
            // The sub-progress bar is sized by the number of rooms. It is stepped once per room,
            // including rooms that get no label.
            using (ProgressBarHelper pb = progressBarHelper.CreateSubProgressBarHelper(_navmeshes.Count))
            {
                foreach (KeyValuePair<int, List<CPFNavMesh>> cpf_navmesh in _navmeshes)
                {
                    points.Clear();
                    for (int i = 0; i < cpf_navmesh.Value.Count; i++)
                    {
                        CPFNavMesh triangle = cpf_navmesh.Value[i];
                        // This is the same all-three-vertices floor test used by the other
                        // builders. Here it is done by searching indexVerteces.
                        if ((indexVerteces.IndexOf(triangle.Vertex1) >= 0)
                            && (indexVerteces.IndexOf(triangle.Vertex2) >= 0)
                            && (indexVerteces.IndexOf(triangle.Vertex3) >= 0))
                        {
                            points.Add(triangle.Vertex1);
                            points.Add(triangle.Vertex2);
                            points.Add(triangle.Vertex3);
                            int key = triangle.ObjectID;
                            if (indexNavMeshes.Add(key))
                            {
                                indexNavMeshes.Add(key);
                            }
                        }
                    }
                    // Indexes are added three at a time, so a count above 2 means at least one
                    // triangle of the room is on this floor.
                    if (points.Count > 2)
                    {
                        // The vertices are cloned so that flattening and the offset do not change
                        // the shared vertex section.
                        List<CPFVertex> verteces2 = new List<CPFVertex>();
                        foreach (var id in points)
                        {
                            // The list keeps triangle order, three vertices per triangle, which is
                            // the grouping that FindCenter expects.
                            verteces2.Add(verteces[id].Clone());
                        }

                        // GetNameByID returns an empty string for an id that is not in the nodes
                        // section. In that case the label is added with empty text.
                        string nodename = sectionNodes.GetNameByID(cpf_navmesh.Key);
                        if (is_flat)
                        {
                            foreach (CPFVertex v in verteces2)
                            {
                                v.Z = 0;
                            }
                        }
                        if ((offset_y > 0.000001) || (offset_y < -0.000001))
                        {
                            foreach (CPFVertex v in verteces2)
                            {
                                v.Y += offset_y;
                            }
                        }
                        var pointInside = findPointInsidePolygon(verteces2);
                        // Z is replaced with the first vertex's Z, taken after flattening and the
                        // offset. The label then sits at the level of the room's first triangle,
                        // not at FindCenter's Z midpoint.
                        pointInside.Z = verteces2[0].Z;
                        // Origin gets its own copy, while Center holds the computed vertex itself.
                        geometryObjects.Add(new CPFGeometryTextObject
                        {
                            Align = 1,
                            Origin = pointInside.Clone(),
                            Center = pointInside,
                            Name = nodename,
                            Size = size,
                            Color = mainColor
                        });
                    }
                    pb.Step();
                }
            }
            //Добавление условных обозначений дверей
            foreach (var edge in edgesFloor.Value.Edges)
            {
                // Only edges of type "door" or "exit_door" get a label. It is placed at the
                // midpoint of the edge's first two vertices.
                if ((edge.Type == "door") || (edge.Type == "exit_door"))
                {
                    CPFVertex v1 = verteces[edge.VertecesIndexes[0]];
                    CPFVertex v2 = verteces[edge.VertecesIndexes[1]];
                    // Example: vertices (0,0,3) and (2,4,3) give a midpoint of (1,2,3). The
                    // midpoint is a new vertex, so the shifts below do not touch the shared
                    // vertices.
                    CPFVertex center = new CPFVertex { X = (v1.X + v2.X) / 2, Y = (v1.Y + v2.Y) / 2, Z = (v1.Z + v2.Z) / 2 };
                    if (is_flat)
                    {
                        center.Z = 0;
                    }
                    if ((offset_y > 0.000001) || (offset_y < -0.000001))
                    {
                        center.Y += offset_y;
                    }
                    // The door label is looked up by the edge's own ObjectID, not by a room id.
                    var name = sectionNodes.GetNameByID(edge.ObjectID);
                    geometryObjects.Add(new CPFGeometryTextObject
                    {
                        Align = 1,
                        Origin = center.Clone(),
                        Center = center,
                        Name = name,
                        Size = size,
                        Color = mainColor
                    });
                }
            }

            return geometryObjects;
        }


        /// <summary>
        /// Формирует список объектов для отображения площади помещений этажа
        /// </summary>
        /// <param name="edgesFloor">Секция рёбер для указанного этажа</param>
        /// <param name="verteces">Общая секция вершин</param>
        /// <param name="sectionNodes">Секция идентификаторов</param>
        /// <returns>Объекты для отображения площади</returns>
        public List<KeyValuePair<string, double>> GetRoomsArea(KeyValuePair<CPFFloor, CPFSectionEdges> edgesFloor, CPFSectionVerteces verteces, CPFSectionNodes sectionNodes)
        {
            // Each entry pairs a room name with the summed area of its triangles on this floor.
            List<KeyValuePair<string, double>> res = new List<KeyValuePair<string, double>>();
            // Areas are summed only for triangles whose three vertex indexes are used by some
            // edge of this floor. Rooms with no such triangle are left out.
            HashSet<int> vertexIndeces = new HashSet<int>();
            foreach (CPFEdge edge in edgesFloor.Value.Edges)
            {
                foreach (int cpf in edge.VertecesIndexes)
                {
                    vertexIndeces.Add(cpf);
                }
            }
            // Entries follow the enumeration order of _navmeshes. Two rooms may end up with the
            // same name, or with an empty one.
            foreach (KeyValuePair<int, List<CPFNavMesh>> cpf_navmesh in _navmeshes)
            {
                double dArea = 0;
                bool onFloor = false;
                for (int i = 0; i < cpf_navmesh.Value.Count; i++)
                {
                    CPFNavMesh triangle = cpf_navmesh.Value[i];
                    if (!vertexIndeces.Contains(triangle.Vertex1)
                        || !vertexIndeces.Contains(triangle.Vertex2)
                        || !vertexIndeces.Contains(triangle.Vertex3))
                    {
                        continue;
                    }
                    onFloor = true;
                    CPFVertex v1 = verteces[triangle.Vertex1];
                    CPFVertex v2 = verteces[triangle.Vertex2];
                    CPFVertex v3 = verteces[triangle.Vertex3];
                    // Only X and Y are used, so Z is ignored. ContourArea without the oriented
                    // flag returns an unsigned area. Example: (0,0), (2,0), (0,2) gives 2.
                    double area = OpenCvSharp.Cv2.ContourArea(new OpenCvSharp.Point2f[] { new OpenCvSharp.Point2f((float)v1.X, (float)v1.Y), new OpenCvSharp.Point2f((float)v2.X, (float)v2.Y), new OpenCvSharp.Point2f((float)v3.X, (float)v3.Y) });
                    dArea += area;
                }
                // A room is reported when at least one of its triangles is on the floor, even if
                // the summed area is 0.
                if (!onFloor)
                {
                    continue;
                }
                string nodename = sectionNodes.GetNameByID(cpf_navmesh.Key);

                res.Add(new KeyValuePair<string, double>(nodename, dArea));
            }
            return res;
        }


        /// <summary>
        /// Сохранить код комнаты в файл для отладки
        /// </summary>
        /// <param name="name">имя комнаты</param>
        /// <param name="navMeshes">код комнаты</param>
        /// <param name="verteces">список вершин</param>
        private static void SaveMeshToImageFile(string name, List<CPFNavMesh> navMeshes, CPFSectionVerteces verteces)
        {
            // The maxima start at 0, so the canvas always extends to the origin. The minima start
            // as NaN and are taken from the first triangle.
            double max_x = 0, max_y = 0;
            double min_x = double.NaN, min_y = double.NaN;
            double area = 0;
            List<CPFVertex> points = new List<CPFVertex>();
            for (int i = 0; i < navMeshes.Count; i++)
            {
                CPFNavMesh triangle = navMeshes[i];
                CPFVertex v1 = verteces[triangle.Vertex1];
                CPFVertex v2 = verteces[triangle.Vertex2];
                CPFVertex v3 = verteces[triangle.Vertex3];
                points.Add(v1);
                points.Add(v2);
                points.Add(v3);
                max_x = Math.Max(max_x, v1.X);
                max_x = Math.Max(max_x, v2.X);
                max_x = Math.Max(max_x, v3.X);
                max_y = Math.Max(max_y, v1.Y);
                max_y = Math.Max(max_y, v2.Y);
                max_y = Math.Max(max_y, v3.Y);
                // NaN marks that no triangle has been read yet. Comparing with NaN directly would
                // not give a usable minimum.
                if (double.IsNaN(min_x))
                {
                    min_x = Math.Min(Math.Min(v1.X, v2.X), v3.X);
                    min_y = Math.Min(Math.Min(v1.Y, v2.Y), v3.Y);
                }
                else
                {
                    min_x = Math.Min(min_x, v1.X);
                    min_x = Math.Min(min_x, v2.X);
                    min_x = Math.Min(min_x, v3.X);
                    min_y = Math.Min(min_y, v1.Y);
                    min_y = Math.Min(min_y, v2.Y);
                    min_y = Math.Min(min_y, v3.Y);
                }
                area += OpenCvSharp.Cv2.ContourArea(new OpenCvSharp.Point2f[] { new OpenCvSharp.Point2f((float)v1.X, (float)v1.Y), new OpenCvSharp.Point2f((float)v2.X, (float)v2.Y), new OpenCvSharp.Point2f((float)v3.X, (float)v3.Y) });
            }
            // The canvas size in pixels is the largest coordinate plus 1000 on each axis.
            max_x += 1000;
            max_y += 1000;
            // The image is three-channel 8-bit and starts filled with white. The using block
            // releases it after saving.
            using (OpenCvSharp.Mat image = new OpenCvSharp.Mat(new OpenCvSharp.Size(max_x, max_y), OpenCvSharp.MatType.CV_8UC3, OpenCvSharp.Scalar.All(255)))
            {
                // Coordinates are shifted by the minimum and scaled by 50 pixels per unit.
                // Example: the point (min_x+2, min_y+1) is drawn at pixel (100, 50).
                const double scale = 50;
                // The points were stored three per triangle, so stepping by three walks one
                // triangle at a time. Each triangle is drawn as three black lines.
                for (int i = 0; i < points.Count; i += 3)
                {
                    CPFVertex p1 = points[i];
                    CPFVertex p2 = points[i + 1];
                    CPFVertex p3 = points[i + 2];

                    image.Line(new OpenCvSharp.Point((p1.X - min_x) * scale, (p1.Y - min_y) * scale), new OpenCvSharp.Point((p2.X - min_x) * scale, (p2.Y - min_y) * scale), OpenCvSharp.Scalar.Black, 1);
                    image.Line(new OpenCvSharp.Point((p3.X - min_x) * scale, (p3.Y - min_y) * scale), new OpenCvSharp.Point((p2.X - min_x) * scale, (p2.Y - min_y) * scale), OpenCvSharp.Scalar.Black, 1);
                    image.Line(new OpenCvSharp.Point((p3.X - min_x) * scale, (p3.Y - min_y) * scale), new OpenCvSharp.Point((p1.X - min_x) * scale, (p1.Y - min_y) * scale), OpenCvSharp.Scalar.Black, 1);
                }
                // The file name is built from the room name given to this method. Saving a second
                // time for the same name overwrites the earlier image.
                string dstFileName = @"c:\temp\image_room_" + name + ".png";
                image.SaveImage(dstFileName);
            }
        }

        public List<IPFGeometryObject> MakeDimensionStair(KeyValuePair<CPFFloor, CPFSectionEdges> edgesFloor, CPFSectionVerteces verteces, CPFSectionNodes sectionNodes, bool is_flat, double offset_y)
        {
            // Returns one dimension object for each "stair" triangle whose gathered vertex set has
            // more than two entries. A room with several stair triangles can therefore produce
            // several dimension objects.
            List<IPFGeometryObject> geometryObjects = new List<IPFGeometryObject>();
            HashSet<int> indexNavMeshes = new HashSet<int>();

            foreach (KeyValuePair<int, List<CPFNavMesh>> cpf_navmesh in _navmeshes)
            {
                for (int i = 0; i < cpf_navmesh.Value.Count; i++)
                {
                    CPFNavMesh triangle = cpf_navmesh.Value[i];
                    int key = triangle.ObjectID;
                    // Triangles are matched by their type token from doParse. Any triangle whose
                    // type is not "stair" is skipped.
                    if (triangle.Type != "stair")
                        continue;
                    // The set is cleared for every stair triangle, so each dimension is built only
                    // from that triangle's scan.
                    indexNavMeshes.Clear();
                    // The scan starts at the stair triangle itself and covers only the triangles
                    // after it in the same room. Earlier triangles are never included.
                    for (int k = i; k < cpf_navmesh.Value.Count; k++)
                    {
                        var _item = cpf_navmesh.Value[k];
                        // A side of a triangle contributes its two vertex indexes only when
                        // IsEdgeExist reports that side as an edge of this floor.
                        if (edgesFloor.Value.IsEdgeExist(_item.Vertex1, _item.Vertex2))
                        {
                            indexNavMeshes.Add(_item.Vertex1);
                            indexNavMeshes.Add(_item.Vertex2);
                        }
                        if (edgesFloor.Value.IsEdgeExist(_item.Vertex1, _item.Vertex3))
                        {
                            indexNavMeshes.Add(_item.Vertex1);
                            indexNavMeshes.Add(_item.Vertex3);
                        }
                        if (edgesFloor.Value.IsEdgeExist(_item.Vertex2, _item.Vertex3))
                        {
                            indexNavMeshes.Add(_item.Vertex2);
                            indexNavMeshes.Add(_item.Vertex3);
                        }
                    }
                    // At least three distinct vertices are needed before any pair is compared.
                    if (indexNavMeshes.Count > 2)
                    {

                        List<CPFVertex> verteces2 = new List<CPFVertex>();
                        foreach (var id in indexNavMeshes)
                        {
                            // These are the shared vertices, not copies. Clone is used below
                            // before Z or Y are changed.
                            verteces2.Add(verteces[id]);
                        }

                        var p1 = verteces2[0];
                        var p2 = verteces2[1];
                        double minL = CPFVertex.Length(p1, p2);
                        // Pairs are taken by position in the set: (0,1), (2,3) and so on. The pair
                        // with the shortest 3D length wins. With an odd count, the last entry has
                        // no partner, and the break drops it.
                        for (int i2 = 2; i2 < verteces2.Count; i2 += 2)
                        {
                            if ((i2 + 1) >= verteces2.Count)
                                break;
                            double l = CPFVertex.Length(verteces2[i2], verteces2[i2 + 1]);
                            if (minL > l)
                            {
                                minL = l;
                                p1 = verteces2[i2];
                                p2 = verteces2[i2 + 1];
                            }
                        }

                        // The name is looked up by the triangle's ObjectID, so it is empty when
                        // the nodes section has no entry for that id.
                        string nodename = sectionNodes.GetNameByID(key);
                        CPFGeometryDimensionObject geometryDimension = new CPFGeometryDimensionObject
                        {
                            Point1 = p1.Clone(),
                            Point2 = p2.Clone(),
                            Name = nodename
                        };
                        if (is_flat)
                        {
                            geometryDimension.Point1.Z = 0;
                            geometryDimension.Point2.Z = 0;
                        }
                        if ((offset_y > 0.000001) || (offset_y < -0.000001))
                        {
                            geometryDimension.Point1.Y += offset_y;
                            geometryDimension.Point2.Y += offset_y;
                        }
                        geometryObjects.Add(geometryDimension);
                    }
                }
            }
            return geometryObjects;
        }
        /// <summary>
        /// Расчет центра полигона
        /// </summary>
        /// <param name="polygon">полигон</param>
        /// <returns></returns>
        public Point3D GetCenter(List<Point3D> polygon)
        {
            // Returns the average X and Y of the polygon with Z set to 0. An empty list divides 0
            // by 0, which gives NaN coordinates.
            double x = 0;
            double y = 0;
            foreach (var item in polygon)
            {
                x += item.X;
                y += item.Y;
            }
            x /= polygon.Count;
            y /= polygon.Count;
            return new Point3D(x, y, 0);
        }

        public CPFVertex FindCenter(List<CPFVertex> points)
        {
            // Points are grouped into consecutive triples, one triple per triangle. The centre is
            // chosen from the triangle with the largest area.
            List<List<Point3D>> centerpoints = new List<List<Point3D>>();

            double MinZ = 0;
            double MaxZ = 0;
            // With an empty list MinZ and MaxZ stay 0, no groups are made, and the method returns
            // a default vertex.
            if (points.Count>0)
            {
                MinZ = points[0].Z;
                MaxZ = points[0].Z;
            }

            int i = 0;
            foreach (var item in points)
            {
                MinZ = Math.Min(MinZ, item.Z);
                MaxZ = Math.Max(MaxZ, item.Z);

                // A new group starts at every third point. If the count is not a multiple of
                // three, the last group has one or two points.
                if (i % 3 == 0)
                {
                    centerpoints.Add(new List<Point3D>());
                }
                centerpoints.Last().Add(new Point3D(item.X, item.Y, 0));
                i++;
            }
            double maxContourArea = 0;
            List<Point3D> contour = null;
            foreach (var item in centerpoints)
            {
                double area = OpenCvSharp.Cv2.ContourArea(item.ConvertAll(p => new OpenCvSharp.Point2f((float)p.X, (float)p.Y)).ToArray());
                // Only a strictly larger area replaces the current choice, so among equal areas
                // the first triangle wins. If every area is 0, contour stays null and a default
                // vertex is returned.
                if (maxContourArea < area)
                {
                    maxContourArea = area;
                    contour = item;
                }
            }
            if ((contour == null) || (contour.Count == 0))
            {
                return new CPFVertex();
            }
            double minx, miny, maxx, maxy;
            minx = contour[0].X;
            miny = contour[0].Y;
            maxx = minx;
            maxy = miny;
            foreach (var item in contour)
            {
                minx = Math.Min(minx, item.X);
                miny = Math.Min(miny, item.Y);
                maxx = Math.Max(maxx, item.X);
                maxy = Math.Max(maxy, item.Y);
            }
            

            // The minimum-area rotated rectangle around the largest triangle is used as the test
            // region below.
            OpenCvSharp.RotatedRect boundingbox = OpenCvSharp.Cv2.MinAreaRect(contour.ConvertAll(p => new OpenCvSharp.Point(p.X, p.Y)));

            List<OpenCvSharp.Point2f> contpoints = new List<OpenCvSharp.Point2f>(boundingbox.Points());

            List<Point3D> AllPointsInside = new List<Point3D>();
            List<OpenCvSharp.Point2f> ContourinPoints = new List<OpenCvSharp.Point2f>();

            minx -= .1;
            miny -= .1;
            maxx += .1;
            maxy += .1;
            foreach (var point in centerpoints)
            {
                int cntoutside = 3;
                List<OpenCvSharp.Point2f> temppoints = new List<OpenCvSharp.Point2f>();
                foreach (var item in point)
                {
                    OpenCvSharp.Point2f testpoint = new OpenCvSharp.Point2f((float)item.X, (float)item.Y);
                    temppoints.Add(testpoint);
                    // Without a distance, PointPolygonTest returns +1 inside, 0 on the border and
                    // -1 outside. Any vertex that is not strictly inside lowers the count.
                    if (OpenCvSharp.Cv2.PointPolygonTest(contpoints, testpoint, false) != 1)
                    {
                        cntoutside--;
                    }
                }
                // A triangle passes only if all three of its vertices are strictly inside the
                // rectangle.
                if (cntoutside > 2)
                {
                    ContourinPoints.AddRange(temppoints);
                    AllPointsInside.AddRange(point);
                }
            }

            double sumx = 0;
            double sumy = 0;
            foreach (var item in AllPointsInside)
            {
                sumx += item.X;
                sumy += item.Y;
            }
            OpenCvSharp.RotatedRect boundingbox2 = OpenCvSharp.Cv2.MinAreaRect(ContourinPoints);

            // X and Y are the centre of the largest triangle's axis-aligned box. Z is the midpoint
            // of the Z range over all points. Example: triangle (0,0), (4,0), (0,2) gives X=2 and
            // Y=1.
            return new CPFVertex { X = (minx + maxx) / 2, Y = (miny + maxy) / 2, Z = (MaxZ + MinZ) / 2 };
        }

        public CPFVertex findPointInsidePolygon(List<CPFVertex> points)
        {
            // This is the placement used by MakeLabels. The points must be given three per
            // triangle, in triangle order.
            return FindCenter(points);
        }

        public CPFVertex findCentroid(List<CPFVertex> points)
        {
            // Returns the centre of the axis-aligned bounding box in X, Y and Z, not the mean of
            // the points. Example: (0,0,0) and (4,2,1) give (2,1,0.5). An empty list throws on
            // points[0].
            double minx, miny, maxx, maxy, minZ, maxZ;
            minx = points[0].X;
            maxx = points[0].X;
            miny = points[0].Y;
            maxy = points[0].Y;
            minZ = points[0].Z;
            maxZ = points[0].Z;

            foreach (var p in points)
            {
                minx = Math.Min(minx, p.X);
                maxx = Math.Max(maxx, p.X);
                miny = Math.Min(miny, p.Y);
                maxy = Math.Max(maxy, p.Y);
                minZ = Math.Min(minZ, p.Z);
                maxZ = Math.Max(maxZ, p.Z);
            }

            return new CPFVertex { X = (minx + maxx) / 2, Y = (miny + maxy) / 2, Z = (minZ + maxZ) / 2 };
        }

        public CPFVertex findBound(List<CPFVertex> points)
        {
            // Returns the extent of the bounding box on each axis, with the sizes stored in X, Y
            // and Z. Example: (0,0,0) and (4,2,1) give (4,2,1). An empty list throws on points[0].
            double minx, miny, maxx, maxy, minZ, maxZ;
            minx = points[0].X;
            maxx = points[0].X;
            miny = points[0].Y;
            maxy = points[0].Y;
            minZ = points[0].Z;
            maxZ = points[0].Z;

            foreach (var p in points)
            {
                minx = Math.Min(minx, p.X);
                maxx = Math.Max(maxx, p.X);
                miny = Math.Min(miny, p.Y);
                maxy = Math.Max(maxy, p.Y);
                minZ = Math.Min(minZ, p.Z);
                maxZ = Math.Max(maxZ, p.Z);
            }

            return new CPFVertex { X = maxx - minx, Y = maxy - miny, Z = maxZ - minZ };
        }
    }
}
