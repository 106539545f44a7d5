/*
 * Record type adding only an integer SLCFIndex, 0 by default.
 */
namespace FDS.Objects
{
    public class CFDSSurface : CFDSObject
    {
        public int SLCFIndex { get; set; }
    }
}
