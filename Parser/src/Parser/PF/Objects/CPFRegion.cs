/*
 * Holds density and velocity series for one named region, plus a bounding box from the min and max
 * X, Y and Z. Each value matches a Time entry by position, so addDensity and addVelocity calls
 * must follow the order in which times were added.
 */
using System;
using System.Collections.Generic;
using Parser.PF.Interfaces;

namespace Parser.PF.Objects
{
    public class CPFRegion : CPFObject
    {
        private List<double> _density = new List<double>();
        private List<double> _velocity = new List<double>();

        public string Name { get; set; }
        public List<double> Time { get; set; }

        public CPFRegion()
        {
            Time = new List<double>();
        }

        /// <summary>
        /// Finds the first exact match of time in Time and reads both series at that index. An
        /// unmatched time, or a series too short for the index, leaves that output NaN; with Time =
        /// [0, 1] and one density value, time 1 gives NaN density.
        /// </summary>
        public void getData(double time, ref double density, ref double velocity)
        {
            int p = Time.IndexOf(time);

            density = double.NaN;
            velocity = double.NaN;

            if (p >= 0)
            {
                if (_density.Count > p)
                    density = _density[p];
                if (_velocity.Count > p)
                    velocity = _velocity[p];
            }
        }
        public void addDensity(double density)
        {
            _density.Add(density);
        }
        public void addVelocity(double velocity)
        {
            _velocity.Add(velocity);
        }
        public double MinX { get; set; }
        public double MinY { get; set; }
        public double MinZ { get; set; }
        public double MaxX { get; set; }
        public double MaxY { get; set; }
        public double MaxZ { get; set; }
    }
}
