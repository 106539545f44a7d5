/*
 * Per-occupant data: profile and behavior indexes, name, delay, radius, velocity, profile name and
 * square.
 */
using System;
using Parser.PF.Interfaces;

namespace Parser.PF.Objects
{
    public class CPFOccupant: CPFObject
    {
        public int Index { get; set; }
        public int ProfileIndex { get; set; }
        public int BehaviorIndex { get; set; }
        public string Name { get; set; }
        public double Delay { get; set; }
        public double Radius { get; set; }
        public double Velocity { get; set; }
        public string ProfileName { get; set; }
        public double Square { get; set; }
    }
}
