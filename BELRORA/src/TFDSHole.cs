/*
 * Reads an FDS hole record into its ID and six XB coordinates, and writes the coordinates to the
 * calculation log.
 */
namespace BELRORA
{
    /// <summary>
    /// FDS-класс "Проём" (&amp;HOLE): прямоугольник XB, вырезаемый из препятствий.
    /// </summary>
    public class TFDSHole : TFDSObject
    {
        public double[] XB = new double[6];

        public TFDSHole()
        {
            ID = "FDSHole";
        }

        public override bool LoadFromString(string str)
        {
            LoadID(str);
            // The result of LoadID is not checked, so only reading XB decides success.
            return FindFloatParam("XB", str, XB);
        }

        public override void PrintOut()
        {
            Log().Add(string.Format("HOLE XB={0};{1};{2};{3};{4};{5}" + System.Environment.NewLine, XB[0], XB[1], XB[2], XB[3], XB[4], XB[5]));
        }
    }
}
