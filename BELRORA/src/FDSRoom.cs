/*
 * Describes a room on a mesh grid: its floor outline in grid cells, its vertical range of cell
 * layers, its wall openings and the devices placed in it. Geometry queries take grid indices, or
 * metre coordinates that glmesh first turns into indices. Results are turned back into metres
 * through glmesh's origin and cell sizes dx, dy and dz, so glmesh must be set before any of them
 * is called. Containment tests and volume use simplecont, while floor area and perimeter use cont.
 * GetIntersectContours draws two outlines onto bitmaps to find where they overlap, and PrintOut
 * writes a summary of the room, its openings and its devices to the log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace BELRORA
{
    /// <summary>
    /// Opening in a wall, given as a segment from v1 to v2 in grid cells at vertical index z.
    /// </summary>
    public class TFDSSimpleWallHole
    {
        public Point v1;
        public Point v2;
        public int z;
    }

    /// <summary>
    /// Opening with a height in cells. When LinkedHole is set, it points to an opening whose m_room
    /// is another room. When it is not set, PrintOut reports the opening as leading to atm.
    /// </summary>
    public class TFDSSumWallHole : TFDSSimpleWallHole
    {
        public int height;
        public TFDSSumWallHole LinkedHole = null;
        public TFDSRoom m_room = null;

        /// <summary>
        /// Copies the segment and level from a simple opening, and starts it one cell high with no
        /// link and no room.
        /// </summary>
        public TFDSSumWallHole(TFDSSimpleWallHole sh)
        {
            this.v1 = sh.v1;
            this.v2 = sh.v2;
            this.z = sh.z;
            this.height = 1;
            this.LinkedHole = null;
            this.m_room = null;
        }

        /// <summary>
        /// Shows the linked room's ID when both the link and its room are set, otherwise the
        /// default type name.
        /// </summary>
        public override string ToString()
        {
            if (this.LinkedHole != null && this.LinkedHole.m_room != null)
            {
                return this.LinkedHole.m_room.ID;
            }
            return base.ToString();
        }
    }

    public class TFDSRoom : TFDSObject
    {
        public TFDSMesh glmesh;
        /// <summary>
        /// Lowest and highest cell layers of the room, both inclusive: GetHeight and GetVolume
        /// count Zmax - Zmin + 1 layers.
        /// </summary>
        public int Zmin;
        public int Zmax;

        /// <summary>
        /// Devices placed in the room; AddDevc appends to this list and PrintOut logs each one.
        /// </summary>
        public List<TFDSDevc> devcs = new List<TFDSDevc>();
        public List<TFDSMesh> InitMeshes = new List<TFDSMesh>();

        /// <summary>
        /// Внешний контур помещения
        /// </summary>
        public TContour cont = new TContour();

        /// <summary>
        /// Внешний контур помещения купированный до 1 см
        /// </summary>
        public TContour simplecont = new TContour();

        /// <summary>
        /// Проекция стен на плоскость Oxy
        /// для отображения в 2D
        /// </summary>
        public Dictionary<int, List<TContour>> walls =
            new Dictionary<int, List<TContour>>();

        /// <summary>
        /// проемы в стенах, используются для определения сложных геометрий в 3d
        /// не купируются
        /// </summary>
        public Dictionary<int, List<TFDSSimpleWallHole>> holes =
            new Dictionary<int, List<TFDSSimpleWallHole>>();

        /// <summary>
        /// Openings with height and link; PrintOut lists them and the GetWallHole measures below
        /// work on single entries.
        /// </summary>
        public List<TFDSSumWallHole> sumholes =
            new List<TFDSSumWallHole>();

        public TFDSRoom()
        {
        }

        public override string ToString()
        {
            return "TFDSRoom " + ID;
        }

        public override void PrintOut()
        {
            // Logs a freshly simplified copy of cont, then level, height, volume and perimeter in
            // metres, one line per opening, and each device.
            Log().Add("Room ID=" + ID + System.Environment.NewLine);
            TContour simplecont = new TContour();
            CCommonFunctions.GetSimpleContour(this.cont, simplecont);
            Log().Add("  contour ");
            foreach (Point p in simplecont.vertices)
            {
                Log().Add(string.Format("({0};{1})", p.X, p.Y));
            }
            Log().Add(System.Environment.NewLine);
            Log().Add(string.Format("  level={0}{1}", GetLevel(), System.Environment.NewLine));
            Log().Add(string.Format("  height={0}{1}", GetHeight(), System.Environment.NewLine));
            Log().Add(string.Format("  volume={0}{1}", GetVolume(), System.Environment.NewLine));
            Log().Add(string.Format("  perimeter={0}{1}", GetPerimeter(), System.Environment.NewLine));
            foreach (TFDSSumWallHole wh in sumholes)
            {
                Log().Add("  sumhole ");
                Log().Add(string.Format("({0};{1})-({2};{3})", wh.v1.X, wh.v1.Y, wh.v2.X, wh.v2.Y));
                Log().Add(string.Format(" z={0} h={1}", wh.z, wh.height));
                // An opening without a link is written as leading to atm.
                Log().Add(" to " + (wh.LinkedHole != null ? wh.LinkedHole.m_room.ID : "atm."));
                Log().Add(System.Environment.NewLine);
            }
            foreach (TFDSDevc devc in this.devcs)
            {
                Log().Add("  ");
                devc.PrintOut();
            }
        }

        /// <summary>
        /// Входит ли XYZ в помещение
        /// </summary>
        public bool isDeviceInside(double[] XYZ)
        {
            int[] icoords = new int[3];
            // Converts metres to grid indices through glmesh, then applies the index test.
            glmesh.XYZToCoord(XYZ, icoords);
            return isDeviceInside(icoords);
        }

        /// <summary>
        /// Входит ли XYZ в помещение
        /// </summary>
        public bool isDeviceInside(int[] XYZ)
        {
            // The upper bound is Zmax + 1, so one index above the top layer is still accepted:
            // with Zmin 2 and Zmax 5, z from 2 to 6 passes and 7 fails.
            if (XYZ[2] < this.Zmin || XYZ[2] > this.Zmax + 1)
                return false;
            // Once the level passes, only the plan position is tested against the simplified
            // outline.
            return CCommonFunctions.isVertexInside(simplecont, XYZ[0], XYZ[1], true);
        }

        /// <summary>
        /// Объект целиком входит в помещение
        /// </summary>
        public bool isXBInside(double[] XB)
        {
            int[] icoords = new int[6];
            // XB holds x1, x2, y1, y2, z1, z2 in metres; it is converted to grid indices before
            // the corner tests.
            glmesh.XBToCoord(XB, icoords);
            return isXBInside(icoords);
        }

        /// <summary>
        /// Объект целиком входит в помещение
        /// </summary>
        public bool isXBInside(int[] XB)
        {
            // Tests only the corners of the box and returns false at the first corner outside. A
            // box flat in x, y or z gives four corners, any other box gives eight. The flat checks
            // run in x, y, z order, so a box flat in two axes takes the first matching branch and
            // tests repeated corners.
            int[] XYZ = new int[3];
            if (XB[0] == XB[1])
            {
                XYZ[0] = XB[0];
                XYZ[1] = XB[2];
                XYZ[2] = XB[4];
                if (!isDeviceInside(XYZ))
                    return false;
                XYZ[0] = XB[0];
                XYZ[1] = XB[3];
                XYZ[2] = XB[4];
                if (!isDeviceInside(XYZ))
                    return false;
                XYZ[0] = XB[0];
                XYZ[1] = XB[2];
                XYZ[2] = XB[5];
                if (!isDeviceInside(XYZ))
                    return false;
                XYZ[0] = XB[0];
                XYZ[1] = XB[3];
                XYZ[2] = XB[5];
                if (!isDeviceInside(XYZ))
                    return false;
            }
            else if (XB[2] == XB[3])
            {
                XYZ[0] = XB[0];
                XYZ[1] = XB[2];
                XYZ[2] = XB[4];
                if (!isDeviceInside(XYZ))
                    return false;
                XYZ[0] = XB[1];
                XYZ[1] = XB[2];
                XYZ[2] = XB[4];
                if (!isDeviceInside(XYZ))
                    return false;
                XYZ[0] = XB[0];
                XYZ[1] = XB[2];
                XYZ[2] = XB[5];
                if (!isDeviceInside(XYZ))
                    return false;
                XYZ[0] = XB[1];
                XYZ[1] = XB[2];
                XYZ[2] = XB[5];
                if (!isDeviceInside(XYZ))
                    return false;
            }
            else if (XB[4] == XB[5])
            {
                XYZ[0] = XB[0];
                XYZ[1] = XB[2];
                XYZ[2] = XB[4];
                if (!isDeviceInside(XYZ))
                    return false;
                XYZ[0] = XB[1];
                XYZ[1] = XB[2];
                XYZ[2] = XB[4];
                if (!isDeviceInside(XYZ))
                    return false;
                XYZ[0] = XB[0];
                XYZ[1] = XB[3];
                XYZ[2] = XB[4];
                if (!isDeviceInside(XYZ))
                    return false;
                XYZ[0] = XB[1];
                XYZ[1] = XB[3];
                XYZ[2] = XB[4];
                if (!isDeviceInside(XYZ))
                    return false;
            }
            else
            {
                XYZ[0] = XB[0];
                XYZ[1] = XB[2];
                XYZ[2] = XB[4];
                if (!isDeviceInside(XYZ))
                    return false;
                XYZ[0] = XB[1];
                XYZ[1] = XB[2];
                XYZ[2] = XB[4];
                if (!isDeviceInside(XYZ))
                    return false;
                XYZ[0] = XB[0];
                XYZ[1] = XB[3];
                XYZ[2] = XB[4];
                if (!isDeviceInside(XYZ))
                    return false;
                XYZ[0] = XB[1];
                XYZ[1] = XB[3];
                XYZ[2] = XB[4];
                if (!isDeviceInside(XYZ))
                    return false;
                XYZ[0] = XB[0];
                XYZ[1] = XB[2];
                XYZ[2] = XB[5];
                if (!isDeviceInside(XYZ))
                    return false;
                XYZ[0] = XB[1];
                XYZ[1] = XB[2];
                XYZ[2] = XB[5];
                if (!isDeviceInside(XYZ))
                    return false;
                XYZ[0] = XB[0];
                XYZ[1] = XB[3];
                XYZ[2] = XB[5];
                if (!isDeviceInside(XYZ))
                    return false;
                XYZ[0] = XB[1];
                XYZ[1] = XB[3];
                XYZ[2] = XB[5];
                if (!isDeviceInside(XYZ))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Уровень пола в метрах
        /// </summary>
        public double GetLevel()
        {
            // Floor height in metres is the mesh bottom plus Zmin layers: mesh bottom 0, Zmin 3
            // and dz 0.5 give 1.5.
            return glmesh.XB[4] + (this.Zmin) * glmesh.dz;
        }

        /// <summary>
        /// высота объемов в метрах
        /// </summary>
        public double GetHeight()
        {
            // Zmin 3, Zmax 6 and dz 0.5 give four layers, which is 2.0 m.
            return (this.Zmax - this.Zmin + 1) * glmesh.dz;
        }

        /// <summary>
        /// площадь реального пола
        /// </summary>
        public double GetSquare()
        {
            // Uses the exact outline cont: its area in cells times the floor area of one cell.
            return CCommonFunctions.GetContourSquare(this.cont) * glmesh.dx * glmesh.dy;
        }

        /// <summary>
        /// Объем объемов помещения
        /// </summary>
        public double GetVolume()
        {
            // Uses the simplified outline simplecont times the number of layers, so the result
            // need not equal GetSquare times GetHeight.
            return (Zmax - Zmin + 1) * CCommonFunctions.GetContourSquare(simplecont) * glmesh.dx * glmesh.dy * glmesh.dz;
        }

        /// <summary>
        /// Adds up the lengths of axis-parallel edges of cont, with x lengths scaled by dx and y
        /// lengths by dy. A 4 by 3 rectangle gives 8 dx + 6 dy, and an empty outline gives 0.
        /// </summary>
        public double GetPerimeter()
        {
            int XSize = 0;
            int YSize = 0;
            for (int i = 0; i < this.cont.vertices.Count; i++)
            {
                // The last vertex is joined back to the first, which closes the outline.
                int j = i + 1;
                if (j >= this.cont.vertices.Count)
                {
                    j = 0;
                }
                Point p1 = this.cont.vertices[i];
                Point p2 = this.cont.vertices[j];
                // Only horizontal and vertical edges add length; a sloped edge adds nothing.
                if (p1.Y == p2.Y)
                {
                    XSize += Math.Abs(p1.X - p2.X);
                }
                else if (p1.X == p2.X)
                {
                    YSize += Math.Abs(p1.Y - p2.Y);
                }
            }
            return XSize * glmesh.dx + YSize * glmesh.dy;
        }

        public double GetWallHoleLevel(TFDSSumWallHole whole)
        {
            // Bottom of the opening in metres, from the mesh bottom XB[4] and the opening's level
            // index.
            return glmesh.XB[4] + whole.z * glmesh.dz;
        }

        public double GetWallHoleHeight(TFDSSumWallHole whole)
        {
            return whole.height * glmesh.dz;
        }

        public double GetWallHoleWidth(TFDSSumWallHole whole)
        {
            // Straight length of the segment with each axis scaled by its cell size: v1 (0,0), v2
            // (3,4) and dx = dy = 0.1 give sqrt(0.09 + 0.16) = 0.5.
            double dx2 = (whole.v1.X - whole.v2.X) * (whole.v1.X - whole.v2.X) * glmesh.dx * glmesh.dx;
            double dy2 = (whole.v1.Y - whole.v2.Y) * (whole.v1.Y - whole.v2.Y) * glmesh.dy * glmesh.dy;
            return Math.Sqrt(dx2 + dy2);
        }

        /// <summary>
        /// Если высота проема не достигает высоты помещения
        /// то потолок не целый, в эту процедуру входят контуры наложений потолка
        /// и проема
        /// </summary>
        /// <param name="hole"></param>
        /// <param name="lst">выходной список</param>
        public void GetIntersectContours(TContour hole, List<TContour> lst)
        {
            // Bounding box of both outlines in grid units, used to size the bitmaps.
            CFIMRect R1 = CCommonFunctions.GetContourRect(this.simplecont);
            CFIMRect R2 = CCommonFunctions.GetContourRect(hole);
            int minX = Math.Min(R1.Left, R2.Left);
            int minY = Math.Min(R1.Bottom, R2.Bottom);
            Rectangle r = new Rectangle(minX, minY,
                Math.Max(R1.Right, R2.Right) - minX,
                Math.Max(R1.Top, R2.Top) - minY
                );
            // The bitmap is three pixels larger than the box, and drawing shifts by the box origin
            // minus one, so every outline has a blank border. A box from X 10 to 20 gives 13 pixel
            // columns, with X 10 at column 1 and columns 12 onward empty.
            using (Bitmap bm = new Bitmap(r.Width + 3, r.Height + 3, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            {
                int xOffset = r.Left - 1;
                int yoffset = r.Top - 1;
                CCommonFunctions.FillBitmapRect(bm, new Rectangle(0, 0, bm.Width, bm.Height), Color.Black);
                // Room outline goes in red on black. bm2 gets the hole outline the same way with
                // the same offsets, so the pixels line up.
                CCommonFunctions.DrawContour(simplecont, bm, xOffset, yoffset, Color.Red);

                using (Bitmap bm2 = new Bitmap(bm.Width, bm.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                {
                    CCommonFunctions.FillBitmapRect(bm2, new Rectangle(0, 0, bm2.Width, bm2.Height), Color.Black);
                    CCommonFunctions.DrawContour(hole, bm2, xOffset, yoffset, Color.Red);

                    using (System.Drawing.Graphics grp = System.Drawing.Graphics.FromImage(bm))
                    {
                        for (int y = 0; y < bm.Height; y++)
                        {
                            for (int x = 0; x < bm.Width; x++)
                            {
                                // Keeps a pixel only where both bitmaps hold the same colour.
                                // Since both hold only black and red, red survives only where room
                                // and hole overlap.
                                bm.SetPixel(x, y, ((bm.GetPixel(x, y) == bm2.GetPixel(x, y)) ? bm.GetPixel(x, y) : Color.Black));
                            }
                        }
                    }

                    TNet tnet = new TNet(bm);
                    tnet.GetContours(lst);
                    // Drops counter-clockwise contours and shifts the others by the same offsets
                    // back into grid coordinates. i advances only when nothing was removed, so no
                    // entry is skipped.
                    for (int i = 0; i < lst.Count; )
                    {
                        if (lst[i].isCCW())
                        {
                            lst.RemoveAt(i);
                        }
                        else
                        {
                            List<Point> l = lst[i].vertices;
                            for (int j = 0; j < l.Count; j++)
                            {
                                Point p = l[j];
                                l[j] = new Point(p.X + xOffset, p.Y + yoffset);
                            }
                            i++;
                        }
                    }
                }
            }
        }

        internal void AddDevc(TFDSDevc devc)
        {
            this.devcs.Add(devc);
        }


    }
}
