/*
 * Holds a ramp as points that map a time T to a value F. Each LoadFromString call adds or replaces
 * one point and sets the ID. GetF reads the ramp by straight-line interpolation between
 * neighbouring points and holds the end values flat outside them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BELRORA
{
    public class TFDSRamp : TFDSObject
    {
        /// <summary>
        /// Keys are T and values are F. GetF walks the entries in enumeration order and takes that
        /// order to be ascending T.
        /// </summary>
        public Dictionary<double, double> Ramp = new Dictionary<double, double>();

        public TFDSRamp()
        {
        }

        public override bool LoadFromString(string str)
        {
            int adopened = FindStringParam("ID", str, out this.ID);
            double T = 0;
            double F = 0;
            // Returns true when the ID, T or F was found; a repeated T replaces its earlier F.
            int count = adopened + (FindFloatParam("T", str, out T) ? 1 : 0) + (FindFloatParam("F", str, out F) ? 1 : 0);
            if (Ramp.ContainsKey(T))
            {
                Ramp[T] = F;
            }
            else
            {
                Ramp.Add(T, F);
            }
            return count > 0;
        }

        public override void PrintOut()
        {
            Log().Add("RAMP ID=" + ID);
            foreach (KeyValuePair<double, double> pair in Ramp)
            {
                Log().Add(string.Format(" T={0} F={1}", pair.Key, pair.Value));
            }
            Log().Add(System.Environment.NewLine);
        }

        /// <summary>
        /// выбираем промежуток
        /// </summary>
        public double GetF(double T)
        {
            // An empty ramp gives 0, and times before the first point keep the first value.
            if (Ramp.Count() == 0)
                return 0.0;

            if (T < Ramp.First().Key)
                return Ramp.First().Value;

            int index = -1;
            KeyValuePair<double, double> left = default(KeyValuePair<double, double>);
            KeyValuePair<double, double> right = default(KeyValuePair<double, double>);
            int pairIdx = 0;
            // Finds the first point after T. left ends as the last point at or before T, so an
            // exact key match gives fact 0 and returns that point's value.
            foreach (KeyValuePair<double, double> pair in Ramp)
            {
                if (pair.Key > T)
                {
                    right = pair;
                    index = pairIdx;
                    break;
                }
                left = pair;
                pairIdx++;
            }
            if (index != -1)
            {
                // Straight-line interpolation: with points (0, 0) and (10, 1), T 4 gives fact 0.4
                // and the result 0.4.
                double fact = (T - left.Key) / (right.Key - left.Key);
                double left_value = left.Value;
                double right_value = right.Value;
                return left_value + (right_value - left_value) * fact;
            }
            // Times at or after the last point keep its value.
            return Ramp.Last().Value;
        }
    }
}
