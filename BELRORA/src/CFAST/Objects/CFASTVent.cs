/*
 * Describes a CFAST vent between two compartments. FromFDS reads only SURF_ID, which drives
 * IsOpen, so the other properties are set by callers. The optional doubles default to NaN so that
 * PV leaves them out until they are assigned. GetGroup writes each field only when it is set.
 */
using System;
using System.Collections.Generic;

namespace BELRORA.CFAST.Objects
{
    public class CFASTVent : CFASTObject
    {
        private string SurfID = string.Empty;

        public bool IsHoleInWall { get; set; }
        /// <summary>
        /// True only when the FDS SURF_ID was exactly OPEN after quote stripping.
        /// </summary>
        public bool IsOpen => SurfID == "OPEN";
        public string Comp1 { get; set; }
        public string Comp2 { get; set; }
        public string Type { get; set; }
        public double Width { get; set; } = double.NaN;
        public string Shape { get; set; }
        public double Top { get; set; } = double.NaN;
        public double Bottom { get; set; } = double.NaN;
        public string Face { get; set; }
        public string Orientation { get; set; }
        public double Offset { get; set; } = double.NaN;
        public double[] Offsets { get; set; }
        public double[] Areas { get; set; }
        public double Area { get; set; } = double.NaN;
        public double[] Heights { get; set; }
        public double Flow { get; set; } = double.NaN;
        public double[] Cutoffs { get; set; }

        public override void FromFDS(Dictionary<string, string> parameters)
        {
            SurfID = GetParam(parameters, "SURF_ID", string.Empty).Trim('\'');
        }

        public override string GetGroup()
        {
            List<string> parameters = new List<string>();
            parameters.Add(PVQ("TYPE", Type));
            parameters.Add(PVQ("ID", ID));
            // The ids are quoted by hand, so COMP_IDS is always written, as COMP_IDS='','' when
            // both are null.
            parameters.Add(PV("COMP_IDS", "'" + Comp1 + "','" + Comp2 + "'"));
            parameters.Add(PV("AREAS", Areas, int.MaxValue, 2));
            parameters.Add(PV("HEIGHTS", Heights, int.MaxValue, 2));
            parameters.Add(PV("FLOW", Flow));
            parameters.Add(PV("CUTOFFS", Cutoffs, int.MaxValue, 2));
            parameters.Add(PV("AREA", Area));
            parameters.Add(PVQ("SHAPE", Shape));
            parameters.Add(PV("WIDTH", Width));
            parameters.Add(PV("TOP", Top));
            parameters.Add(PV("BOTTOM", Bottom));
            // Written unquoted through PV, under the plural name ORIENTATIONS.
            parameters.Add(PV("ORIENTATIONS", Orientation));
            parameters.Add(PVQ("FACE", Face));
            parameters.Add(PV("OFFSET", Offset));
            parameters.Add(PV("OFFSETS", Offsets, int.MaxValue, 2));
            return MakeGroup("VENT", parameters);
        }
    }
}
