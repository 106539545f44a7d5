/*
 * One timed occupant sample: identity, activity, position, speed, distance, location, terrain and
 * a refuge flag.
 */
using Parser.PF.Interfaces;

namespace Parser.PF.Objects
{
    public class CPFOccupantPosition : CPFObject
    {
        public float Time { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public float V { get; set; }
        public float Distance { get; set; }
        public string Location { get; set; }
        /// <summary>
        /// unknown is the first member, so a new sample reports unknown terrain until Terrain is
        /// set.
        /// </summary>
        public enum TerrainType
        {
            unknown,
            level,
            stair,
            ramp
        }
        public TerrainType Terrain { get; set; }
        public bool ReportRefugeReached { get; set; }
    }
}
