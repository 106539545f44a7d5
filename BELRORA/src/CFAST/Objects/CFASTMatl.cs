/*
 * Carries a material's thermal properties from an FDS MATL group into a CFAST MATL group. The
 * values are stored as strings and written unquoted and unconverted. FromFDS reads ID and four
 * properties, but not thickness, so THICKNESS appears only if a caller sets it. The ID is quoted
 * by hand and so is always written, as ID='' when it is null.
 */
using System.Collections.Generic;

namespace BELRORA.CFAST.Objects
{
    public class CFASTMatl : CFASTObject
    {
        public string Conductivity { get; set; }
        public string SpecificHeat { get; set; }
        public string Density { get; set; }
        public string Emissivity { get; set; }
        public string Thickness { get; set; }

        public override void FromFDS(Dictionary<string, string> parameters)
        {
            ID = GetParam(parameters, "ID");
            Conductivity = GetParam(parameters, "CONDUCTIVITY");
            SpecificHeat = GetParam(parameters, "SPECIFIC_HEAT");
            Density = GetParam(parameters, "DENSITY");
            Emissivity = GetParam(parameters, "EMISSIVITY");
        }

        public override string GetGroup()
        {
            List<string> parameters = new List<string>();
            parameters.Add(PV("ID", "'" + ID + "'"));
            // The ?? "" turns null into an empty string, which PV leaves out of the group just as
            // it would null.
            parameters.Add(PV("CONDUCTIVITY", Conductivity ?? ""));
            parameters.Add(PV("SPECIFIC_HEAT", SpecificHeat ?? ""));
            parameters.Add(PV("DENSITY", Density ?? ""));
            parameters.Add(PV("EMISSIVITY", Emissivity ?? ""));
            parameters.Add(PV("THICKNESS", Thickness ?? ""));
            return MakeGroup("MATL", parameters);
        }
    }
}
