/*
 * Occupant setup parameters: name, profile, behavior, maximum velocity, shape, radii, height, room
 * and starting X, Y and Z. All numeric fields default to 0.
 */
using System;
using Parser.PF.Interfaces;


namespace Parser.PF.Objects
{
    public class CPFOccupantParams: CPFObject
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public string Profile { get; set; }
        public string Behavior { get; set; }
        public double MaxVelMS { get; set; } = 0.0;
        public string Shape { get; set; }
        public double OccupantRadius { get; set; } = 0.0;
        public double GeometryRadius { get; set; } = 0.0;
        public double Height { get; set; } = 0.0;
        public string Room { get; set; }
        public double X { get; set; } = 0.0;
        public double Y { get; set; } = 0.0;
        public double Z { get; set; } = 0.0;
    }
}
