/*
 * Reads the TMPA value from a MISC line into t0 and writes it to the log.
 */
using System;

namespace BELRORA
{
    public class TFDSMisc : TFDSObject
    {
        public double t0;
        
        public TFDSMisc()
        {
            ID = "FDSMisc";
            t0 = 0;
        }

        public override bool LoadFromString(string str)
        {
            // Starting from the current t0 means a missing or unparsable value leaves t0
            // unchanged.
            double[] t0a = { t0 };
            bool OperComplete = FindFloatParam("TMPA", str, t0a);
            t0 = t0a[0];
            Log().Add(string.Format("TMPA={0}" + System.Environment.NewLine, t0));
            return OperComplete;
        }

    }
}
