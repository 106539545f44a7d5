/*
 * Holds two static helpers for risk calculation. One checks a quantity name against a fixed list
 * of surface quantities. The other reads five values from a scenario and passes them, in order, to
 * CalcHelperDLL.calculateQ.
 */
using rsk.Objects;
using System;

namespace rsk.Helpers
{
    public static class CalcRiskUtils
    {
        private static readonly string[] _visible_surfaces =
        {
            "SOOT VISIBILITY", 
            "TEMPERATURE",
            "OXYGEN DENSITY",
            "CARBON DIOXIDE DENSITY",
            "CARBON MONOXIDE DENSITY",
            "HYDROGEN CHLORIDE DENSITY"
        };

        public static bool IsSurfaceForCalcRisk(string quantity)
        {
            // The match is exact and case-sensitive, so null or any other spelling returns false.
            return Array.Exists(_visible_surfaces, q => q == quantity);
        }

        public static double CalcQ(IScenario scenario)
        {
            double Qp  = scenario.Qp.Value;
            double Kap = scenario.getKap();
            double Ppr = scenario.Ppr;
            double P2  = scenario.EvacuationPossibility;
            double Kpz = scenario.getKpz();
            
            return CalcHelperDLL.calculateQ(Qp, Kap, Ppr, P2, Kpz);
        }
    }
}
