/*
 * Builds the CFAST HEAD group. The version is fixed and written unquoted. The title is copied from
 * the FDS CHID parameter and quoted, or left out if CHID is missing.
 */
using System;
using System.Collections.Generic;

namespace BELRORA.CFAST.Objects {
    public class CFASTHead : CFASTObject
    {
        public string Version { get; } = "7300";
        public string Title { get; set; } 

        public override void FromFDS(Dictionary<string, string> parameters)
        {
            Title =  GetParam(parameters, "CHID");
        }

        public override string GetGroup()
        {
            List<string> parameters = new List<string>();
            parameters.Add(PV("VERSION", Version));
            parameters.Add(PVQ("TITLE", Title));
            return MakeGroup("HEAD", parameters);
        }
    }
}
