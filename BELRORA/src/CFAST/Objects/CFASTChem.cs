/*
 * Holds the values of a CFAST CHEM group. FromFDS reads nothing from FDS parameters, so every
 * value must be set by a caller before GetGroup writes the group. The ID is quoted and left out
 * when null or empty. The numeric values are written with up to three decimals. They default to 0,
 * and PV drops only NaN, so an unset element is still written as 0.
 */
using System.Collections.Generic;

namespace BELRORA.CFAST.Objects
{
    public class CFASTChem : CFASTObject
    {
        public double Carbon { get; set; }
        public double Chlorine { get; set; }
        public double Hydrogen { get; set; }
        public double Nitrogen { get; set; }
        public double Oxygen { get; set; }
        public double HeatOfCombustion { get; set; }
        public double RadiativeFraction { get; set; }

        public override void FromFDS(Dictionary<string, string> parameters)
        {
        }

        public override string GetGroup()
        {
            List<string> parameters = new List<string>();
            parameters.Add(PVQ("ID", ID));
            parameters.Add(PV("CARBON", Carbon));
            parameters.Add(PV("CHLORINE", Chlorine));
            parameters.Add(PV("HYDROGEN", Hydrogen));
            parameters.Add(PV("NITROGEN", Nitrogen));
            parameters.Add(PV("OXYGEN", Oxygen));
            parameters.Add(PV("HEAT_OF_COMBUSTION", HeatOfCombustion));
            parameters.Add(PV("RADIATIVE_FRACTION", RadiativeFraction));
            return MakeGroup("CHEM", parameters);
        }
    }
}
