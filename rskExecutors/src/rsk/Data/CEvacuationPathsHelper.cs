/*
 * Turns the simulated route of every person in a scenario into simplified, coloured polylines, one
 * set per floor and exit. The constructor reads each person's positions into a CEvacuationPath,
 * with the room as Start and the exit as End, and collects all doors; both lists stay fixed
 * afterwards. GetEvacuationPaths clips those paths into floor height bands and groups them by room
 * and exit, keeping at most five per group. It averages each group into one polyline, then for
 * each exit snaps the polylines onto the longest one. It simplifies them while keeping points
 * beside doors, thins short steps and gives every exit name one colour. MakeEvacuationPaths is a
 * separate pass over a given scenario that returns one flat list of averaged turning points.
 */
using Parser.PF.Objects;
using rsk.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace rsk.Data {
    /// <summary>
    /// Класс для построения путей эвакуации.
    /// </summary>
    public class CEvacuationPathsHelper {
        /// <summary>
        /// Upper bound on the paths kept for one room-and-exit pair in GroupPaths; larger groups
        /// keep only their longest members.
        /// </summary>
        private const int MaxPathsFromRoom = 5;

        /// <summary>
        /// Kept for GetEvacuationPaths, which reads the floors from it on every call.
        /// </summary>
        private IScenario _scenario;
        /// <summary>
        /// One path per person, built once in the constructor; each GetEvacuationPaths call clips
        /// this same list by floor height and never changes it.
        /// </summary>
        private List<CEvacuationPath> _path_list;

        private double NearStartEndDist = 2;
        /// <summary>
        /// Distance below which two points count as one place: MergePaths snaps a path onto another
        /// at the first such pair, and MakeEvacuationPaths uses it as the length a turn must last
        /// before it is kept.
        /// </summary>
        private double NearPointDist = 0.6;
        /// <summary>
        /// Minimum spacing between consecutive points that MergeShotPaths keeps, except where
        /// another path ends on a point.
        /// </summary>
        private double ShotPathPointDist = 0.5;
        /// <summary>
        /// Read only while paths are built, and the constructor builds them at once, so changing it
        /// later affects only MakeEvacuationPaths calls.
        /// </summary>
        public int MaxPathPoints = 1000;
        /// <summary>
        /// LinearizationPointPath keeps a new point once the end of a segment lies farther than
        /// this from the last kept point.
        /// </summary>
        private double MaxLineLength = 2.0;
        /// <summary>
        /// In degrees, because Vector3D.AngleBetween returns degrees; a change of direction larger
        /// than this keeps the corner point in LinearizationPointPath.
        /// </summary>
        private double AngleAsLine = 5.0;

        /// <summary>
        /// Every door in the scenario; LinearizationPointPath passes it to GetHardPoints so that
        /// points beside doors are never dropped.
        /// </summary>
        private List<IPFDoor> _doors = new List<IPFDoor>();

        /// <summary>
        /// Reads the paths and doors once; with a null scenario both lists stay empty, because the
        /// path builder returns an empty list for null.
        /// </summary>
        public CEvacuationPathsHelper(IScenario scenario) {
            _scenario = scenario;
            _path_list = GetCPFOccupantPositionSortedByIdAndUniqCoordinates(this._scenario);
            if (_scenario != null) {
                _scenario.getAllChildsCast(_doors);
            }
        }

        /// <summary>
        /// Returns the coloured polylines for all floors, from the lowest floor upward, with one
        /// set of polylines per exit on each floor.
        /// </summary>
        public List<TEvacuationPaths> GetEvacuationPaths() {
            List<TEvacuationPaths> result = new List<TEvacuationPaths>();

            var floors = _scenario.getChildCast<IPFFloorManager>().getChildsCast<IPFFloor>();
            // Ascending Z, so each floor's band runs from its own height up to the next floor's
            // height.
            floors.Sort((a, b) => a.Z > b.Z ? 1 : -1);

            int next_path_color_index = 0;
            var colors = telrara.Buses.ConfigBus.GetEvacuationPathsColors();
            Dictionary<string, System.Drawing.Color> color_dict = new Dictionary<string, System.Drawing.Color>();
            for (int i = 0; i < floors.Count; i++) {
                IPFFloor f = floors[i];
                IPFFloor f_next = i + 1 < floors.Count ? floors[i + 1] : null;

                // The lowest band is open downward and the highest open upward, so every point
                // falls into exactly one band. Floors at Z 0, 3 and 6 give bands below 3, from 3
                // up to 6, and 6 and above.
                double height_1 = i == 0 ? double.MinValue : f.Z;
                double height_2 = f_next == null ? double.MaxValue : f_next.Z;

                // Each person's path is cut down to the positions inside this band; paths with
                // nothing in the band are left out.
                List<CEvacuationPath> paths_of_floor = GetPathForHeight(height_1, height_2);
                // Keys have the form "room; exit", and each group holds at most MaxPathsFromRoom
                // paths.
                var paths_of_floor_dict = GroupPaths(paths_of_floor);
                Dictionary<string, List<List<Point3D>>> paths_by_position_name = new Dictionary<string, List<List<Point3D>>>();
                foreach (var kvp in paths_of_floor_dict) {
                    // Keeps the text after the first "; ", which is the exit name when the room
                    // name itself contains no "; ". Paths from different rooms to the same exit
                    // end up in one list.
                    string short_position_name = kvp.Key.Substring(kvp.Key.IndexOf("; ") + 2);
                    if (!paths_by_position_name.ContainsKey(short_position_name)) {
                        paths_by_position_name.Add(short_position_name, new List<List<Point3D>>());
                    }
                    // Each room-and-exit group becomes one averaged polyline.
                    paths_by_position_name[short_position_name].Add(MakeAverage(kvp.Value));
                }

                foreach (var kvp in paths_by_position_name) {
                    // The index wraps to the first colour once the palette runs out, so exits
                    // beyond the palette size reuse colours from the start.
                    if (next_path_color_index >= colors.Count) {
                        next_path_color_index = 0;
                    }

                    // Order matters: MergePaths simplifies and snaps the polylines onto the
                    // longest one, MergeShotPaths then drops closely spaced points, and only then
                    // are the points converted.
                    var exit_paths = TEvacuationPaths.ConvertPoint3D(MergeShotPaths(MergePaths(kvp.Value)));
                    System.Drawing.Color color = System.Drawing.Color.Black;
                    // The dictionary lives across all floors, so an exit keeps the colour it first
                    // received on every floor, and the palette only advances for exit names not
                    // seen before.
                    if (!color_dict.ContainsKey(kvp.Key)) {
                        color_dict.Add(kvp.Key, telrara.Buses.CEvacuationPathsColors.MediaColorToDrawingColor(colors[next_path_color_index++]));
                    }
                    color = color_dict[kvp.Key];
                    foreach (var ep in exit_paths) {
                        ep.Color = color;
                    }
                    result.AddRange(exit_paths);
                }
            }

            return result;
        }

        /// <summary>
        /// For each path, keeps the first point, any point lying within 0.1 of the last point of
        /// any path in the set, and any point farther than ShotPathPointDist from the last kept
        /// point. The final point is always kept. Example along a line: 0, 0.3, 0.6, 0.8, 1.2
        /// becomes 0, 0.6, 1.2, because 0.3 and 0.8 lie within 0.5 of the point kept before them.
        /// </summary>
        private List<List<Point3D>> MergeShotPaths(List<List<Point3D>> paths) {
            List<List<Point3D>> result = new List<List<Point3D>>();
            foreach (var p in paths) {
                List<Point3D> path = new List<Point3D>();
                int last_point_from_main_path = 0;
                for (int pi = 0; pi < p.Count - 1; pi++) {
                    bool IsSearchCrossPoint = false;
                    foreach (List<Point3D> path_l in paths) {
                        // A point where some path ends, including this path's own last point, is a
                        // junction and is always kept, so merged branches still meet the main
                        // path.
                        if ((path_l.Last() - p[pi]).Length < 0.1) {
                            IsSearchCrossPoint = true;
                            break;
                        }
                    }
                    if (!IsSearchCrossPoint && pi != 0 && (p[last_point_from_main_path] - p[pi]).Length <= ShotPathPointDist)
                        continue;
                    path.Add(p[pi]);
                    last_point_from_main_path = pi;
                }
                path.Add(p.Last());
                result.Add(path);
            }
            return result;
        }

        /// <summary>
        /// Sum of the segment lengths; a path with zero or one point has length 0.
        /// </summary>
        private double GetPathLength(List<Point3D> path) {
            double length = 0;
            for (int i = 1; i < path.Count; i++) {
                length += (path[i] - path[i - 1]).Length;
            }
            return length;
        }

        /// <summary>
        /// Walks the main path's points in order, and for each one scans the other path from its
        /// start. At the first pair closer than NearPointDist, everything after that point of the
        /// other path is cut off and the point is replaced by the main path's point, so the branch
        /// ends exactly on the main path. Example: main (0,0),(1,0),(2,0) and other
        /// (5,5),(2,3),(2,0.4),(2,-1) give other = (5,5),(2,3),(2,0). The list entry is changed in
        /// place.
        /// </summary>
        private bool MergePaths(List<Point3D> main_path, List<List<Point3D>> merge_path, int index) {

            for (int i = 0; i < main_path.Count; i++) {
                for (int j = 0; j < merge_path[index].Count; j++) {
                    if ((main_path[i] - merge_path[index][j]).Length < NearPointDist) {
                        merge_path[index].RemoveRange(j + 1, (merge_path[index].Count) - (j + 1));
                        merge_path[index][j] = main_path[i];
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Simplifies each polyline and resamples it every 1 unit, then snaps each one onto those
        /// visited before it, starting with the longest, and finally simplifies them again.
        /// </summary>
        private List<List<Point3D>> MergePaths(List<List<Point3D>> paths) {

            List<List<Point3D>> result = new List<List<Point3D>>();

            foreach (var p in paths) {
                // Resampling at 1 unit spacing gives the snapping step in MergePaths(main, list,
                // index) points to compare even along long straight segments.
                List<Point3D> breaked_path = BreakPath(LinearizationPointPath(p), 1);
                result.Add(breaked_path);
            }

            //Найдём самый длинный путь
            double max_path_length = 0;
            int max_length_path_index = -1;
            for (int i = 0; i < result.Count; i++) {
                double path_length = GetPathLength(result[i]);
                if (max_path_length < path_length) {
                    max_path_length = path_length;
                    max_length_path_index = i;
                }
            }

            // With no polylines, or only zero-length ones, nothing is merged, and the resampled
            // polylines are returned without the final simplification.
            if (max_length_path_index == -1) {
                return result;
            }

            // The visiting order is the longest polyline first, then the rest in their original
            // order.
            List<int> new_paths_sort = new List<int>();
            new_paths_sort.Add(max_length_path_index);

            for (int i = 0; i < result.Count; i++) {
                if (i == max_length_path_index) {
                    continue;
                }
                new_paths_sort.Add(i);
            }

            List<int> merged_indexes = new List<int>();
            for (int i = 0; i < new_paths_sort.Count; i++) {
                int index_main_path = new_paths_sort[i];
                List<Point3D> main_path = result[index_main_path];
                // Only paths after the main path in the visiting order are tried, so every other
                // path can be snapped onto the longest one.
                foreach (int j in new_paths_sort.Skip(i + 1)) {
                    // A polyline can be cut by several earlier main paths in turn, and each cut
                    // leaves it ending on the main path that cut it.
                    if (MergePaths(main_path, result, j)) {
                        merged_indexes.Add(j);
                    }
                }
            }

            // The snapped polylines still carry the 1 unit resampling points, so they are
            // simplified again here.
            for (int i = 0; i < result.Count; i++) {
                result[i] = LinearizationPointPath(result[i]);
            }

            return result;
        }

        private List<List<Point3D>> MergePaths2(List<List<Point3D>> paths) {

            List<List<Point3D>> result = new List<List<Point3D>>();
            List<List<Point3D>> unmerged_paths = new List<List<Point3D>>(paths);

            while (unmerged_paths.Count > 0) {
                //Найдём самый длинный путь
                double max_path_length = 0;
                int max_length_path_index = -1;
                if (unmerged_paths.Count > 1) {
                    for (int i = 0; i < unmerged_paths.Count; i++) {
                        double path_length = 0;
                        var p = unmerged_paths[i];
                        for (int j = 1; j < p.Count; j++) {
                            path_length += (p[j] - p[j - 1]).Length;
                        }
                        if (max_path_length < path_length) {
                            max_length_path_index = i;
                            max_path_length = path_length;
                        }
                    }
                }
                else if (unmerged_paths.Count == 1) {
                    max_length_path_index = 0;
                }

                //Объединим все пути, что пересекаются с ним
                if (max_length_path_index >= 0) {
                    result.Add(unmerged_paths[max_length_path_index]);

                    double break_length = 1;
                    List<Point3D> main_path = BreakPath(unmerged_paths[max_length_path_index], break_length);
                    for (int i = 0; i < unmerged_paths.Count; i++) {
                        if (i == max_length_path_index) {
                            continue;
                        }

                        List<Point3D> path_for_merged = BreakPath(unmerged_paths[i], break_length);
                        for (int mpi = 0; mpi < main_path.Count; mpi++) {
                            for (int pfmi = 0; pfmi < path_for_merged.Count; pfmi++) {
                                if ((main_path[mpi] - path_for_merged[pfmi]).Length < NearPointDist) {
                                    var new_path = path_for_merged.GetRange(0, pfmi);
                                    new_path.Add(main_path[mpi]);
                                    result.Add(new_path);

                                    mpi = main_path.Count;

                                    if (i < max_length_path_index) {
                                        max_length_path_index--;
                                    }
                                    unmerged_paths.RemoveAt(i);
                                    break;
                                }
                            }
                        }

                    }
                }
                int max_path_index = unmerged_paths.FindIndex(x => x == unmerged_paths[max_length_path_index]);
                unmerged_paths.RemoveAt(max_path_index);
            }

            return result;
        }

        /// <summary>
        /// Splits every segment into steps of break_length, adding each segment's start and the
        /// points strictly before its end. The last point of the path is added once at the end.
        /// Example: (0,0) to (2.5,0) with a break length of 1 gives 0, 1, 2 and then 2.5. A
        /// zero-length segment adds only its start.
        /// </summary>
        private List<Point3D> BreakPath(List<Point3D> path, double break_length) {
            List<Point3D> result = new List<Point3D>();

            for (int i = 1; i < path.Count; i++) {
                Point3D start = path[i - 1];
                Vector3D direction = path[i] - start;
                double step = break_length / direction.Length;
                double length = 0;
                result.Add(start);
                length += break_length;
                while (length < direction.Length) {
                    result.Add(start + direction * (length / direction.Length));
                    length += break_length;
                }
            }
            result.Add(path[path.Count - 1]);

            return result;
        }

        /// <summary>
        /// Picks the path with the most positions as the main path (the first one on ties). Each
        /// main position is averaged with every not-yet-used position of the other paths that lies
        /// closer than 1 unit. Example: main point (0,0,0) with neighbours (0.5,0,0) and (0,0.4,0)
        /// gives about (0.167,0.133,0). An empty input gives an empty result.
        /// </summary>
        private List<Point3D> MakeAverage(List<CEvacuationPath> evacuation_paths) {
            List<Point3D> result = new List<Point3D>();

            CEvacuationPath main_path = evacuation_paths.Count > 0 ? evacuation_paths[0] : new CEvacuationPath();
            foreach (var p in evacuation_paths) {
                if (p.Count > main_path.Count) {
                    main_path = p;
                }
            }

            result = new List<Point3D>();
            List<CPFOccupantPosition> checked_points = new List<CPFOccupantPosition>();
            foreach (CPFOccupantPosition start_position in main_path) {

                List<Point3D> averages_points = new List<Point3D>();

                Point3D start_point = OccupantPositionToPoint(start_position);
                averages_points.Add(start_point);

                foreach (CEvacuationPath path in evacuation_paths) {
                    if (path == main_path) {
                        continue;
                    }
                    foreach (var next_position in path) {
                        // checked_points marks a position as used once it has been averaged, so
                        // it is not reconsidered for later main points.
                        if (checked_points.Exists(x => x == next_position)) {
                            continue;
                        }
                        Point3D next_point = OccupantPositionToPoint(next_position);
                        Vector3D dir = next_point - start_point;
                        // Only positions strictly closer than 1 unit to the main point are
                        // averaged in.
                        if (dir.Length >= 1) {
                            continue;
                        }
                        checked_points.Add(next_position);
                        averages_points.Add(next_point);
                    }
                }

                Point3D average = new Point3D();
                foreach (var p in averages_points) {
                    average.Offset(p.X, p.Y, p.Z);
                }
                // averages_points always holds at least the main point, so the count is never zero
                // here.
                average.X /= averages_points.Count;
                average.Y /= averages_points.Count;
                average.Z /= averages_points.Count;

                result.Add(average);
            }

            // The first averaged point is replaced by the main path's exact first position, so the
            // polyline starts at a real occupant position rather than at a blend.
            if (result.Count > 0) {
                foreach (var p in main_path) // получить первую точку         
                {
                    result[0] = OccupantPositionToPoint(p);
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Groups paths by the key "Start; End". Any group larger than MaxPathsFromRoom is cut down
        /// to its longest paths by GetLength. Example: lengths 3, 9, 4, 12, 5, 8 and 6 keep 12, 9,
        /// 8, 6 and 5.
        /// </summary>
        private Dictionary<string, List<CEvacuationPath>> GroupPaths(List<CEvacuationPath> paths) {
            Dictionary<string, List<CEvacuationPath>> paths_by_name = new Dictionary<string, List<CEvacuationPath>>();
            foreach (var p in paths) {
                string name = p.Start + "; " + p.End;
                if (!paths_by_name.ContainsKey(name)) {
                    paths_by_name.Add(name, new List<CEvacuationPath>());
                }
                paths_by_name[name].Add(p);
            }

            foreach (var kvp in paths_by_name) {
                if (kvp.Value.Count <= MaxPathsFromRoom) {
                    continue;
                }
                string name = kvp.Key;

                List<KeyValuePair<double, CEvacuationPath>> paths_and_length = new List<KeyValuePair<double, CEvacuationPath>>();
                foreach (CEvacuationPath path in kvp.Value) {
                    paths_and_length.Add(new KeyValuePair<double, CEvacuationPath>(path.GetLength(), path));
                }
                // Sorts in descending order of length, so the first MaxPathsFromRoom entries are
                // the longest.
                paths_and_length.Sort(delegate (KeyValuePair<double, CEvacuationPath> x, KeyValuePair<double, CEvacuationPath> y) {
                    if (x.Key < y.Key)
                        return 1;
                    else if (x.Key > y.Key)
                        return -1;
                    return 0;
                });

                // Only the list held inside the group changes, not the dictionary itself, so this
                // is allowed while enumerating the dictionary.
                kvp.Value.Clear();
                for (int i = 0; i < MaxPathsFromRoom; i++) {
                    kvp.Value.Add(paths_and_length[i].Value);
                }
            }

            return paths_by_name;
        }

        private double DistPointToLine2D(Point3D point, Point3D pointL1, Point3D pointL2) {
            double x0 = point.X; double y0 = point.Y;
            double x1 = pointL1.X; double y1 = pointL1.Y;
            double x2 = pointL2.X; double y2 = pointL2.Y;
            return Math.Abs((y2 - y1) * x0 - (x2 - x1) * y0 + (x2 * y1 - y2 * x1)) / Math.Sqrt(Math.Pow(y2 - y1, 2) + Math.Pow(x2 - x1, 2));
        }

        private double CrossPoint(Point3D point, Point3D pointL1, Point3D pointL2) {
            double x0 = point.X; double y0 = point.Y;
            double x1 = pointL1.X; double y1 = pointL1.Y;
            double x2 = pointL2.X; double y2 = pointL2.Y;
            return Math.Abs((y2 - y1) * x0 - (x2 - x1) * y0 + (x2 + y1 - y2 * x1)) / Math.Sqrt(Math.Pow(y2 - y1, 2) + Math.Pow(x2 - x1, 2));
        }

        private List<List<Point3D>> JoinEvacuationPath(List<List<Point3D>> paths) {

            List<List<Point3D>> result = new List<List<Point3D>>();

            List<List<Point3D>> path_to_merge = new List<List<Point3D>>();
            List<int> merged_path_index = new List<int>();

            for (int iter = 0; iter < paths.Count; iter++) {
                if (merged_path_index.Contains(iter)) {
                    continue;
                }

                List<Point3D> path = paths[iter];

                path_to_merge.Clear();
                path_to_merge.Add(path);

                for (int i = iter + 1; i < paths.Count; i++) {
                    List<Point3D> path_for_merge = paths[i];
                    if ((path[0] - path_for_merge[0]).Length >= NearStartEndDist) {
                        continue;
                    }
                    if ((path[path.Count - 1] - path_for_merge[path_for_merge.Count - 1]).Length >= NearStartEndDist) {
                        continue;
                    }
                    path_to_merge.Add(path_for_merge);
                    merged_path_index.Add(i);
                }

                if (path_to_merge.Count > 1) {
                    List<Point3D> new_path = new List<Point3D>();

                    //найдём самый длинный
                    int max_point_count = 0;
                    foreach (List<Point3D> p in path_to_merge) {
                        max_point_count = Math.Max(max_point_count, p.Count);
                    }

                    List<Point3D> points = new List<Point3D>();
                    foreach (List<Point3D> p in path_to_merge) {
                        points.AddRange(p);
                    }

                    List<int> merged_point_index = new List<int>();
                    for (int ip = 0; ip < points.Count; ip++) {
                        if (merged_point_index.Contains(ip)) {
                            continue;
                        }
                        List<Point3D> group = new List<Point3D>();
                        group.Add(points[ip]);
                        for (int jp = ip + 1; jp < points.Count; jp++) {
                            if (merged_point_index.Contains(jp)) {
                                continue;
                            }
                            if ((points[ip] - points[jp]).Length >= NearPointDist)
                                continue;

                            group.Add(points[jp]);
                            merged_point_index.Add(jp);
                        }

                        //найдём среднее
                        if (group.Count > 1) {
                            Point3D average = new Point3D();
                            foreach (var g in group) {
                                average.Offset(g.X, g.Y, g.Z);
                            }
                            average.X /= group.Count;
                            average.Y /= group.Count;
                            average.Z /= group.Count;

                            new_path.Add(average);
                        }

                    }
                    result.Add(new_path);
                    continue;
                }

                result.Add(path);
            }

            return result;
        }

        /// <summary>
        /// Построим список индексов групп точек перелома пути и точек на них
        /// </summary>
        /// <param name="doors"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static List<int> GetHardPoints(List<IPFDoor> doors, List<Point3D> path) {

            List<int> result = new List<int>();

            HashSet<IPFDoor> doors_on_path_heights = new HashSet<IPFDoor>();
            HashSet<double> heights = new HashSet<double>();

            Dictionary<IPFDoor, IndexDist> door_index = new Dictionary<IPFDoor, IndexDist>();

            for (int i = 0; i < path.Count; i++) {
                heights.Add(path[i].Z);
            }

            foreach (var door in doors) {
                foreach (double d in heights) {
                    // Only doors at a height the path actually visits are tested against its
                    // points.
                    if (Math.Abs(d - door.Z) < 0.1) {
                        doors_on_path_heights.Add(door);
                    }
                }
            }

            for (int i = 0; i < path.Count; i++) {
                foreach (var door in doors_on_path_heights) {
                    Point3D d = new Point3D(door.X, door.Y, door.Z);
                    double diff = (path[i] - d).Length;
                    if (diff < 1) {
                        // A strictly smaller distance is needed to replace the index, so on ties
                        // the earliest point stays.
                        if (!door_index.ContainsKey(door)) {
                            door_index.Add(door, new IndexDist { Index = i, Distance = diff });
                        }
                        else if (door_index[door].Distance > diff) {
                            door_index[door].Index = i;
                            door_index[door].Distance = diff;
                        }
                    }
                }
            }

            List<int> door_in_path_indexs = new List<int>(door_index.Values.ToList().ConvertAll(x => x.Index));
            HashSet<int> hard_points = new HashSet<int>();

            for (int i = 0; i < door_in_path_indexs.Count; i++) {
                hard_points.Add(door_in_path_indexs[i]);
                int prev = door_in_path_indexs[i] - 1;
                // A neighbour index of 0 is not added, although index 0 itself can still appear as
                // a door's own index.
                if (prev > 0) {
                    hard_points.Add(prev);
                }
                int next = door_in_path_indexs[i] + 1;
                if (next < path.Count) {
                    hard_points.Add(next);
                }
            }

            return hard_points.ToList();
        }

        /// <summary>
        /// Walks the segments and keeps a segment's start point when it is the first segment, when
        /// the segment's end index is a hard point near a door, when the segment's end is farther
        /// than MaxLineLength from the last kept point, or when the direction differs by more than
        /// AngleAsLine from the direction saved at the last kept point. The path from the last kept
        /// index onward is appended unchanged. Only interior points before that are dropped.
        /// </summary>
        private List<Point3D> LinearizationPointPath(List<Point3D> path) {

            List<Point3D> result = new List<Point3D>();

            Vector3D last_dir = new Vector3D();


            int last_index = 0;

            // Built from the door list fixed at construction; the indices refer to this path's own
            // points.
            HashSet<int> hard_points = new HashSet<int>(GetHardPoints(_doors, path));

            Point3D last_add_point = new Point3D(0, 0, 0);

            for (int i = 1; i < path.Count; i++) {
                Point3D start = path[i - 1];
                Point3D end = path[i];
                Vector3D dir = end - start;

                // The test uses the end index i, but it keeps the start point i-1, so the point
                // before a hard point is kept too.
                if (i == 1 || hard_points.Contains(i) || (end - last_add_point).Length > MaxLineLength || Vector3D.AngleBetween(last_dir, dir) > AngleAsLine) {

                    result.Add(start);
                    last_index = i;
                    last_dir = dir;
                    last_add_point = start;

                    continue;
                }
            }

            // Appends every point from the last kept index to the end. A straight path with short
            // steps is therefore returned in full, and a path with fewer than two points is
            // returned as it is.
            result.AddRange(path.GetRange(last_index, path.Count - last_index));

            return result;
        }

        /// <summary>
        /// Сортирует по помещениям
        /// </summary>
        /// <param name="paths"></param>
        /// <returns></returns>
        private Dictionary<string, Dictionary<int, CEvacuationPath>> SortByRooms(List<CEvacuationPath> paths) {

            Dictionary<string, Dictionary<int, CEvacuationPath>> sorted_by_room = new Dictionary<string, Dictionary<int, CEvacuationPath>>();

            foreach (var path in paths) {
                CEvacuationPath last_path = new CEvacuationPath();

                foreach (var p in path) {
                    if (!sorted_by_room.ContainsKey(p.Location)) {
                        sorted_by_room.Add(p.Location, new Dictionary<int, CEvacuationPath>());
                    }
                    if (!sorted_by_room[p.Location].ContainsKey(p.Id)) {
                        sorted_by_room[p.Location].Add(p.Id, new CEvacuationPath());
                    }
                    sorted_by_room[p.Location][p.Id].Add(p);
                }
            }
            return sorted_by_room;
        }

        /// <summary>
        /// Copies each path's Start and End and keeps only the positions with h1 &lt;= Z &lt; h2,
        /// in their original order. Each path that leaves positions in the band becomes one floor
        /// path, even if those positions are not consecutive in the original.
        /// </summary>
        private List<CEvacuationPath> GetPathForHeight(double h1, double h2) {
            List<CEvacuationPath> result = new List<CEvacuationPath>();
            foreach (var path in _path_list) {
                if (path.Count == 0) {
                    continue;
                }

                //Оставим только точки из этажа и составим новый путь

                CEvacuationPath floor_path = new CEvacuationPath();
                floor_path.Start = path.Start;
                floor_path.End = path.End;
                foreach (var position in path) {
                    if (position.Z >= h1 && position.Z < h2) {
                        floor_path.Add(position);
                    }
                }

                if (floor_path.Count > 0) {
                    result.Add(floor_path);
                }
            }
            return result;
        }

        /// <summary>
        /// A class rather than a struct, so an entry stored in the door dictionary in GetHardPoints
        /// can be updated through the indexer.
        /// </summary>
        private class IndexDist {
            public int Index;
            public double Distance;
        }

        /// <summary>
        /// Converts each coordinate of the position to double and builds a Point3D from them.
        /// </summary>
        public static Point3D OccupantPositionToPoint(CPFOccupantPosition position) {
            double ox = (double)position.X;
            double oy = (double)position.Y;
            double oz = (double)position.Z;
            return new Point3D(ox, oy, oz);
        }

        private List<Point3D> EvacuationPathToPoints(CEvacuationPath evac_path) {
            List<Point3D> result = new List<Point3D>();

            foreach (CPFOccupantPosition position in evac_path) {
                double x1 = (double)position.X;
                double y1 = (double)position.Y;
                double z1 = (double)position.Z;

                result.Add(new Point3D(x1, y1, z1));
            }

            return result;
        }

        /// <summary>
        /// Builds one flat list of points from the given scenario. First it splits every path's
        /// positions by Location and then by position Id. Each piece is reduced to its first point,
        /// its sustained turns and its last point. Pieces whose start and end both lie within 3
        /// units of another piece's are averaged point by point. Any exception stops the work, and
        /// the points gathered so far are returned.
        /// </summary>
        public List<Point3D> MakeEvacuationPaths(IScenario scenario) {

            List<Point3D> result = new List<Point3D>();

            try {

                List<CEvacuationPath> paths = GetCPFOccupantPositionSortedByIdAndUniqCoordinates(scenario);
                HashSet<string> rooms = new HashSet<string>();
                Dictionary<string, Dictionary<int, CEvacuationPath>> sorted_by_room = new Dictionary<string, Dictionary<int, CEvacuationPath>>();
                foreach (var path in paths) {
                    foreach (var p in path) {
                        if (!sorted_by_room.ContainsKey(p.Location)) {
                            sorted_by_room.Add(p.Location, new Dictionary<int, CEvacuationPath>());
                        }
                        if (!sorted_by_room[p.Location].ContainsKey(p.Id)) {
                            sorted_by_room[p.Location].Add(p.Id, new CEvacuationPath());
                        }
                        sorted_by_room[p.Location][p.Id].Add(p);
                    }
                }

                Dictionary<int, List<Point3D>> path_point_by_id = new Dictionary<int, List<Point3D>>();

                foreach (var room in sorted_by_room) {
                    string room_name = room.Key;

                    foreach (var path in room.Value) {
                        int path_id = path.Key;
                        CEvacuationPath cpath = path.Value;

                        List<Point3D> point_path = new List<Point3D>();
                        Vector3D last_dir = new Vector3D();

                        // Segments that turn 60 degrees or less from the last saved direction are
                        // skipped, so only the first point, sustained turns and the last point
                        // stay.
                        for (int i = 1; i < cpath.Count; i++) {
                            Point3D start = OccupantPositionToPoint(cpath[i - 1]);
                            Point3D end = OccupantPositionToPoint(cpath[i]);
                            Vector3D dir = end - start;
                            if (i == 1) {
                                point_path.Add(OccupantPositionToPoint(cpath[i - 1]));
                                last_dir = dir;
                            }
                            else {
                                double angle = 60;//угол, после которого считается изменения положения человека
                                if (Vector3D.AngleBetween(last_dir, dir) > angle) {
                                    double lenght = NearPointDist;
                                    int j;
                                    // Adds up the lengths of the following segments that also turn
                                    // more than 60 degrees away from the saved direction, and
                                    // stops once more than NearPointDist has been covered. A turn
                                    // that lasts no longer than that up to the end of the piece
                                    // adds no point.
                                    for (j = i + 1; j < cpath.Count; j++) {
                                        Vector3D next_dir = OccupantPositionToPoint(cpath[j]) - OccupantPositionToPoint(cpath[j - 1]);
                                        if (Vector3D.AngleBetween(last_dir, next_dir) > angle) {
                                            lenght -= next_dir.Length;
                                        }
                                        if (lenght < 0) {
                                            break;
                                        }
                                    }
                                    // Moves the loop back to just before the segment that ended
                                    // the scan. The point added is the start of the segment before
                                    // it, and its direction becomes the new reference.
                                    i = j - 1;
                                    // The scan reached the end without covering the length, so no
                                    // corner is kept. The loop then finishes, and only the final
                                    // point is added below.
                                    if (j == cpath.Count) {
                                        continue;
                                    }
                                    point_path.Add(OccupantPositionToPoint(cpath[i - 1]));
                                    last_dir = OccupantPositionToPoint(cpath[i]) - OccupantPositionToPoint(cpath[i - 1]);
                                }
                                else {
                                    continue;
                                }
                            }
                        }

                        point_path.Add(OccupantPositionToPoint(cpath[cpath.Count - 1]));
                        if (!path_point_by_id.ContainsKey(path_id)) {
                            path_point_by_id.Add(path_id, point_path);
                        }
                        else {
                            // Pieces with the same Id from different rooms are joined in the order
                            // the rooms were first met.
                            path_point_by_id[path_id].AddRange(point_path);
                        }
                    }
                }

                List<List<Point3D>> list_points = new List<List<Point3D>>();
                List<KeyValuePair<int, List<Point3D>>> result_list = path_point_by_id.ToList();
                List<int> merged_path = new List<int>();

                for (int i = 0; i < result_list.Count; i++) {
                    list_points.Clear();
                    list_points.Add(result_list[i].Value);

                    if (merged_path.Contains(i)) {
                        continue;
                    }

                    for (int j = i + 1; j < result_list.Count; j++) {
                        // Two pieces belong together when both their first points and their last
                        // points lie closer than 3 units.
                        Vector3D start = result_list[i].Value[0] - result_list[j].Value[0];
                        if (start.Length >= 3) {
                            continue;
                        }
                        Vector3D end = result_list[i].Value[result_list[i].Value.Count - 1] - result_list[j].Value[result_list[j].Value.Count - 1];
                        if (end.Length >= 3) {
                            continue;
                        }
                        list_points.Add(result_list[j].Value);
                        merged_path.Add(j);
                    }

                    Point3D average_point = new Point3D();
                    // A piece with no partner adds nothing to the result; only groups of two or
                    // more are averaged.
                    if (list_points.Count > 1) {

                        int min_path_segment = int.MaxValue;

                        foreach (List<Point3D> p in list_points) {
                            min_path_segment = Math.Min(min_path_segment, p.Count);
                        }

                        // Averages index by index up to the length of the shortest piece, then
                        // adds the average of all last points, so every group ends at the mean of
                        // its end points.
                        for (int j = 0; j < min_path_segment; j++) {
                            average_point = new Point3D();
                            foreach (List<Point3D> p in list_points) {
                                if (p.Count <= j) {
                                    continue;
                                }
                                average_point.Offset(p[j].X, p[j].Y, p[j].Z);
                            }

                            result.Add(new Point3D(average_point.X / list_points.Count(), average_point.Y / list_points.Count(), average_point.Z / list_points.Count()));
                        }

                        average_point = new Point3D();
                        foreach (List<Point3D> p in list_points) {
                            average_point.Offset(p.Last().X, p.Last().Y, p.Last().Z);
                        }

                        result.Add(new Point3D(average_point.X / list_points.Count(), average_point.Y / list_points.Count(), average_point.Z / list_points.Count()));
                    }
                }

            }
            catch (Exception) {

            }

            return result;
        }

        #region new
        /// <summary>
        /// Builds one CEvacuationPath per person, in the people manager's order, with the room name
        /// as Start and the exit name as End. Only CPFOccupantPosition entries are added, through
        /// AddUniq with a tolerance of 0.01. Each path is then limited to MaxPathPoints using the
        /// scenario's doors. A person without positions still gets an empty path, which
        /// GetPathForHeight skips. A null scenario gives an empty list.
        /// </summary>
        private List<CEvacuationPath> GetCPFOccupantPositionSortedByIdAndUniqCoordinates(IScenario scenario) {

            List<CEvacuationPath> result = new List<CEvacuationPath>();

            if (scenario == null) {
                return result;
            }

            List<IPFPeople> people = scenario.getChildCast<IPFPeopleManager>().getChildsCast<IPFPeople>();

            List<IPFDoor> doors = new List<IPFDoor>();
            // здесь мы должны задать двери
            scenario.getAllChildsCast(doors);

            for (int pi = 0; pi < people.Count; pi++) {
                IPFPeople p = people[pi];
                CEvacuationPath path;

                path = new CEvacuationPath();
                // The cache is sized before any AddUniq call and cleared only after
                // LimitPointsCount, so both of those calls run while it is set up.
                path.SetCacheSize(p.EvacuationPath.Count);
                path.Start = p.RoomName;
                path.End = p.ExitName;
                result.Add(path);
                foreach (var position in p.EvacuationPath) {
                    if (position is CPFOccupantPosition occupated_position) {
                        path.AddUniq(occupated_position, 0.01);
                    }
                }

                // Passing the doors lets the limit take them into account; the limit is read at
                // the time of the call.
                path.LimitPointsCount(MaxPathPoints, doors);
                path.ClearCache();
            }

            return result;
        }
        #endregion
    }
}
