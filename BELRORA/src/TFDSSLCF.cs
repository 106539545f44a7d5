/*
 * Reads a slice output request and derives a long name, a short name and units for it. Only
 * DENSITY of a species, TEMPERATURE and VISIBILITY are accepted. The plane comes from PBX, PBY or
 * PBZ, checked in that order, and PrintOut writes the request back to the log.
 */
using System;

namespace BELRORA
{
    public class TFDSSLCF : TFDSObject
    {
        public string QUANTITY;
        public string LONG_NAME;
        public string SHORT_NAME;
        public string SPEC_ID;
        public string units;

        public TPB PB;
        public double XYZ;

        public TFDSSLCF()
        {
            // Defaults to a PBZ plane at 0 with the fixed ID SLCF.
            this.ID = "SLCF";
            this.PB = TPB.PBZ;
            XYZ = 0;
        }

        public override bool LoadFromString(string str)
        {
            int n = FindStringParam("QUANTITY", str, out this.QUANTITY);
            if (QUANTITY == "DENSITY")
            {
                // Only the four species listed below get names. Any other SPEC_ID leaves LONG_NAME
                // and SHORT_NAME as they were, though units are still set.
                n += FindStringParam("SPEC_ID", str, out this.SPEC_ID);
                if (SPEC_ID == "CARBON MONOXIDE")
                {
                    this.LONG_NAME = "CARBON MONOXIDE DENSITY";
                    this.SHORT_NAME = "rho_CO";
                }
                else if (SPEC_ID == "CARBON DIOXIDE")
                {
                    this.LONG_NAME = "CARBON DIOXIDE DENSITY";
                    this.SHORT_NAME = "rho_CO2";
                }
                else if (SPEC_ID == "HYDROGEN CHLORIDE")
                {
                    this.LONG_NAME = "HYDROGEN CHLORIDE DENSITY";
                    this.SHORT_NAME = "rho_HCl";
                }
                else if (SPEC_ID == "OXYGEN")
                {
                    this.LONG_NAME = "OXYGEN DENSITY";
                    this.SHORT_NAME = "rho_O2";
                }
                this.units = "kg/m3";
            }
            else if (QUANTITY == "TEMPERATURE")
            {
                this.LONG_NAME = "TEMPERATURE";
                this.SHORT_NAME = "temp";
                this.units = "C";
            }
            else if (QUANTITY == "VISIBILITY")
            {
                this.LONG_NAME = "SOOT VISIBILITY";
                this.SHORT_NAME = "VIS_C0.9H0.1";
                this.units = "m";
            }
            else
                return false;
            // The first plane key found wins. Only a found PBZ adds to n, and when no plane key is
            // found the plane stays PBZ.
            if (FindFloatParam("PBX", str, out this.XYZ))
            {
                PB = TPB.PBX;
            }
            else if (FindFloatParam("PBY", str, out this.XYZ))
            {
                PB = TPB.PBY;
            }
            else
            {
                n += (FindFloatParam("PBZ", str, out this.XYZ)) ? 1 : 0;
                PB = TPB.PBZ;
            }
            return n > 0;
        }


        public override void PrintOut()
        {
            Log().Add("SLCF");
            Log().Add(" QUANTITY=" + this.QUANTITY);
            if (QUANTITY == "DENSITY")
            {
                Log().Add(" SPEC_ID=" + this.SPEC_ID);
            }
            // Writes the plane key, then its position on the following log call.
            switch (PB)
            {
                case TPB.PBX:
                    Log().Add(" PBX=");
                    break;
                case TPB.PBY:
                    Log().Add(" PBY=");
                    break;
                case TPB.PBZ:
                    Log().Add(" PBZ=");
                    break;
            }
            Log().Add(string.Format("{0}", XYZ));

            Log().Add(System.Environment.NewLine);
        }
    }
}
