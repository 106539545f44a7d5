/*
 * Reads a species line: its ID, an optional FORMULA, and either a molecular weight MW or a mixture
 * of numbered component species with volume fractions. TFDSReac reads Mw, FORMULA and the
 * fractions, and sets the IsFuel, IsAir and IsProducts flags in DetectFuelAirProducts.
 */
using System;
using System.Collections.Generic;

namespace BELRORA
{
    public class TFDSSpec : TFDSObject
    {
        /// <summary>
        /// Set by TFDSReac.DetectFuelAirProducts for the reaction's FUEL species.
        /// </summary>
        public bool IsFuel
        {
            get;
            set;
        }

        /// <summary>
        /// Set by TFDSReac.DetectFuelAirProducts for the first species that is neither fuel nor
        /// products.
        /// </summary>
        public bool IsAir
        {
            get;
            set;
        }

        /// <summary>
        /// Set by TFDSReac.DetectFuelAirProducts; TFDSReac.CalcStoichiometry reads product
        /// fractions from the first species with this flag.
        /// </summary>
        public bool IsProducts
        {
            get;
            set;
        }

        /// <summary>
        /// 5.7.0
        /// </summary>
        public string FORMULA
        {
            // Returns _FORMULA, which LoadFromString fills and TFDSReac parses for the fuel
            // species.
            get
            {
                return _FORMULA;
            }
        }

        /// <summary>
        /// Maps component species ID to volume fraction. A SOOT key marks the mixture as products
        /// for TFDSReac, which also reads the CO, CO2, HCl and soot entries by name.
        /// </summary>
        public Dictionary<string, double> fractions = new Dictionary<string, double>();

        public double Mw;
        public string _FORMULA = string.Empty;

        public TFDSSpec()
        {
        }

        public override bool LoadFromString(string str)
        {
            int n = FindStringParam("ID", str, out this.ID);

            //new
            FindStringParam("FORMULA", str, out this._FORMULA);

            Mw = 0.0;
            // When MW is given, no component list is read.
            if (!FindFloatParam("MW", str, out Mw))
            {
                int cnt = 1;
                string key, spcid;
                double val = 0;
                // Reads SPEC_ID(1) with VOLUME_FRACTION(1), then index 2 and so on. It stops after
                // the first index whose SPEC_ID comes back empty, and a repeated species keeps its
                // last fraction.
                do
                {
                    spcid = "";
                    key = "SPEC_ID(" + cnt.ToString() + ")";
                    //дожились
                    int ii = FindStringParam(key, str, out spcid);
                    if (ii != 0)
                    {
                        n = ii;
                        n += (FindFloatParam("VOLUME_FRACTION(" + cnt.ToString() + ")", str, out val)) ? 1 : 0;
                        if (fractions.ContainsKey(spcid))
                        {
                            fractions[spcid] = val;
                        }
                        else
                        {
                            fractions.Add(spcid, val);
                        }
                    }
                    cnt++;
                } while (!string.IsNullOrEmpty(spcid));
            }
            else
            {
                n++;
            }
            // Returns true whether or not any key was found.
            return true;
        }

        public override void PrintOut()
        {
            Log().Add("SPEC ID=" + ID);
            if (Mw > 0)
            {
                Log().Add(string.Format(" Mw={0}", Mw));
            }
            Log().Add(System.Environment.NewLine);
            foreach (KeyValuePair<string, double> pair in fractions)
            {
                Log().Add(string.Format("   SPEC_ID={0} F={1}{2}",
                                    pair.Key, pair.Value, System.Environment.NewLine));
            }
        }
    }
}
