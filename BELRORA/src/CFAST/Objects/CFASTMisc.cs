/*
 * Same mapping as CFASTInit, but the group is written as MISC. TMPA goes to both temperatures,
 * P_INF to the pressure and HUMIDITY to the relative humidity, all unquoted strings. Values whose
 * FDS parameters were absent are left out.
 */
using System.Collections.Generic;

namespace BELRORA.CFAST.Objects
{
    public class CFASTMisc : CFASTObject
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

            return MakeGroup("MISC", parameters);
        }
    }
}
