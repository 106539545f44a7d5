/*
 * Holds a 3D point with a value; the value starts as NaN so that a point never given a value can
 * be told apart from zero.
 */
namespace Parser.VELBELIA
{
    public class CSlicePoint
    {
        public CSlicePoint()
        {
            Value = double.NaN;
        }
        public double X
        {
            get;
            set;
        }

        public double Y
        {
            get;
            set;
        }

        public double Z
        {
            get;
            set;
        }
        public double Value
        {
            get;
            set;
        }
    }
}
