/*
 * Builds the CFAST TIME group. FromFDS takes the simulation end from T_END and the spreadsheet
 * interval from DT_DEVC, defaulting to "1." when DT_DEVC is absent. The print and Smokeview
 * intervals are fixed. A missing T_END leaves SIMULATION out of the group.
 */
using System.Collections.Generic;

namespace BELRORA.CFAST.Objects
{
    public class CFASTTime : CFASTObject
    {
        private string Simulation { get; set; }
        private string Print { get; } = "10.";
        private string Smokeview { get; } = "1.";
        private string Spreadsheet { get; set; }
        
        public override void FromFDS(Dictionary<string, string> parameters)
        {
            Simulation = GetParam(parameters, "T_END");
            Spreadsheet = GetParam(parameters, "DT_DEVC", "1.");
        }

        public override string GetGroup()
        {
            List<string> parameters = new List<string>();
            parameters.Add(PV("SIMULATION", Simulation));
            parameters.Add(PV("PRINT", Print));
            parameters.Add(PV("SMOKEVIEW", Smokeview));
            parameters.Add(PV("SPREADSHEET", Spreadsheet));
            return MakeGroup("TIME", parameters);
        }
    }
}
