using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using BELRORA.CFAST.Objects;
using BELRORA.Helpers;

namespace BELRORA.CFAST
{
    /// <summary>
    /// Converts an FDS model into a CFAST input file: the FDS records that CFAST has (HEAD, TIME,
    /// MISC, MATL, DEVC) become their CFAST groups, each room found in the model a compartment, each
    /// opening between rooms a wall vent, and each burning surface a fire with the reaction's
    /// chemistry and a heat-release table. The result gives the reaction and the total area of the
    /// burning surfaces.
    /// </summary>
    public class FDS2CFAST
    {
        public class FireRiskResultData
        {
            public TFDSReac REAC;
            public double TotalFireLoadArea = double.NaN;
        }

        private TFDSProject _project;

        /// <summary>
        /// Loads the FDS model; the calculation log goes to memo when one is given.
        /// </summary>
        public void Init(string fileName, TextBox memo, CProgressCalculation progress)
        {
            if (memo != null)
                CLogController.GetInstance().SetMemo(memo);
            load(fileName);
        }

        private void load(string fileName)
        {
            _project = new TFDSProject();
            _project.LoadFromFile(fileName);
            _project.LinkRamps();
            _project.LinkSurfs();
        }

        private static bool isBurning(TFDSSurface surf)
        {
            return surf != null && (surf.HRRPUA > 0 || surf.MLRPUA > 0);
        }

        /// <summary>
        /// The fires of the model: vents and obstruction faces whose surface releases heat.
        /// </summary>
        private List<TFire> getFires(List<double[]> centers)
        {
            List<TFire> fires = new List<TFire>();
            foreach (TFDSVent vent in _project.vents)
            {
                if (isBurning(vent.surf))
                {
                    fires.Add(new TFire(vent, _project.REAC));
                    centers.Add(getCenter(vent.XB));
                }
            }
            foreach (TFDSObstruction obst in _project.obsts)
            {
                for (int i = 0; i < 6; i++)
                {
                    if (isBurning(obst.surf[i]))
                    {
                        fires.Add(new TFire(obst, i, _project.REAC));
                        centers.Add(getCenter(obst.XB));
                    }
                }
            }
            return fires;
        }

        private static double[] getCenter(double[] xb)
        {
            return new[] { (xb[0] + xb[1]) / 2, (xb[2] + xb[3]) / 2, (xb[4] + xb[5]) / 2 };
        }

        /// <summary>
        /// Fills the result, then writes the CFAST input to cfastFileName (by default the FDS file
        /// with the extension .in).
        /// </summary>
        public void Convert(string fileName, FireRiskResultData result, string cfastFileName, CProgressCalculation progress)
        {
            if (_project == null)
                load(fileName);

            List<double[]> centers = new List<double[]>();
            List<TFire> fires = getFires(centers);
            result.REAC = _project.REAC;
            // The whole burning surface: the spread has covered it at an unbounded time.
            result.TotalFireLoadArea = fires.Sum(fire => fire.getFireSquare(double.PositiveInfinity));

            writeCFAST(fileName, cfastFileName ?? Path.ChangeExtension(fileName, ".in"), fires, centers);
        }

        private void writeCFAST(string fileName, string cfastFileName, List<TFire> fires, List<double[]> centers)
        {
            List<string> groups = new List<string>();
            string fds = File.ReadAllText(fileName);
            for (int a = fds.IndexOf('&'); a >= 0 && !CProgressCalculation.CancelCalculation; a = fds.IndexOf('&', a + 1))
            {
                int b = fds.IndexOf('/', a);
                if (b < 0) break;
                Dictionary<string, string> parameters = CFASTObject.BreakParameters(fds.Substring(a, b - a + 1));
                CFASTObject obj = CFASTFactoryObjects.CreateObject(parameters.Keys.First());
                if (obj == null || obj is CFASTVent) continue;
                obj.FromFDS(parameters);
                groups.Add(obj.GetGroup());
            }

            _project.CollectRooms();
            TFDSMesh glmesh = _project.GlobalMesh();
            foreach (TFDSRoom room in _project.rooms)
            {
                CFIMRect r = CCommonFunctions.GetContourRect(room.simplecont);
                CFASTComp comp = new CFASTComp()
                {
                    ID = room.ID,
                    Width = (r.Right - r.Left) * glmesh.dx,
                    Depth = (r.Top - r.Bottom) * glmesh.dy,
                    Height = (room.Zmax - room.Zmin + 1) * glmesh.dz,
                };
                comp.Origin = new System.Windows.Media.Media3D.Point3D(glmesh.XB[0] + r.Left * glmesh.dx, glmesh.XB[2] + r.Bottom * glmesh.dy, glmesh.XB[4] + room.Zmin * glmesh.dz);
                groups.Add(comp.GetGroup());
                foreach (TFDSSumWallHole hole in room.sumholes)
                {
                    // A linked opening is written once, from the room that comes first.
                    if (hole.LinkedHole != null && _project.rooms.IndexOf(hole.LinkedHole.m_room) < _project.rooms.IndexOf(room))
                        continue;
                    CFASTVent vent = new CFASTVent()
                    {
                        ID = "VENT_" + (groups.Count + 1),
                        Type = "WALL",
                        Comp1 = room.ID,
                        Comp2 = hole.LinkedHole != null ? hole.LinkedHole.m_room.ID : "OUTSIDE",
                        Width = Math.Sqrt(Math.Pow((hole.v2.X - hole.v1.X) * glmesh.dx, 2) + Math.Pow((hole.v2.Y - hole.v1.Y) * glmesh.dy, 2)),
                        Bottom = (hole.z - room.Zmin) * glmesh.dz,
                        Top = (hole.z - room.Zmin + hole.height) * glmesh.dz,
                        Face = hole.v1.Y == hole.v2.Y ? "FRONT" : "RIGHT",
                    };
                    groups.Add(vent.GetGroup());
                }
            }

            if (fires.Count > 0)
            {
                TFDSReac reac = _project.REAC;
                groups.Add(new CFASTChem() { ID = "FIRE_CHEM", Carbon = reac.C, Hydrogen = reac.H, Oxygen = reac.O, Nitrogen = reac.N, HeatOfCombustion = reac.HEAT_OF_COMBUSTION }.GetGroup());
                for (int i = 0; i < fires.Count; i++)
                {
                    double[] xyz = centers[i];
                    TFDSRoom room = _project.rooms.Find(rm => rm.isDeviceInside(xyz));
                    groups.Add(new CFASTFire() { ID = "FIRE_" + (i + 1), Comp = room != null ? room.ID : string.Empty, Fire = "FIRE_CHEM", Location = new System.Windows.Point(xyz[0], xyz[1]) }.GetGroup());
                    CFASTTabl table = new CFASTTabl() { ID = "FIRE_CHEM", Header = new[] { "TIME", "HRR", "HEIGHT", "AREA" } };
                    for (double t = 0; t <= _project.T_END; t += Math.Max(1, _project.T_END / 20))
                    {
                        table.SetCellValue(t, "TIME", t);
                        table.SetCellValue(t, "HRR", fires[i].getQ(t) / 1000.0);
                        table.SetCellValue(t, "HEIGHT", xyz[2] - glmesh.XB[4]);
                        table.SetCellValue(t, "AREA", fires[i].getFireSquare(t));
                    }
                    groups.Add(table.GetGroup());
                }
            }
            File.WriteAllLines(cfastFileName, groups);
        }
    }
}
