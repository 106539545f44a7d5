/*
 * Reads an OBST line into three fields: its ID into OBST_ID, its box bounds into XB, and one
 * surface name per face into SURF_ID. PrintOut writes them to the log. The base ID field keeps its
 * placeholder value.
 */
using System;

namespace BELRORA
{
    public class TFDSObstruction:TFDSObject
    {
        public double[] XB = new double[6];
        public string[] SURF_ID = new string[6];
        public TFDSSurface[] surf = new TFDSSurface[6];
        public string OBST_ID = string.Empty;
        public TFDSObstruction()
        {
            ID = "FDSObstruction";
        }

        public override bool LoadFromString(string str)
        {
            // readedParams counts what was found, and the load succeeds when any counted lookup
            // found something.
            int readedParams = 0;
            readedParams += FindStringParam("ID", str, out OBST_ID);
            readedParams += FindFloatParam("XB", str, XB) ? 1 : 0;
            // some time used SURF_ID6, SURF_IDS, SURF_ID
            //SURF_ID6 = INERT, HOT
            //SURF_IDS = 'Hrshield,'Containment'
            //SURF_ID = 'Def.'
            if (FindStringParam("SURF_ID6", str, SURF_ID) == 0)
            {
                if (FindStringParam("SURF_IDS", str, SURF_ID) == 0)
                {
                    // A single SURF_ID is copied to all six faces, so isSurfIDEqual then holds.
                    readedParams += FindStringParam("SURF_ID", str, SURF_ID);
                    for (int i = 1; i < 6; i++) SURF_ID[i] = SURF_ID[0];
                }
            }
            else readedParams++;
            return (readedParams > 0);
        }

        /// <summary>
        /// Test: wheter SURF of FDSObstruction is equal
        /// </summary>
        /// <returns>wheter SURF is equal</returns>
        public bool isSurfIDEqual()
        {
            // Strings compare by value; entries never filled stay null and compare equal to one
            // another.
            return SURF_ID[0] == SURF_ID[1] && SURF_ID[0] == SURF_ID[2] && SURF_ID[0] == SURF_ID[3] && SURF_ID[0] == SURF_ID[4] && SURF_ID[0] == SURF_ID[5];
        }

        public override void PrintOut()
        {
            Log().Add(string.Format("OBST XB={0};{1};{2};{3};{4};{5}", XB[0], XB[1], XB[2], XB[3], XB[4], XB[5]));
            Log().Add("; SURF_ID=");
            // One name is printed when all faces match; otherwise each of the six is printed
            // followed by a comma.
            if (isSurfIDEqual()) Log().Add(SURF_ID[0]);
            else for (int i = 0; i < 6; i++)
                    Log().Add(SURF_ID[i] + ",");
            Log().Add(System.Environment.NewLine);
        }

    }
}
