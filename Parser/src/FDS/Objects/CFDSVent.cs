/*
 * Vent record with a surface ID, a spread rate, a point in XYZ_X/Y/Z (NaN by default) and a
 * bounding box whose fields default to 0; SURF_ID has no initializer and starts null.
 */
using Parser.VELBELIA.Interfaces;

namespace FDS.Objects
{
    public class CFDSVent : CFDSObject
    {
        public double SPREAD_RATE { get; set; } = double.NaN;
        public string SURF_ID { get; set; }
        public double XYZ_X { get; set; } = double.NaN;
        public double XYZ_Y { get; set; } = double.NaN;
        public double XYZ_Z { get; set; } = double.NaN;

        public double XMin { get; set; }
        public double XMax { get; set; }
        public double YMin { get; set; }
        public double YMax { get; set; }
        public double ZMin { get; set; }
        public double ZMax { get; set; }
    }
}
