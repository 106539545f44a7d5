/*
 * Material record holding named thermal and reaction values. Numeric fields start as NaN and
 * strings as empty, so an unset value stays distinct from a set zero; N_REACTIONS starts at 0.
 */
using Parser.VELBELIA.Interfaces;

namespace FDS.Objects
{
    public class CFDSMatl : CFDSObject
    {
        public string FYI { get; set; } = string.Empty;

        public double SPECIFIC_HEAT { get; set; } = double.NaN;
        public double CONDUCTIVITY { get; set; } = double.NaN;
        public double DENSITY { get; set; } = double.NaN;
        public double HEAT_OF_COMBUSTION { get; set; } = double.NaN;
        public string SPEC_ID { get; set; } = string.Empty;
        public double NU_SPEC { get; set; } = double.NaN;

        public double REFERENCE_TEMPERATURE { get; set; } = double.NaN;
        public double HEATING_RATE { get; set; } = double.NaN;

        public int N_REACTIONS { get; set; }
    }
}
