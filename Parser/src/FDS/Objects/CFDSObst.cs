/*
 * Obstruction record with an ID, a surface ID, a spread rate and a bounding box. Numbers default
 * to NaN and strings to empty, so unset fields can be told apart from set zeros.
 */
using Parser.VELBELIA.Interfaces;

namespace FDS.Objects
{
    public class CFDSObst : CFDSObject
    {
        public string ID { get; set; } = string.Empty;
        public double SPREAD_RATE { get; set; } = double.NaN;
        public double XMin { get; set; } = double.NaN;
        public double XMax { get; set; } = double.NaN;
        public double YMin { get; set; } = double.NaN;
        public double YMax { get; set; } = double.NaN;
        public double ZMin { get; set; } = double.NaN;
        public double ZMax { get; set; } = double.NaN;
        public string SURF_ID { get; set; } = string.Empty;
    }
}
