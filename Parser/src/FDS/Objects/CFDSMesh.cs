/*
 * Mesh record with cell counts I, J and K, a bounding box and a mesh index; every numeric field
 * starts at 0, so an unset value reads as zero.
 */
using Parser.VELBELIA.Interfaces;
using System.Xml.Serialization;

namespace FDS.Objects
{
    public class CFDSMesh : CFDSObject
    {
        public double I { get; set; }
        public double J { get; set; }
        public double K { get; set; }

        public double XMin { get; set; }
        public double XMax { get; set; }
        public double YMin { get; set; }
        public double YMax { get; set; }
        public double ZMin { get; set; }
        public double ZMax { get; set; }
        public int MeshIndex { get; set; }
    }
}
