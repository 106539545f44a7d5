/*
 * Builds a CFAST FIRE group that places a fire in a compartment at a 2D location. FromFDS reads
 * nothing, so every value comes from callers. Empty ids are left out. The location is always
 * written as X,Y with two decimals.
 */
using System.Collections.Generic;

namespace BELRORA.CFAST.Objects {
    public class CFASTFire : CFASTObject
    {
        public string Comp { get; set; }
        public string Fire { get; set; }
        public System.Windows.Point Location { get; set; }

        public override void FromFDS(Dictionary<string, string> parameters)
        {
        }

        public override string GetGroup()
        {
            List<string> parameters = new List<string>();
            parameters.Add(PVQ("ID", ID));
            parameters.Add(PVQ("COMP_ID", Comp));
            parameters.Add(PVQ("FIRE_ID", Fire));
            parameters.Add(PV("LOCATION", Location));
            return MakeGroup("FIRE", parameters);
        }
    }
}
