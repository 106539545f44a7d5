/*
 * Reaction record holding one heat-of-combustion value, NaN until set.
 */
using Parser.VELBELIA.Interfaces;

namespace FDS.Objects
{
    public class CFDSReac : CFDSObject
    {
        public double HEAT_OF_COMBUSTION { get; set; } = double.NaN;
    }
}
