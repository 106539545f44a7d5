/*
 * Reads a namelist-style input text, in which each record starts with '&' and ends with '/', into
 * lists of records. It then finds rooms by drawing each horizontal layer of a combined grid into a
 * bitmap and tracing its contours, and turns slice planes into per-room devices and slice output
 * files. LoadFromFile must run first: it fills meshes and sets each mesh's glXB, which the later
 * layer tests compare against. CollectRooms needs meshes, obstructions and holes. LinkDevcs and
 * PrepareSlices need the rooms it builds, and SaveSlices needs the slices PrepareSlices builds.
 * Long loops check the static CancelCalculation flag and return early, leaving the lists partly
 * filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Documents;
using BELRORA.Helpers;

namespace BELRORA
{
    /// <summary>
    /// Holds a whole project: parsed records, the cached global grid, the rooms found on it and the
    /// slices prepared for output.
    /// </summary>
    public class TFDSProject
    {
        /// <summary>
        /// Holds the directory containing the loaded file, not the file path itself.
        /// </summary>
        public string filepath;

        /// <summary>
        /// A &amp;HEAD record sets this while loading, but LoadFromFile always overwrites it at the
        /// end with the file name without extension. SaveSlices uses it as the prefix of slice file
        /// names.
        /// </summary>
        public string CHID;
        /// <summary>
        /// The defaults 60 and 23 stay unless a &amp;TIME or &amp;MISC record replaces them.
        /// </summary>
        public double T_END, T0;
        /// <summary>
        /// &amp;SPEC records are added here as soon as they are read, while &amp;REAC bodies are
        /// applied only after the whole text is scanned.
        /// </summary>
        public TFDSReac REAC = new TFDSReac();

        public List<TFDSSurface> surfaces = new List<TFDSSurface>();
        public List<TFDSObstruction> obsts = new List<TFDSObstruction>();
        public List<TFDSHole> holes = new List<TFDSHole>();
        /// <summary>
        /// Holds one entry per distinct ramp ID, because records sharing an ID are loaded into the
        /// same object.
        /// </summary>
        public List<TFDSRamp> ramps = new List<TFDSRamp>();
        /// <summary>
        /// Filled by CollectRooms, and then read by LinkDevcs and PrepareSlices.
        /// </summary>
        public List<TFDSRoom> rooms = new List<TFDSRoom>();
        public List<TFDSVent> vents = new List<TFDSVent>();
        /// <summary>
        /// Holds the parsed devices plus the per-layer template devices that PrepareSlices appends.
        /// </summary>
        public List<TFDSDevc> devcs = new List<TFDSDevc>();
        /// <summary>
        /// Holds only the slice records whose LoadFromString returned true.
        /// </summary>
        public List<TFDSSLCF> slcfs = new List<TFDSSLCF>();
        /// <summary>
        /// Filled by PrepareSlices with one entry per slice record and mesh pair whose plane falls
        /// strictly inside that mesh.
        /// </summary>
        public List<TSlice> slices = new List<TSlice>();

        public List<TFDSMesh> meshes = new List<TFDSMesh>();
        /// <summary>
        /// Cache for GlobalMesh. The constructor resets it to null, so the first GlobalMesh call
        /// builds it from whatever meshes exist at that moment and later calls reuse it unchanged.
        /// </summary>
        private TFDSMesh glMesh = new TFDSMesh();

        /// <summary>
        /// Sets defaults and clears the grid cache so that GlobalMesh computes it on first use.
        /// </summary>
        public TFDSProject()
        {
            T_END = 60;
            T0 = 23;
            glMesh = null;
            CHID = "";
        }

        /// <summary>
        /// Scans the text one record at a time, passes each record body to a loader for its type,
        /// and then finishes the reactions and maps every mesh onto the global grid.
        /// </summary>
        public void LoadFromFile(string fname)
        {
            // Keeps only the directory, so files written later can sit next to the input.
            filepath = new FileInfo(fname).Directory.FullName;
            string fds = File.ReadAllText(fname);
            // a is the scan position, which ends up on a record's '&'; b becomes the index just
            // past that record's body.
            int a = 0,b;
            // Reaction bodies are collected here so they can be applied after all &SPEC records
            // have been read, whatever their order in the file.
            List<string> reactSources = new List<string>();
            while (a < fds.Length)
            {
                // Cancelling here returns before the reaction step and before the glXB mapping.
                if (CProgressCalculation.CancelCalculation) return;
                while (a < fds.Length && fds[a] != '&') a++;
                // определение конца статии
                b = a + 1;
                // i counts apostrophes, so a '/' ends the record only outside a quoted string. In
                // &HEAD TITLE='a/b' / the inner slash comes after one apostrophe (odd count) and
                // is skipped, while the final slash ends the record. A following '&' also ends it.
                for (int i = 0; b < fds.Length; b++)
                {
                    if (fds[b] == '/' && (i % 2 == 0)) break;
                    if (fds[b] == '&') break;
                    if (fds[b] == '\'') i++;
                }
                // Runs when no closing '/' or '&' is found, and also when no further '&' exists.
                // In both cases the scan stops and any text left over is ignored.
                if (b >= fds.Length) break;
                // получение типа статьи
                var type = fds.Substring(a, 5);
                // Moves past the five-character type such as "&MESH" and one separator character,
                // so the body passed on runs from there up to the terminator, excluding it. Record
                // types not listed in the switch are skipped.
                a += 1 + type.Length;
                // загрузка статьи
                if (a != b)
                switch (type)
                {
                    case "&TIME":
                        TFDSTime time = new TFDSTime();
                        time.LoadFromString(fds.Substring(a, b-a));
                        T_END = time.t_end;
                        break;
                    case "&HEAD":
                        TFDSHead head = new TFDSHead();
                        head.LoadFromString(fds.Substring(a, b - a));
                        CHID = head.CHID;
                        break;
                    case "&MISC":
                        TFDSMisc misc = new TFDSMisc();
                        misc.LoadFromString(fds.Substring(a, b - a));
                        T0 = misc.t0;
                        break;
                    case "&MESH":
                        TFDSMesh mesh = new TFDSMesh();
                        // The mesh is added before it is loaded; the glXB mapping at the end of
                        // the method relies on every mesh being in this list.
                        meshes.Add(mesh);
                        mesh.LoadFromString(fds.Substring(a, b - a));
                        break;
                    case "&REAC":
                        // Only the body text is stored here. REAC parses it after the scan loop.
                        reactSources.Add(fds.Substring(a, b - a));
                        break;
                    case "&SPEC":
                        REAC.specs.Add(new TFDSSpec());
                        REAC.specs.Last().LoadFromString(fds.Substring(a, b - a));
                        break;
                    case "&SURF":
                        surfaces.Add(new TFDSSurface());
                        surfaces.Last().LoadFromString(fds.Substring(a, b - a));
                        break;
                    case "&RAMP":
                        TFDSRamp nramp = new TFDSRamp();
                        // Only the ID is read first, to find an existing ramp with the same ID. If
                        // one exists, the full body is loaded into that existing object and no new
                        // entry is added.
                        nramp.LoadID(fds.Substring(a, b - a));
                        bool find = false;
                        foreach (var ramp in ramps)
                            if (ramp.ID == nramp.ID)
                            {
                                ramp.LoadFromString(fds.Substring(a, b - a));
                                find = true;
                                break;
                            }
                        if (!find)
                        {
                            nramp.LoadFromString(fds.Substring(a, b - a));
                            ramps.Add(nramp); 
                        }
                        break;
                    case "&OBST":
                        obsts.Add(new TFDSObstruction());
                        obsts.Last().LoadFromString(fds.Substring(a, b - a));
                        break;
                    case "&HOLE":
                        holes.Add(new TFDSHole());
                        holes.Last().LoadFromString(fds.Substring(a, b - a));
                        break;
                    case "&VENT":
                        vents.Add(new TFDSVent());
                        vents.Last().LoadFromString(fds.Substring(a, b - a));
                        break;
                    case "&DEVC":
                        devcs.Add(new TFDSDevc());
                        devcs.Last().LoadFromString(fds.Substring(a, b - a));
                        break;
                    case "&SLCF":
                        var slcf = new TFDSSLCF();
                        // A slice record is kept only when its loader reports success.
                        if (slcf.LoadFromString(fds.Substring(a, b - a)))
                            slcfs.Add(slcf);
                        break;
                }
                // получение следующей статьи
                a = b;
            }
            // загружаем все источники реакций
            foreach (var src in reactSources)
            {
                // Order matters here: all reaction bodies are loaded, then fuel, air and products
                // are detected, then the stoichiometry is calculated.
                REAC.LoadFromString(src);
            }
            // выделяем продукты горения
            REAC.DetectFuelAirProducts();
            // вычисляем коэффициенты
            REAC.CalcStoichiometry();
            // Overrides any CHID read from a &HEAD record.
            CHID = Path.GetFileNameWithoutExtension(fname);
            // The first GlobalMesh call builds and caches the grid from all loaded meshes.
            TFDSMesh tglMesh = GlobalMesh();
            foreach(var mesh in meshes)
            {
                // Converts each mesh's XB bounds into global grid indices in glXB, which
                // GetMeshesAtZ compares with layer numbers.
                tglMesh.XBToCoord(mesh.XB, mesh.glXB);
            }
        }

        /// <summary>
        /// Lets each surface resolve its ramp references against the loaded ramps; it needs
        /// LoadFromFile to have run first.
        /// </summary>
        public void LinkRamps()
        {
            //связывание поверхностей и ramp'ов
            foreach (var surf in surfaces)
            {
                surf.LinkRamp(ramps);
            }
        }

        /// <summary>
        /// Attaches surface objects to obstruction faces and vents by matching ID strings.
        /// </summary>
        public void LinkSurfs()
        {
            //связывание препятствий и поверхностей
            foreach (var obst in obsts)
            {
                if (CProgressCalculation.CancelCalculation) return;
                // Checks all six faces of each obstruction against every surface. The loop does
                // not stop at the first match, so with duplicate surface IDs the last one wins. A
                // face with no match keeps its previous surf value.
                for (int i = 0; i < 6; i++)
                    foreach (var surf in surfaces)
                    {
                        if (obst.SURF_ID[i] == surf.ID) obst.surf[i] = surf;
                    }
            }
            //связивание отверстий и поверхностей для вентиляции
            foreach (var vent in vents)
            {
                foreach (var surf in surfaces)
                {
                    // As with obstructions, the last surface with a matching ID is kept.
                    if (vent.SURF_ID == surf.ID) vent.surf = surf;
                }
            }
        }

        /// <summary>
        /// Gives each device to every room whose inside contains its XYZ, so a device in
        /// overlapping rooms is added to each of them. It needs rooms from CollectRooms.
        /// </summary>
        public void LinkDevcs()
        {
            foreach (var devc in devcs)
            {
                if (CProgressCalculation.CancelCalculation) return;
                foreach (var room in rooms)
                {
                    if (room.isDeviceInside(devc.XYZ))
                        room.AddDevc(devc);
                }
            }
        }

        /// <summary>
        /// Builds rooms in four passes. First, every layer from the top down is drawn into a bitmap
        /// and its contours are traced. Next, layers are walked from the top down: existing rooms
        /// are extended downward where their contour still touches walls, and new rooms are made
        /// from the remaining outer contours. Then gaps between wall runs become wall holes, which
        /// are stacked over layers. Finally, each stacked hole is paired with a matching one in
        /// another room.
        /// </summary>
        public void CollectRooms()
        {
            TFDSMesh glmesh = GlobalMesh();
            int progress = 0;
            CCommonFunctions.Log().Add("Сканирование топологии: 0%  ");
            // One contour list per layer of the global grid, indexed by z.
            List<List<TContour>> conts = new List<List<TContour>>();
            for (int z = 0; z < glmesh.IJK[2]; z++)
                conts.Add(new List<TContour>());
            // проверяем хоть одна ячейка БИМа должна быть.
            if (glmesh.IJK[0] <= 0 && glmesh.IJK[1] <= 0) return;
            // Uses one pixel per global cell, IJK[0] by IJK[1].
            using (Bitmap bmp = new Bitmap(glmesh.IJK[0], glmesh.IJK[1], PixelFormat.Format24bppRgb))
            {
                double x0 = glmesh.XB[0], y0 = glmesh.XB[2], z0 = glmesh.XB[4];
                // Each layer is first painted red; mesh areas are painted black over it, then
                // obstructions red and holes black, so a later step overrides an earlier one. The
                // contours therefore follow the boundaries between black and red areas.
                for (int z = glmesh.IJK[2] - 1; z >= 0; z--)
                {
                    if (CProgressCalculation.CancelCalculation) return;
                    CCommonFunctions.FillBitmapRect(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height), Color.Red);
                    //from meshes
                    for (int i = 0; i < meshes.Count; i++)
                    {
                        TFDSMesh mesh = meshes[i];
                        // A box covers layer z when its rounded bottom index is at most z and its
                        // rounded top index is greater than z. For example, with z0 = 0, dz = 0.5,
                        // XB[4] = 1.0 and XB[5] = 3.0, the indices are 2 and 6, so layers 2 to 5
                        // are covered.
                        if (Math.Floor((mesh.XB[4] - z0) / (glmesh.dz) + 0.5) <= z &&
                            Math.Floor((mesh.XB[5] - z0) / (glmesh.dz) + 0.5) > z)
                        {
                            int x1, x2, y1, y2;
                            // Rounds each bound to the nearest cell line with floor(v + 0.5). For
                            // instance, (1.3 - 0) / 0.5 = 2.6 gives 3.
                            x1 = (int)Math.Floor((mesh.XB[0] - x0) / (glmesh.dx) + 0.5);
                            x2 = (int)Math.Floor((mesh.XB[1] - x0) / (glmesh.dx) + 0.5);
                            y1 = (int)Math.Floor((mesh.XB[2] - y0) / (glmesh.dy) + 0.5);
                            y2 = (int)Math.Floor((mesh.XB[3] - y0) / (glmesh.dy) + 0.5);
                            // Skips rectangles lying wholly outside the bitmap. Rectangles that
                            // only partly overlap are passed on as they are.
                            if (x1 < bmp.Width && x2 > 0 && y1 < bmp.Height && y2 > 0)
                            {
                                CCommonFunctions.FillBitmapRect(bmp,
                                    new Rectangle(x1, y1, x2 - x1, y2 - y1), Color.Black);
                            }
                        }
                    }
                    //from obstructions
                    foreach (var obst in obsts)
                    {
                        if (CProgressCalculation.CancelCalculation) return;
                        if (Math.Floor((obst.XB[4] - z0) / (glmesh.dz) + 0.5) <= z &&
                            Math.Floor((obst.XB[5] - z0) / (glmesh.dz) + 0.5) > z)
                        {
                            int x1, x2, y1, y2;
                            x1 = (int)Math.Floor((obst.XB[0] - x0) / (glmesh.dx) + 0.5);
                            x2 = (int)Math.Floor((obst.XB[1] - x0) / (glmesh.dx) + 0.5);
                            y1 = (int)Math.Floor((obst.XB[2] - y0) / (glmesh.dy) + 0.5);
                            y2 = (int)Math.Floor((obst.XB[3] - y0) / (glmesh.dy) + 0.5);
                            if (x1 < bmp.Width && x2 > 0 && y1 < bmp.Height && y2 > 0)
                            {
                                CCommonFunctions.FillBitmapRect(bmp,
                                    new Rectangle(x1, y1, x2 - x1, y2 - y1), Color.Red);
                            }
                        }
                    }
                    //from holes
                    foreach (var hole in holes)
                    {
                        if (CProgressCalculation.CancelCalculation) return;
                        // Horizontal holes, as judged by isXBHorizontal, are not drawn. The other
                        // holes are drawn last, so they cut black openings through the
                        // obstructions.
                        if (CCommonFunctions.isXBHorizontal(hole.XB)) continue;
                        if (Math.Floor((hole.XB[4] - z0) / (glmesh.dz) + 0.5) <= z &&
                            Math.Floor((hole.XB[5] - z0) / (glmesh.dz) + 0.5) > z)
                        {
                            int x1, x2, y1, y2;
                            x1 = (int)Math.Floor((hole.XB[0] - x0) / (glmesh.dx) + 0.5);
                            x2 = (int)Math.Floor((hole.XB[1] - x0) / (glmesh.dx) + 0.5);
                            y1 = (int)Math.Floor((hole.XB[2] - y0) / (glmesh.dy) + 0.5);
                            y2 = (int)Math.Floor((hole.XB[3] - y0) / glmesh.dy + 0.5);
                            if (x1 < bmp.Width && x2 > 0 && y1 < bmp.Height && y2 > 0)
                            {
                                CCommonFunctions.FillBitmapRect(bmp,
                                    new Rectangle(x1, y1, x2 - x1, y2 - y1), Color.Black);
                            }
                        }
                    }
                    // сканирование топологии
                    var bitmap = new TNet(bmp);
                    // Appends the traced contours for this layer to conts[z].
                    bitmap.GetContours(conts[z]);
                    // Reports progress rounded to the nearest percent. For example, after 3 of 8
                    // layers, 3 * 100 / 8 = 37.5, which rounds to 38.
                    CCommonFunctions.Log().RewriteLastLine("Сканирование топологии: " + ((int)Math.Floor((double)(++progress) * 100 / (glmesh.IJK[2]) + 0.5)).ToString() + "%  ");
                }
            }
            CCommonFunctions.Log().Add(Environment.NewLine);
            // анализ топологии (контуров)
            for (int z = glmesh.IJK[2] - 1; z >= 0; z--)
            {
                // The second pass also runs from the top layer down. A room's Zmax is fixed at
                // creation, and it grows only downward by lowering Zmin.
                if (CProgressCalculation.CancelCalculation) return;
                List<TFDSMesh> meshesByZ = new List<TFDSMesh>();
                GetMeshesAtZ(z, meshesByZ);
                if (meshesByZ.Count > 0)
                {
                    // для глобальной сетки не добавится
                    meshesByZ.Add(null);
                    foreach (var room in rooms)
                    {
                        if (CProgressCalculation.CancelCalculation) return;
                        // A room is tested only if its lowest layer so far is at most one above z,
                        // and the isListInAnother check between its InitMeshes and the meshes at
                        // this layer passes.
                        if ((room.Zmin - z <= 1)
                            && CCommonFunctions.isListInAnother<TFDSMesh>(room.InitMeshes, meshesByZ))
                        {
                            // поиск стен в сечение 
                            bool wallFinded = false;
                            var curWall = new TContour();
                            // Walks the room's contour and splits it into runs of consecutive
                            // vertices that isVertexInWall places on this layer's contours. A
                            // vertex off the walls closes the current run. wallFinded is set
                            // through ref by these calls.
                            bool wallStarted = CCommonFunctions.isVertexInWall(room.cont.vertices.First(), conts[z], ref wallFinded);
                            foreach (var vertex in room.cont.vertices)
                            {
                                if (wallStarted)
                                {
                                    if (CCommonFunctions.isVertexInWall(vertex, conts[z], ref wallFinded))
                                    {
                                        curWall.vertices.Add(vertex);
                                    }
                                    else
                                    {
                                        if (!room.walls.ContainsKey(z))
                                            room.walls.Add(z, new List<TContour>());
                                        room.walls[z].Add(curWall);
                                        curWall = new TContour();
                                        wallStarted = false;
                                    }
                                }
                                else
                                {
                                    if (CCommonFunctions.isVertexInWall(vertex, conts[z], ref wallFinded))
                                    {
                                        curWall.vertices.Add(vertex);
                                        wallStarted = true;
                                    }
                                }
                            }
                            // Stores the run still open when the contour ends.
                            if (curWall.vertices.Count > 0)
                            {
                                if (!room.walls.ContainsKey(z))
                                    room.walls.Add(z, new List<TContour>());
                                room.walls[z].Add(curWall);
                                curWall = null;
                            }
                            // проверка нужно ли добавлять эту комнату к этой горизонтали
                            if (!wallFinded)
                            {
                                // If no vertex touched a wall, this layer's runs are cleared and
                                // Zmin stays where it was, so the room does not extend down to z.
                                if (room.walls.ContainsKey(z)) room.walls[z].Clear();
                            }
                            else
                            {
                                // склеим две границы
                                if (room.walls[z].Count > 1)
                                {
                                    // The contour is closed, so a run ending at the last vertex
                                    // may continue the run that starts at the first vertex. When
                                    // the last run's end is a 4-neighbour of the first run's
                                    // start, the two are joined. For example, ends at (4,2) and
                                    // (5,2) give |4-5| + |2-2| = 1, so the joined run is the last
                                    // run followed by the first.
                                    TContour first = room.walls[z].First();
                                    TContour last = room.walls[z].Last();
                                    int x1 = first.vertices.First().X;
                                    int y1 = first.vertices.First().Y;
                                    int x2 = last.vertices.Last().X;
                                    int y2 = last.vertices.Last().Y;
                                    if (Math.Abs(x1 - x2) + Math.Abs(y1 - y2) == 1)
                                    {
                                        List<Point> points = new List<Point>(first.vertices);
                                        first.vertices.Clear();
                                        first.vertices.AddRange(last.vertices);
                                        first.vertices.AddRange(points);
                                        room.walls[z].RemoveAt(room.walls[z].Count - 1);
                                    }
                                }
                                // Marks this layer as the room's new lowest layer.
                                room.Zmin = z;
                            }
                        }
                    }
                }
                //выделение комнат на текущей горизонтали
                // во-первых берем контуры против часовой стрелки
                List<TContour> selConts = new List<TContour>();
                // Only counter-clockwise contours not yet used for a room become candidates for
                // new rooms.
                foreach (var cont in conts[z])
                {
                    if (cont.isCCW() && !cont.usedtoroom) selConts.Add(cont);
                }
                // во-вторых отбросим контуры лежащие внутри последующих
                List<TContour> checkConts = new List<TContour>();
                foreach (var room in rooms)
                {
                    // Rooms whose lowest layer is now z are the ones already present on this
                    // layer, and their simplified contours are used to reject candidates.
                    if (room.Zmin == z) checkConts.Add(room.simplecont);
                }
                // Bounding rectangles are computed once, so the cheap isRectInside test can run
                // before isContourInside.
                Dictionary<TContour, CFIMRect> prerectsConts = new Dictionary<TContour, CFIMRect>();
                foreach (var cont in selConts)
                {
                    prerectsConts.Add(cont, CCommonFunctions.GetContourRect(cont));
                }
                foreach (var cont in checkConts)
                {
                    CFIMRect r = CCommonFunctions.GetContourRect(cont);
                    prerectsConts.Add(cont, r);
                }
                // Drops each candidate that lies inside an existing room's contour, checking the
                // rectangle first and then the contour. i advances only when nothing was removed.
                for (int i = 0; i < selConts.Count; )
                {
                    if (CProgressCalculation.CancelCalculation) return;
                    bool erased = false;
                    foreach (var cont in checkConts)
                    {
                        if (CCommonFunctions.isRectInside(prerectsConts[selConts[i]], prerectsConts[cont]) &&
                            CCommonFunctions.isContourInside(selConts[i], cont)) // это уже добавленная комната
                        {
                            selConts.RemoveAt(i);
                            erased = true;
                            break;
                        }
                    }
                    if (!erased) i++;
                }
                // получим чистые контура
                for (int i = 0; i < selConts.Count; )
                {
                    if (CProgressCalculation.CancelCalculation) return;
                    // For each pair of candidates, the one found inside the other is removed, so
                    // of a nested pair only the enclosing contour stays. After removing i, the
                    // loop restarts at the same index; after removing j, it rechecks the same j.
                    int j = i + 1;
                    bool i_erased = false;
                    while (j < selConts.Count)
                    {
                        if (CCommonFunctions.isRectInside(prerectsConts[selConts[i]], prerectsConts[selConts[j]]) &&
                            CCommonFunctions.isContourInside(selConts[i], selConts[j])) // это уже добавленная комната
                        {
                            selConts.RemoveAt(i);
                            i_erased = true;
                            break;
                        }
                        if (CCommonFunctions.isRectInside(prerectsConts[selConts[j]], prerectsConts[selConts[i]]) &&
                            CCommonFunctions.isContourInside(selConts[j], selConts[i]))
                        {
                            selConts.RemoveAt(j);
                        }
                        else j++;
                    }
                    if (!i_erased) i++;
                }
                // добавляем комнаты на текущей горизонтали
                foreach (var cont in selConts)
                {
                    if (CProgressCalculation.CancelCalculation) return;
                    // The new room's ID combines the layer and the room count, for example
                    // "Room-7-3" for the third room overall, found on layer 7. The full contour
                    // becomes its single wall run on this layer, so no gap exists at its top
                    // layer. InitMeshes records the meshes its vertices pass through.
                    TFDSRoom room = new TFDSRoom();
                    rooms.Add(room);
                    room.ID = "Room-" + z + "-" + rooms.Count;
                    room.cont.vertices.AddRange(cont.vertices);
                    CCommonFunctions.GetSimpleContour(room.cont, room.simplecont);
                    if (!room.walls.ContainsKey(z)) 
                        room.walls.Add(z, new List<TContour>());
                    room.walls[z].Add(cont);
                    room.Zmax = room.Zmin = z;
                    room.glmesh = GlobalMesh();
                    // вычисление блоков на уровне комнаты
                    GetMeshesOfContour(z, room.cont, room.InitMeshes);
                }
            }
            // добавляем отверстия разобщения в комнат
            foreach (var room in rooms)
            {
                if (CProgressCalculation.CancelCalculation) return;
                // For each layer, the end of each wall run is compared with the start of the next
                // run, wrapping to the first. A pair that is not 4-adjacent marks a gap and
                // becomes a wall hole. For example, (10,3) and (10,7) are 4 apart, which gives a
                // hole. With a single closed run, its last and first vertices are adjacent, so no
                // hole is made.
                for (int z = room.Zmin; z <= room.Zmax; z++)
                {
                    int j = 0;
                    for (j = 0; j < room.walls[z].Count; j++)
                    {
                        int n = j + 1;
                        if (n >= room.walls[z].Count) n = 0;
                        TFDSSimpleWallHole simplehole = new TFDSSimpleWallHole();
                        simplehole.v1 = room.walls[z][j].vertices.Last();
                        simplehole.v2 = room.walls[z][n].vertices.First();
                        if (Math.Abs(simplehole.v1.X - simplehole.v2.X) + Math.Abs(simplehole.v1.Y - simplehole.v2.Y) != 1)
                        {
                            simplehole.z = z;
                            if (!room.holes.ContainsKey(z))
                                room.holes.Add(z, new List<TFDSSimpleWallHole>());
                            room.holes[z].Add(simplehole);
                        }
                    }
                }
            }
            // выделение отверстий разобщения
            foreach (var room in rooms)
            {
                if (CProgressCalculation.CancelCalculation) return;
                // Layers are visited upward, so a hole extends an existing stack when its
                // endpoints match and its layer equals the stack's z plus height; that stack's
                // height then grows by one. Otherwise the hole starts a new, still unlinked stack
                // owned by this room.
                for (int z = room.Zmin; z <= room.Zmax; z++)
                {
                    if (room.holes.ContainsKey(z))
                        foreach (var hole in room.holes[z])
                        {
                            TFDSSumWallHole findedsum = null;
                            foreach (var sum in room.sumholes)
                            {
                                if (hole.v1 == sum.v1 && hole.v2 == sum.v2 && z == sum.z + sum.height)
                                {
                                    findedsum = sum;
                                    findedsum.height++;
                                    break;
                                }
                            }
                            if (findedsum == null)
                            {
                                findedsum = new TFDSSumWallHole(hole);
                                room.sumholes.Add(findedsum);
                                findedsum.m_room = room;
                                findedsum.LinkedHole = null;
                            }
                        }
                }
            }
            // Оконтурим и свяжем проёмы между блоками
            foreach (var room in rooms)
            {
                if (CProgressCalculation.CancelCalculation) return;
                // For each unlinked stacked hole, finds the first contour at its layer containing
                // v1. It then walks that contour's vertices forward from the next index, wrapping
                // around until it is back at v1. At each vertex it searches other rooms spanning
                // the layer for a stacked hole at the same z whose v2 equals the vertex. The first
                // one found is linked both ways.
                foreach (var hole in room.sumholes)
                {
                    if (hole.LinkedHole == null)
                    {
                        Point p1 = hole.v1;
                        TContour sel_cont = null;
                        int first_contur = -1;
                        foreach (var cont in conts[hole.z])
                        {
                            if (sel_cont != null) break;
                            for (int i = 0; i < cont.vertices.Count; i++)
                                if (p1 == cont.vertices[i])
                                {
                                    sel_cont = cont;
                                    first_contur = i;
                                    break;
                                }
                        }
                        // A hole whose v1 lies on no contour of its layer stays unlinked.
                        if (first_contur == -1) continue;
                        // поиск стены вокруг комнаты
                        TFDSSumWallHole finded = null;
                        for (int i = first_contur+1; finded == null && i != first_contur; i++)
                        {
                            // Wraps to index 0 at the end of the contour, and stops when the start
                            // vertex was 0 itself.
                            if (i >= sel_cont.vertices.Count)
                            {
                                i = 0;
                                if (i == first_contur) break;
                            }
                            foreach (var sroom in rooms)
                            {
                                if (finded != null) break;
                                if (sroom != room && hole.z >= sroom.Zmin && hole.z <= sroom.Zmax)
                                {
                                    foreach (var sumhole in sroom.sumholes)
                                    {
                                        if (sumhole.z == hole.z &&
                                                sel_cont.vertices[i] == sumhole.v2)
                                        {
                                            finded = sumhole;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        if (finded != null)
                        {
                            hole.LinkedHole = finded;
                            finded.LinkedHole = hole;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends meshes whose global layer range contains z; the list is not cleared first. glXB
        /// must already be set by LoadFromFile.
        /// </summary>
        public void GetMeshesAtZ(int z, List<TFDSMesh> mlst)
        {
            foreach (var mesh in meshes)
            {
                if (mesh.glXB[4] <= z && mesh.glXB[5] > z)
                    mlst.Add(mesh);
            }
        }
        /// <summary>
        /// Records each mesh that the contour's vertices pass through on layer z, in walk order.
        /// The last-mesh check skips runs of vertices in the same mesh, and IndexOf keeps the list
        /// free of repeats.
        /// </summary>
        public void GetMeshesOfContour(int z, TContour cont, List<TFDSMesh> mlst)
        {
            List<TFDSMesh> sublst = new List<TFDSMesh>();
            GetMeshesAtZ(z, sublst);
            TFDSMesh last = null;
            foreach (var v in cont.vertices)
            {
                if (CProgressCalculation.CancelCalculation) return;
                TFDSMesh found = CCommonFunctions.GetMeshOfVertex(v, sublst);
                if (found != last)
                {
                    last = found;
                    if (mlst.IndexOf(last) == -1) mlst.Add(last);
                }
            }
        }

        /// <summary>
        /// Returns the cached grid if it exists. Otherwise it builds a box around all meshes that
        /// uses the finest dx, dy and dz among them, snaps its bounds, and counts cells by
        /// truncation. For example, meshes spanning x from 0 to 4 with dx 0.25 and from 4 to 10
        /// with dx 0.5 give XB[0..1] = 0..10 and dx = 0.25, so IJK[0] = 40 if snapping leaves the
        /// bounds unchanged.
        /// </summary>
        public TFDSMesh GlobalMesh()
        {
            if (this.glMesh != null) return glMesh;
            this.glMesh = new TFDSMesh();
            // Start values of 1e6 and -1e6 let the first mesh replace each minimum and maximum.
            glMesh.XB[0] = glMesh.XB[2] = glMesh.XB[4] = 1e6;
            glMesh.XB[1] = glMesh.XB[3] = glMesh.XB[5] = -1e6;
            glMesh.dx = glMesh.dy = glMesh.dz = 1e6;
            //find left,bottom,min y,min z
            foreach (var mesh in this.meshes)
            {
                if (mesh.XB[0] < glMesh.XB[0]) glMesh.XB[0] = mesh.XB[0];
                if (mesh.XB[1] > glMesh.XB[1]) glMesh.XB[1] = mesh.XB[1];
                if (mesh.XB[2] < glMesh.XB[2]) glMesh.XB[2] = mesh.XB[2];
                if (mesh.XB[3] > glMesh.XB[3]) glMesh.XB[3] = mesh.XB[3];
                if (mesh.XB[4] < glMesh.XB[4]) glMesh.XB[4] = mesh.XB[4];
                if (mesh.XB[5] > glMesh.XB[5]) glMesh.XB[5] = mesh.XB[5];
                if (mesh.dx < glMesh.dx) glMesh.dx = mesh.dx;
                if (mesh.dy < glMesh.dy) glMesh.dy = mesh.dy;
                if (mesh.dz < glMesh.dz) glMesh.dz = mesh.dz;
            }
            glMesh.XB[0] = glMesh.SnapToX(glMesh.XB[0]);
            glMesh.XB[1] = glMesh.SnapToX(glMesh.XB[1]);
            glMesh.XB[2] = glMesh.SnapToY(glMesh.XB[2]);
            glMesh.XB[3] = glMesh.SnapToY(glMesh.XB[3]);
            glMesh.XB[4] = glMesh.SnapToZ(glMesh.XB[4]);
            // Zdiff ends up as the raw top minus the snapped top, the amount the top bound moved
            // when snapped.
            glMesh.Zdiff = glMesh.XB[5];
            glMesh.XB[5] = glMesh.SnapToZ(glMesh.XB[5]);
            glMesh.Zdiff = glMesh.Zdiff - glMesh.XB[5];
            glMesh.IJK[0] = (int)((glMesh.XB[1] - glMesh.XB[0]) / glMesh.dx);
            glMesh.IJK[1] = (int)((glMesh.XB[3] - glMesh.XB[2]) / glMesh.dy);
            glMesh.IJK[2] = (int)((glMesh.XB[5] - glMesh.XB[4]) / glMesh.dz);
            return glMesh;
        }
        /// <summary>
        /// Returns the first mesh, in list order, whose bounds fully contain the box, with
        /// inclusive comparisons, or null if there is none.
        /// </summary>
        public TFDSMesh GetMeshOfXB(double[] XB)
        {
            foreach (var mesh in meshes)
            {
                if (XB[0] >= mesh.XB[0] && XB[1] <= mesh.XB[1] &&
                    XB[2] >= mesh.XB[2] && XB[3] <= mesh.XB[3] &&
                    XB[4] >= mesh.XB[4] && XB[5] <= mesh.XB[5])
                    return mesh;
            }
            return null;
        }

        //расчет плоскостей и значений для них перед выводом в файл
        public void PrepareSlices()
        {
            // Per-mesh counter that numbers slices 1, 2 and so on, in the order they are created
            // for that mesh.
            Dictionary<int, int> sliceIndex = new Dictionary<int, int>();

            foreach (var slcf in slcfs)
            {
                if (CProgressCalculation.CancelCalculation) return;
                // Each slice record is tested against every mesh. A mesh is kept only when the
                // plane's cell index is strictly between 0 and that axis's IJK, so a plane on a
                // mesh face is skipped. One record can yield slices in several meshes.
                for (int me = 0; me < this.meshes.Count; me++)
                {
                    TFDSMesh mesh = this.meshes[me];
                    //находим мэш, к которому относится срез
                    int a;
                    switch (slcf.PB)
                    {
                        case TPB.PBX:
                            mesh.XToCoord(slcf.XYZ, out a);
                            if (a <= 0 || a >= mesh.IJK[0]) mesh = null;
                            break;
                        case TPB.PBY:
                            mesh.YToCoord(slcf.XYZ, out a);
                            if (a <= 0 || a >= mesh.IJK[1]) mesh = null;
                            break;
                        case TPB.PBZ:
                            mesh.ZToCoord(slcf.XYZ, out a);
                            if (a <= 0 || a >= mesh.IJK[2]) mesh = null;
                            break;
                    }
                    if (mesh != null)
                    {
                        // The plane axis is fixed at the found index, and the other two axes span
                        // 0..IJK inclusive, which is IJK + 1 nodes.
                        TSlice slice = new TSlice();
                        slices.Add(slice);
                        switch (slcf.PB)
                        {
                            case TPB.PBX:
                                mesh.XToCoord(slcf.XYZ, out slice.I1);
                                slice.I2 = slice.I1;
                                slice.J1 = 0;
                                slice.J2 = mesh.IJK[1];
                                slice.K1 = 0;
                                slice.K2 = mesh.IJK[2];
                                break;
                            case TPB.PBY:
                                slice.I1 = 0;
                                slice.I2 = mesh.IJK[0];
                                mesh.YToCoord(slcf.XYZ, out slice.J1);
                                slice.J2 = slice.J1;
                                slice.K1 = 0;
                                slice.K2 = mesh.IJK[2];
                                break;
                            case TPB.PBZ:
                                slice.I1 = 0;
                                slice.I2 = mesh.IJK[0];
                                slice.J1 = 0;
                                slice.J2 = mesh.IJK[1];
                                mesh.ZToCoord(slcf.XYZ, out slice.K1);
                                slice.K2 = slice.K1;
                                break;
                        }
                        slice.slcf = slcf;
                        slice.MeshIndex = me;
                        // SliceIndex becomes the file-name suffix in SaveSlices.
                        if (!sliceIndex.ContainsKey(me)) sliceIndex.Add(me, 1);
                        slice.SliceIndex = sliceIndex[me];
                        sliceIndex[me]++;
                    }
                }
            }
        
            //расчет значений для зарезов
            //для начала пробежимся по срезам
            foreach (var slice in slices)
            {
                // Assigns devices to each slice's nodes room by room. A room is skipped when the
                // plane, converted to a global grid index, falls outside its box in global cells.
                if (CProgressCalculation.CancelCalculation) return;
                //пробегаемся по комнатам, и находим с ними пересечение. далее смотрим, если срез пересекает комнату,
                //то формируем датчик в соответствующем месте для срезов для этой комнаты
                foreach (var room in rooms)
                {
                    //секция пересечения
                    int[] xyzb = new int[6];
                    // The room's box spans Left..Right in x, Bottom..Top in y and Zmin..Zmax+1 in
                    // z.
                    CFIMRect rc = CCommonFunctions.GetContourRect(room.simplecont);
                    xyzb[0] = rc.Left;
                    xyzb[1] = rc.Right;
                    xyzb[2] = rc.Bottom;
                    xyzb[3] = rc.Top;
                    xyzb[4] = room.Zmin;
                    xyzb[5] = room.Zmax + 1;
                    int s;
                    switch (slice.slcf.PB)
                    {
                        case TPB.PBX:
                            this.GlobalMesh().XToCoord(slice.slcf.XYZ, out s);
                            if (s < xyzb[0]) continue;
                            if (s > xyzb[1]) continue;
                            break;
                        case TPB.PBY:
                            this.GlobalMesh().YToCoord(slice.slcf.XYZ, out s);
                            if (s < xyzb[2]) continue;
                            if (s > xyzb[3]) continue;
                            break;
                        case TPB.PBZ:
                            this.GlobalMesh().ZToCoord(slice.slcf.XYZ, out s);
                            if (s < xyzb[4] || s > xyzb[5]) continue;
                            break;
                    }
                    //определение количества и размера плоскости
                    int wx = slice.I2 - slice.I1 + 1, wy = slice.J2 - slice.J1 + 1, wz = slice.K2 - slice.K1 + 1;
                    // Sizes elements to one entry per node, either truncating or padding with
                    // nulls. For example, a z-plane with I 0..20 and J 0..10 has 21 * 11 * 1 = 231
                    // nodes. The size is the same for every room of a slice, so only the first
                    // passing room changes it.
                    if (slice.elements.Count > wx * wy * wz)
                        slice.elements.RemoveRange(wx * wy * wz, slice.elements.Count - wx * wy * wz);
                    else
                        if (slice.elements.Count < wx * wy * wz)
                        {
                            slice.elements.Capacity = wx * wy * wz;
                            slice.elements.AddRange(new TFDSDevc[wx * wy * wz - slice.elements.Count]);
                        }

                    //формирование датчиков
                    TFDSMesh mesh = meshes[slice.MeshIndex];
                    // For each node layer, one template device with x and y set to 0 and the layer
                    // height as z is shared by every node inside the room. A node falling in
                    // several rooms keeps the template of the last one. The node index is
                    // (k-K1)*wx*wy + (j-J1)*wx + (i-I1); with wx = 21, j - J1 = 3 and i - I1 = 5,
                    // it is 68.
                    for (int k = slice.K1; k <= slice.K2; k++)
                    {
                        if (CProgressCalculation.CancelCalculation) return;
                        double[] point = new double[3];
                        // Node positions are the snapped mesh origin plus the cell size times the
                        // index.
                        point[2] = mesh.SnapToZ(mesh.XB[4]) + mesh.dz * k;
                        devcs.Add(new TFDSDevc());
                        TFDSDevc template = devcs.Last();
                        template.XYZ[0] = template.XYZ[1] = 0;
                        template.XYZ[2] = point[2];
                        template.QUANTITY = slice.slcf.QUANTITY;
                        template.SPEC_ID = slice.slcf.SPEC_ID;
                        template.units = slice.slcf.units;
                        template.isInSlice = true;
                        bool added = false;
                        for (int j = slice.J1; j <= slice.J2; j++)
                        {
                            if (CProgressCalculation.CancelCalculation) return;
                            point[1] = mesh.SnapToY(mesh.XB[2]) + mesh.dy * j;
                            for (int i = slice.I1; i <= slice.I2; i++)
                            {
                                point[0] = mesh.SnapToX(mesh.XB[0]) + mesh.dx * i;
                                if (room.isDeviceInside(point))
                                {
                                    slice.elements[(k - slice.K1) * wx * wy + (j - slice.J1) * wx + (i - slice.I1)] = template;
                                    if (!added)
                                    {
                                        room.AddDevc(template);
                                        added = true;
                                    }
                                }
                            }
                        }
                        // A template that covered no node in this room is removed. It is still the
                        // last item in devcs, since nothing else was added since.
                        if (!added)
                        {
                            devcs.RemoveAt(devcs.Count - 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes every slice's data file next to smv and appends one index entry per slice to smv.
        /// It returns true only if at least one entry was written, and false on cancellation.
        /// </summary>
        public bool SaveSlices(string smv, CProgressCalculation progress)
        {
            bool reenabled = false;
            int completed = 0;
            int slcount = slices.Count;
            // The header is logged only when slices exist, but the file is still opened for
            // appending and receives the closing newline even when there are none.
            if (slcount > 0) Log().Add("Сохранение значений сечения..." + Environment.NewLine);
            using (StreamWriter f = new StreamWriter(File.Open(smv, FileMode.Append), Encoding.Default))
            {
                // Holds the distinct mesh indices used by slices. Inside this block it hides the
                // meshes field.
                HashSet<int> meshes = new HashSet<int>();
                foreach (var slice in slices) meshes.Add(slice.MeshIndex);
                bool onemesh = meshes.Count < 2;
                // An empty line is added so that RewriteLastLine below overwrites it rather than
                // the header.
                Log().Add(string.Empty);
                using (var subprogress = progress.CreateSubProgressCalculation(slices.Count))
                {
                    foreach (var slice in slices)
                    {
                        if (CProgressCalculation.CancelCalculation) return false;
                        string sIndex = (slice.MeshIndex + 1).ToString("D4");
                        string sQuant = (slice.SliceIndex).ToString("D2");
                        string filename;
                        // With fewer than two distinct meshes, the mesh number is left out. For
                        // example, with CHID "room", mesh index 2 and SliceIndex 3, the name is
                        // room_03.sf for one mesh or room_0003_03.sf otherwise.
                        if (onemesh)
                            filename = CHID + "_" + sQuant + ".sf";
                        else
                            filename = CHID + "_" + sIndex + "_" + sQuant + ".sf";
                        // Takes the largest values.Count - 1 over the non-null devices, with nulls
                        // counting as 0, then clamps the result at 0. Empty elements also give 0.
                        int maxtimecount = slice.elements.Count == 0 ? 0 : slice.elements.Max(devc => devc == null ? 0 : devc.values.Count - 1);
                        maxtimecount = Math.Max(0, maxtimecount);
                        slice.SaveToFile(Path.GetDirectoryName(smv) + "\\" + filename, maxtimecount, subprogress);
                        if (CProgressCalculation.CancelCalculation)
                        {
                            return false;
                        }
                        // This blank line also ends the previous entry's units line, which is
                        // written without a newline.
                        f.WriteLine();
                        // The entry has a one-based mesh number and six node bounds, each
                        // right-aligned in six characters, followed by the file name, long name,
                        // short name and units, each on its own line after a space.
                        f.Write("SLCF" + (slice.MeshIndex + 1).ToString().PadLeft(6) + " &");
                        f.Write(slice.I1.ToString().PadLeft(6));
                        f.Write(slice.I2.ToString().PadLeft(6));
                        f.Write(slice.J1.ToString().PadLeft(6));
                        f.Write(slice.J2.ToString().PadLeft(6));
                        f.Write(slice.K1.ToString().PadLeft(6));
                        f.WriteLine(slice.K2.ToString().PadLeft(6));
                        f.WriteLine(" " + filename);
                        f.WriteLine(" " + slice.slcf.LONG_NAME);
                        f.WriteLine(" " + slice.slcf.SHORT_NAME);
                        f.Write(" " + slice.slcf.units);
                        reenabled = true;
                        // Uses integer percent, so 2 of 3 slices shows 66.
                        Log().RewriteLastLine("Сохранено сечений: " + ((++completed) * 100 / slcount).ToString() + "%");
                    }
                }
                // Ends the last entry's units line.
                f.WriteLine();
            }
            if (reenabled)
                Log().Add(Environment.NewLine + "Значения сечений сохранены" + Environment.NewLine);
            else
                Log().Add("Значения сечений не сохранены" + Environment.NewLine);
            return reenabled;
        }

        /// <summary>
        /// All log output goes through the single shared controller instance.
        /// </summary>
        CLogController Log()
        {
            return CLogController.GetInstance();
        }
    }
}
