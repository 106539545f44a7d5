/*
 * One vertex with an index and X, Y and Z coordinates.
 */
using System;
using Parser.PF.Interfaces;

namespace Parser.PF.Objects
{
    public class CPFVertex : CPFObject
    {
        public int Index { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }
}
