/*
 * Holds an ordered list of occupant positions forming one evacuation path, labelled by Start, End
 * and ID. Callers fill it with Add or with AddUniq, which skips points near an existing one, then
 * read it by index or enumeration. GetLength sums the segment lengths. LimitPointsCount thins the
 * list to about a target count while keeping points that CEvacuationPathsHelper picks for the
 * given doors.
 */
using Parser.PF.Objects;
using rsk.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace rsk.Data
{
    public class CEvacuationPath : IEnumerable<CPFOccupantPosition>
    {
        List<CPFOccupantPosition> _paths = new List<CPFOccupantPosition>();
        Dictionary<double,HashSet<double>> _Coordinates = new Dictionary<double, HashSet<double>>();

        #region IEnumerable
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _paths.GetEnumerator();
        }

        public IEnumerator<CPFOccupantPosition> GetEnumerator()
        {
            return _paths.GetEnumerator();
        }
        #endregion // interface

        public string Start { get; set; }
        public string End { get; set; }
        /// <summary>
        /// -1 means no ID has been assigned yet.
        /// </summary>
        public int ID { get; set; } = -1;

        public override string ToString()
        {
            return $"{Start}->{End}";
        }

        public CPFOccupantPosition this[int i]
        {
            get { return _paths[i]; }
            set { _paths[i] = value; }
        }

        public int Count { get { return _paths.Count; } }

        public void Add(CPFOccupantPosition point)
        {
            _paths.Add(point);
        }

        /// <summary>
        /// Scans every stored point and adds the new one only if none lies strictly closer than
        /// eps; returns true when it was added. Differences are computed in float. With eps of zero
        /// or less no distance qualifies, so the point is always added.
        /// </summary>
        public bool AddUniq(CPFOccupantPosition point, double eps)
        {
            int find = _paths.FindIndex(p => {
                float dx = p.X - point.X;
                float dy = p.Y - point.Y;
                float dz = p.Z - point.Z;

                return Math.Sqrt(dx * dx + dy * dy + dz * dz) < eps;
            });

            if (find < 0)
                _paths.Add(point);

            return find < 0;
        }

        /// <summary>
        /// Rounds to the nearest multiple of step, halves going up: step 5 maps 7 to 5, 7.5 to 10
        /// and -2.5 to 0.
        /// </summary>
        static private double Round(double d, double step)
        {
            return Math.Floor((d + step / 2) / step) * step;
        }

        /// <summary>
        /// Only X and Y are snapped; Z is kept as given.
        /// </summary>
        static private Point3D Round(Point3D p, double step)
        {
            return new Point3D(Round(p.X, step), Round(p.Y, step), p.Z);
        }

        /// <summary>
        /// Walks from p1 toward p2 in increments of step length, snapping each sample to the grid.
        /// With p1=(0,0), p2=(10,0) and step 5, dt is 0.5, giving (0,0) and (5,0); t ends at
        /// exactly 1, so p2 is not appended. If p1 equals p2, dt is infinite and both ends are
        /// added.
        /// </summary>
        static private List<Point3D> line_DDA(Point3D p1, Point3D p2, double step)
        {
            List<Point3D> list = new List<Point3D>();

            Vector3D v = p2 - p1;
            double t = 0;
            double dt = step / v.Length;

            while (t < 1)
            {
                var v1 = p1 + t * v;
                var roundV = Round(v1, step);

                list.Add(roundV);
                t += dt;
            }

            if (Math.Abs(t - 1) > 0.01)
                list.Add(Round(p2, step));
            
            return list;
        }

        /// <summary>
        /// count is the stride between kept points; a fractional remainder carries over in skip so
        /// the spacing averages out. For 10 points and maxPathPoints 4, count is 3.33 and indices
        /// 0, 4 and 7 are kept, then the last point 9 is appended. Hard points are kept in
        /// addition, so the result can exceed the target.
        /// </summary>
        internal void LimitPointsCount(int maxPathPoints, List<IPFDoor> doors)
        {
            double count = (double)_paths.Count / (maxPathPoints - 1);
            if (count <= 1)
                return;

            List<CPFOccupantPosition> points = new List<CPFOccupantPosition>();

            double skip = 1;

            // The returned values are used as indices into _paths.
            var HardPoints = CEvacuationPathsHelper.GetHardPoints(doors, _paths.ConvertAll(x => CEvacuationPathsHelper.OccupantPositionToPoint(x)));

            HashSet<int> hardPoints = new HashSet<int>(HardPoints);

            bool last = false;

            for (int i = 0; i < _paths.Count; i++)
            {
                skip--;

                if (skip <= 0)
                {
                    points.Add(_paths[i]);
                    skip = count + skip;

                    last = i == _paths.Count - 1;
                }
                else if (hardPoints.Contains(i))
                {
                    points.Add(_paths[i]);
                    last = i == _paths.Count - 1;
                }
            }

            // Ensures the path's final point survives thinning when the stride skipped it.
            if (!last)
            {
                if (_paths.Last() != points.Last())
                    points.Add(_paths.Last());
            }

            _paths = points;
        }

        private static Vector3D UpVector = new Vector3D(0, 1, 0);

        /// <summary>
        /// Sums the Euclidean distances between consecutive points; fewer than two points give 0.
        /// </summary>
        public double GetLength()
        {
            double l = 0;
            for (int i = 1; i < _paths.Count; i++)
            {
                l += Math.Sqrt(Math.Pow(_paths[i].X - _paths[i - 1].X, 2) + Math.Pow(_paths[i].Y - _paths[i - 1].Y, 2) + Math.Pow(_paths[i].Z - _paths[i - 1].Z, 2));
            }

            return l;
        }

        internal void ClearCache()
        {
            _Coordinates.Clear();
        }

        internal void SetCacheSize(int count)
        {
        }
    }
}
