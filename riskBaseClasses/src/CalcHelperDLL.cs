/*
 * Exposes native risk-calculation routines through P/Invoke and computes one value in managed
 * code: CalcEnj integrates the standard normal density numerically to turn its argument into a
 * probability between roughly zero and one.
 */
using System;
using System.Runtime.InteropServices;

namespace rsk
{
    public static class CalcHelperDLL
    {
        const String CalcHelper_dll = "CalcHelper.dll";

        [DllImport(CalcHelper_dll)]
        public static extern bool ConditionEvacuationPossibility0(double evacuationTime, double calculationBlockTime);

        [DllImport(CalcHelper_dll)]
        public static extern bool ConditionEvacuationPossibility00(double waitingTime, double movingTime, double calculationBlockTime);

        [DllImport(CalcHelper_dll)]
        public static extern bool ConditionEvacuationPossibility999(double movingTime, double startEvacuationTime, double calculationBlockTime);

        [DllImport(CalcHelper_dll)]
        public static extern double CalcEvacuationPossibility(double calculationBlockTime, double movingTime, double startEvacuationTime);

        [DllImport(CalcHelper_dll)]
        public static extern double CalcEvacuationPossibilityF11(double totalPeopleCount, double nonEvacuatedPeopleCount);

        [DllImport(CalcHelper_dll)]
        public static extern double calculateQ(double qp, double kap, double ppr, double pe, double kpz);

        [DllImport(CalcHelper_dll)]
        public static extern double calculateKpz(double kobn, double ksoue, double kpdz);

      /// <summary>
      /// Uses the midpoint rule with step 0.001 over [-10, -Ynj] and returns one minus the area
      /// scaled by 1/sqrt(2π); for Ynj = 0 the area is about sqrt(2π)/2, which gives about 0.5. A
      /// NaN argument returns 0.0.
      /// </summary>
      public static double CalcEnj(double Ynj)
        {
            double line_enj = 0.0;
            if (!double.IsNaN(Ynj))
            {
                double a = 0.001;
                double b = -10.0;
                double c = -Ynj;
                if (c > b)
                {
                    // The a/2 slack on the bound keeps the last step despite rounding drift from
                    // repeated x += a; each w is the midpoint of [x - a, x].
                    for (double x = b + a; x <= c + (a / 2); x += a)
                    {
                        double w = x - (a / 2);
                        line_enj += Math.Exp(-w * w / 2) * a;
                    }
                }

                // When Ynj >= 10 the loop never runs, so this floor makes the result just below 1
                // rather than exactly 1.
                if (line_enj < 1E-12)
                {
                    line_enj = 1E-12;
                }

                line_enj = 1 - (1 / Math.Sqrt(2 * Math.PI) * line_enj);
            }              

            return line_enj; 
        }              
    }
}
