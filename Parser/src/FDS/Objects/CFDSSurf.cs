/*
 * Surface record; SPREAD_RATE and MLRPUA default to NaN, while VOLUME_FLOW, HRRPUA and TMP_FRONT
 * default to 0.
 */
using Parser.VELBELIA.Interfaces;

namespace FDS.Objects
{
    public class CFDSSurf : CFDSObject
    {
        public double SPREAD_RATE { get; set; } = double.NaN;
        public double MLRPUA { get; set; } = double.NaN;
        public double VOLUME_FLOW { get; set; } 
        public double HRRPUA { get; set; } 
        public double TMP_FRONT { get; set; }
        public string MATL_ID { get; set; } = string.Empty;
    }
}
