/*
 * Derives a plane's orientation from three points. GetABC sorts them by Z and takes the cross
 * product of the two edges that start at the lowest point; its components are the plane
 * coefficients A, B and C. It then turns the unit normal into the angles phi and psi in degrees,
 * negating the normal first when IsPolygonCCW returns true. GetPhi and GetPsi compute similar
 * angles in radians directly from given coefficients.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;



namespace rsk.Objects
{
    public class PlaneHelper
    {
        public static double GetPhi(double A, double B, double C)
        {
            Vector3D n = new Vector3D(A, B, C);
            n.Normalize();
            return Math.Atan( n.Y / n.X );
        }
        public static double GetPsi(double A, double B, double C)
        {
            Vector3D n = new Vector3D(A, B, C);
            n.Normalize();
            return Math.Atan(Math.Sqrt(n.X * n.X + n.Y * n.Y) / n.Z);
        }

        private static bool IsPolygonCCW(List<Point3D> Points)
        {
            double sum = 0.0;
            int cnt = Points.Count;

            for (int i = 0; i < cnt; i++)
            {
                var p0 = Points[i];
                var p1 = Points[(i + 1) % cnt];
                sum += (p1.X - p0.X) * (p1.Y + p0.Y) * (p1.Z + p0.Z);
            }

            return sum < 0.0;
        }

        public static void GetABC(Point3D p1, Point3D p2, Point3D p3, out double A, out double B, out double C, out double phi, out double psi, out Point3D p)
        {
            List<Point3D> points = new List<Point3D> { p1, p2, p3 };
            // The sort is ascending by Z, so points[0] is the lowest point and is the one returned
            // as p.
            points.Sort((a, b) => (a.Z > b.Z) ? 1 : ((a.Z < b.Z) ? -1 : 0));
            Vector3D v1 = Point3D.Subtract(points[1], points[0]);
            Vector3D v2 = Point3D.Subtract(points[2], points[0]);
            A = v1.Y * v2.Z - v1.Z * v2.Y;
            B = v1.Z * v2.X - v1.X * v2.Z;
            C = v1.X * v2.Y - v1.Y * v2.X;

            Vector3D n = new Vector3D(A, B, C);
            n.Normalize();
            
            if (IsPolygonCCW(points))
                n.Negate();

            if (n.Length > 0)
            {
                phi = (n.X == 0 && n.Y == 0) ? 0 : Math.Atan(n.Y/n.X) * 180 / Math.PI;
                // For a unit normal (0,0,1), atan(0/1) is 0, so psi is 90. For (1,0,1)/√2, atan(1)
                // is 45, so psi is 45.
                psi = 90 - Math.Atan(Math.Sqrt(n.X*n.X + n.Y*n.Y)/n.Z) * 180 / Math.PI;
                p = points[0];
            }
            else
            {
                // This branch runs when the normal's length is not positive, as when the three
                // points give a zero cross product.
                phi = psi = 0;
                p = p1;
            }
        }


    }
}
