using System.Collections.Generic;

namespace BELRORA
{
    /// <summary>
    /// FDS-класс "Датчик" (&amp;DEVC): величина QUANTITY (и вещество SPEC_ID) в точке XYZ и её
    /// значения по шагам расчёта. Датчики срезов создаются программой (isInSlice).
    /// </summary>
    public class TFDSDevc : TFDSObject
    {
        public string QUANTITY = string.Empty;
        public string SPEC_ID = string.Empty;
        public double[] XYZ = new double[3];
        public string units = string.Empty;
        public bool isInSlice;
        public List<float> values = new List<float>();

        public TFDSDevc()
        {
            ID = "FDSDevc";
        }

        public override bool LoadFromString(string str)
        {
            int readedParams = 0;
            readedParams += FindStringParam("ID", str, out ID);
            readedParams += FindStringParam("QUANTITY", str, out QUANTITY);
            FindStringParam("SPEC_ID", str, out SPEC_ID);
            readedParams += FindFloatParam("XYZ", str, XYZ) ? 1 : 0;
            return readedParams > 0;
        }

        public override void PrintOut()
        {
            Log().Add(string.Format("DEVC ID={0} QUANTITY={1} XYZ={2};{3};{4}" + System.Environment.NewLine, ID, QUANTITY, XYZ[0], XYZ[1], XYZ[2]));
        }
    }
}
