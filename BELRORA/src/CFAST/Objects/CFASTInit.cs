/*
 * Carries ambient conditions from an FDS MISC group into a CFAST INIT group. FromFDS copies TMPA
 * into both the interior and exterior temperature, P_INF into the pressure and HUMIDITY into the
 * relative humidity. All are kept as unquoted strings. GetGroup writes them unconverted and leaves
 * out any value whose FDS parameter was absent.
 */
using System.Collections.Generic;

namespace BELRORA.CFAST.Objects
{
    public class CFASTInit : CFASTObject
    {
        private string InteriorTemperature { get; set; }
        private string ExteriorTemperature { get; set; }
        private string Pressure { get; set; }
        private string RelativeHumidity { get; set; }

        public override void FromFDS(Dictionary<string, string> parameters)
        {
            InteriorTemperature = ExteriorTemperature = GetParam(parameters, "TMPA");
            Pressure = GetParam(parameters, "P_INF");
            RelativeHumidity = GetParam(parameters, "HUMIDITY");
        }

        public override string GetGroup()
        {
            List<string> parameters = new List<string>();

            parameters.Add(PV("INTERIOR_TEMPERATURE", InteriorTemperature));
            parameters.Add(PV("EXTERIOR_TEMPERATURE", ExteriorTemperature));
            parameters.Add(PV("PRESSURE", Pressure));
            parameters.Add(PV("RELATIVE_HUMIDITY", RelativeHumidity));

            return MakeGroup("INIT", parameters);
        }
    }
}
