/*
 * Node record with indexes, an animation ID, a name, a hierarchy value and a description.
 */
using System;
using Parser.PF.Interfaces;

namespace Parser.PF.Objects
{
    public class CPFNode : CPFObject
    {
        public int Index { get; set; }
        public int DisplayIndex { get; set; }
        public int AnimationID { get; set; }
        public string Name { get; set; }
        public long Hierarchy { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// The occupant limits start at -1 and NaN and keep those values until a limit is set.
        /// </summary>
        public int MaxOccupantCountInPers { get; set; } = -1;
        public double MaxOccupantDensityInPers_m2 { get; set; } = double.NaN;
    }
}
