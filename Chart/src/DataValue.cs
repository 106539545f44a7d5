/*
 * Plain holder pairing a numeric value with a flag and a label.
 */
#region


#endregion

namespace Chart
{
    public class DataValue
    {
        public double Value { set; get; }

        public bool IsGreat { set; get; }

        public string Label { set; get; }
    }

}
