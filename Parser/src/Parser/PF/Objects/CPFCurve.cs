/*
 * One curve entry: a numeric value, its text form, a measure unit and a curve type.
 */
using System;
using Parser.PF.Interfaces;

namespace Parser.PF.Objects
{
    public class CPFCurve : CPFObject
    {
        public double Value;

        public int Index { get; set; }
        public string StringValue { get; set; }
        public string MeasureUnit { get; set; }
        public string CurveType { get; set; }
    }
}
