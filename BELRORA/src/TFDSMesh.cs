/*
 * Holds one computational mesh read from a MESH line: its bounds XB as min and max pairs for x, y
 * and z, its cell counts IJK, and the cell sizes derived from them. LoadFromString must run first,
 * because every snap and conversion divides by dx, dy or dz. Points and boxes become integer cell
 * indices in three steps. The point and the mesh origin are each snapped to a multiple of the cell
 * size, and their difference is divided by that size.
 */
using System;
using System.Linq;

namespace BELRORA
{
    public class TFDSMesh : TFDSObject
    {
        public double[] XB = new double[6];
        public int[] IJK = new int[3];
        public int[] glXB = new int[6];
        public double Zdiff;
        public double dx, dy, dz;
        /// <summary>
        /// initialize class
        /// default values
        /// </summary>
        public TFDSMesh()
        {
            // Placeholder ID until LoadFromString reads the quoted ID from the line.
            ID = "FDSMesh";
            for (int i = 0; i < 6; i++)
                XB[i] = 0;
            dx = dy = dz = 0;

        }
        /// <summary>
        /// get data from mesh string
        /// MESH ID='Mesh#1' IJK=20,1,40 XB=0.0,5.0,0.5,0.5,0.0,10.0
        /// </summary>
        /// <param name="str"> string</param>
        /// <returns>Operation complete success or not</returns>
        public override bool LoadFromString(string str)
        {
            int findledParam = 0;
            findledParam += FindStringParam("ID", str, out ID);
            findledParam += FindFloatParam("XB", str, XB) ? 1 : 0;
            // IJK is read without a check. If it is absent the counts stay zero, and the divisions
            // below give infinity or NaN rather than throwing, because the numerator is a double.
            FindIntParam("IJK", str, IJK);
            // Example: XB=0.0,5.0,... with IJK=20,... gives dx = 5.0 / 20 = 0.25.
            dx = (XB[1] - XB[0]) / IJK[0];
            dy = (XB[3] - XB[2]) / IJK[1];
            dz = (XB[5] - XB[4]) / IJK[2];
            return true;
        }


        /// <summary>
        /// show on console content of structure
        /// </summary>
        public override void PrintOut()
        {
            Log().Add("MESH ID=" + ID);
            Log().Add(string.Format("; IJK={0};{1};{2}", IJK[0], IJK[1], IJK[2]));
            Log().Add(string.Format("; XB={0};{1};{2};{3};{4};{5}", XB[0], XB[1], XB[2], XB[3], XB[4], XB[5]));
            Log().Add(string.Format("; dx={0};{1};{2}", dx, dy, dz));
            Log().Add(System.Environment.NewLine);
        }

        /// <summary>
        /// Example with XB[0]=0 and dx=0.25: X=1.1 snaps to Math.Round(4.4)*0.25 = 1.0, and
        /// 1.0/0.25 gives cell 4. The cast truncates toward zero, and points left of the origin can
        /// give negative indices.
        /// </summary>
        public void XToCoord(double X, out int x)
        {
            x = (int)((SnapToX(X) - SnapToX(XB[0])) / dx);
        }
        public void YToCoord(double Y, out int y)
        {
            y = (int)((SnapToY(Y) - SnapToY(XB[2])) / dy);
        }

        public void ZToCoord(double Z, out int z)
        {
            z = (int)((SnapToZ(Z) - SnapToZ(XB[4])) / dz);
        }

        /// <summary>
        /// The caller supplies xyz with at least three slots; entries 0, 1 and 2 receive the x, y
        /// and z indices.
        /// </summary>
        public void XYZToCoord(double[] XYZ, int[] xyz)
        {
            int val;
            XToCoord(XYZ[0], out val);
            xyz[0] = val;
            YToCoord(XYZ[1], out val);
            xyz[1] = val;
            ZToCoord(XYZ[2], out val);
            xyz[2] = val;
        }

        /// <summary>
        /// Converts a box in XB layout into cell indices with the same layout: entries 0 and 1 by
        /// x, 2 and 3 by y, 4 and 5 by z. The parameter hides the mesh's own XB field, so only the
        /// argument is read.
        /// </summary>
        public void XBToCoord(double[] XB, int[] xb)
        {
            int i;
            XToCoord(XB[0], out i);
            xb[0] = i;
            XToCoord(XB[1], out i);
            xb[1] = i;
            YToCoord(XB[2], out i);
            xb[2] = i;
            YToCoord(XB[3], out i);
            xb[3] = i;
            ZToCoord(XB[4], out i);
            xb[4] = i;
            ZToCoord(XB[5], out i);
            xb[5] = i;
        }

        /// <summary>
        /// Snaps the given array in place, not the mesh's bounds; indexes past 5 are left as they
        /// are.
        /// </summary>
        public void SnapXB(double[] XB)
        {
            for (int i = 0; i < XB.Length; i++)
            {
                if (i == 0 || i == 1)
                    XB[i] = SnapToX(XB[i]);
                else if (i == 2 || i == 3)
                    XB[i] = SnapToY(XB[i]);
                else if (i == 4 || i == 5)
                    XB[i] = SnapToZ(XB[i]);
            }
        }

        public double SnapToX(double val)
        { return SnapValue(val, dx); }
        public double SnapToY(double val)
        { return SnapValue(val, dy); }
        public double SnapToZ(double val)
        { return SnapValue(val, dz); }
        /// <summary>
        /// Rounds to the nearest multiple of step. Math.Round's default sends halves to the even
        /// integer, so with step 0.25 the value 0.625 (2.5 steps) becomes 0.5. A zero step gives
        /// NaN.
        /// </summary>
        private double SnapValue(double val, double step)
        {
            return (double)(Math.Round(val / step)) * step;
        }
    }
}
