/*
 * Describes a CFAST compartment (COMP group) from its size, origin, surface material ids and a
 * fixed grid. FromFDS reads nothing, so every value comes from callers. The ID is wrapped in
 * quotes by hand and passed to PV rather than PVQ, so it is always written, as ID='' when it is
 * null. Material ids are left out when null or empty. The origin and the grid are always written.
 */
using System.Collections.Generic;

namespace BELRORA.CFAST.Objects {
    public class CFASTComp : CFASTObject
    {
        public double Width { get; set; }
        public double Depth { get; set; }
        public double Height { get; set; }

        /// <summary>
        /// Written unquoted through the string overload of PV, giving GRID=50, 50, 50.
        /// </summary>
        public string Grid { get; } = "50, 50, 50";
        public string CeilingMatlId { get; set; }
        public string WallMatlId { get; set; }
        public string FloorMatlId { get; set; }

        public override void FromFDS(Dictionary<string, string> parameters)
        {
        }

        /// <summary>
        /// Defaults to (0,0,0) and is always written, each coordinate with at most two decimals, as
        /// in ORIGIN=0,0,0.
        /// </summary>
        public System.Windows.Media.Media3D.Point3D Origin = new System.Windows.Media.Media3D.Point3D();

        public override string GetGroup() {
            List<string> parameters = new List<string>();
            parameters.Add(CFASTObject.PV("ID", "'" + ID + "'"));
            parameters.Add(PV("WIDTH", Width));
            parameters.Add(PV("DEPTH", Depth));
            parameters.Add(PV("HEIGHT", Height));
            parameters.Add(PV("ORIGIN", Origin));
            parameters.Add(PVQ("CEILING_MATL_ID", CeilingMatlId));
            parameters.Add(PVQ("WALL_MATL_ID", WallMatlId));
            parameters.Add(PVQ("FLOOR_MATL_ID", FloorMatlId));
            parameters.Add(PV("GRID", Grid));
            return MakeGroup("COMP", parameters);
        }
    }
}
