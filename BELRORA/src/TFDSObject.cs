/*
 * Base for objects read from single lines of input text, holding an ID and the parsing helpers
 * that subclasses call from LoadFromString. GetPos finds a key and rejects matches preceded by an
 * uppercase letter or underscore. The numeric readers then walk comma-separated values after the
 * '=', and the string readers collect single-quoted values. Results go into arrays supplied by the
 * caller, whose length sets how many values are read. Entries that fail to parse keep their
 * earlier content, and log output goes through the shared logger from CCommonFunctions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BELRORA
{
    /// <summary>
    /// Base class present objects from FDS
    /// like OBST, MESH and other
    /// </summary>
    public class TFDSObject:IPrintOut
    {
        public string ID;

        /// <summary>
        /// main constructor
        /// </summary>
        public TFDSObject()
        { }
        #region SHARED

        /// <summary>
        /// serch in string return Id
        /// </summary>
        /// <param name="str">string in format ID="VALU" (read to "..." from "ID=")</param>
        /// <returns>is operation complete success</returns>
        public virtual bool LoadID(string str)
        {
            // True only when a quoted value follows ID; if none is found, ID becomes empty.
            return FindStringParam("ID", str, out ID)==1;
        }

        /// <summary>
        /// Subclasses override this to read their own keys; the base reads only the ID.
        /// </summary>
        public virtual bool LoadFromString(string str)
        {
            bool isLoadedOk;
            isLoadedOk=LoadID(str);
            return isLoadedOk;
        }

        /// <summary>
        /// class class table as ID = value
        /// </summary>
        public virtual void PrintOut()
        {
            Log().Add("ID = " + ID + " \n");
        }

        /// <summary>
        /// Counts the values given to key sparam and returns 0 when the key or its '=' is missing.
        /// After the '=' it splits on commas and stops at a '/', at the next '=' or at the end of
        /// the string. Text between single quotes counts as one value, even with commas inside.
        /// Example: XB=1,2,3/ adds 1 and 2 at the commas and 3 at the slash, giving 3.
        /// </summary>
        protected virtual int GetParamsCount(string sparam, string str)
        {
            int i = 0;
            int j = str.IndexOf(sparam);
            while (j > 0 && ((str[j - 1] >= 'A' && str[j - 1] <= 'Z') || str[j - 1] == '_'))
                j = str.IndexOf(sparam, j + 1);
            j = (j == -1 ? -1 : str.IndexOf('=', j));
            bool skipLock = false;
            if (j != -1)
            {
                List<String> prms = new List<string>();
                j++;
                int l_prms = j;
                while (j < str.Length)
                {
                    if (!skipLock)
                    {
                        if (str[j] == '=')
                            break;
                        // A space is skipped only while no character of the current value has been
                        // read, so leading spaces are dropped but inner ones stay in the value.
                        if (str[j] == ' ')
                            if (l_prms == j) { l_prms++; j++; continue; }
                        if (str[j] == ',')
                        {
                            prms.Add(str.Substring(l_prms, j - l_prms));
                            l_prms = j + 1;
                        }
                        else if (str[j] == '/')
                        {
                            prms.Add(str.Substring(l_prms, j - l_prms));
                            break;
                        }
                        else if (j + 1 >= str.Length)
                        {
                            prms.Add(str.Substring(l_prms, j - l_prms + 1));
                        }
                    }
                    // The opening quote sets skipLock, so commas, '/' and '=' inside the quotes
                    // are ignored. The closing quote adds the value together with its quotes.
                    if (str[j] == '\'')
                    {
                        if (skipLock)
                        {

                            prms.Add(str.Substring(l_prms, j - l_prms + 1));
                            // Resumes after a comma that directly follows the closing quote
                            // (spaces allowed). Without one, the values of this parameter end.
                            int k = j + 1;
                            while (k < str.Length && str[k] == ' ') k++;
                            if (k >= str.Length || str[k] != ',') break;
                            j = k;
                            l_prms = j + 1;
                        }
                        skipLock = !skipLock;
                    }
                    j++;
                }
                i = prms.Count;
            }
            return (i);
        }
        /// <summary>
        /// search string parameter in str
        /// for ex. TMP_A = 'Value'
        /// </summary>
        /// <param name="sparam">string search ex.: TMP_A=</param>
        /// <param name="str">source string</param>
        /// <param name="val">out string</param>
        /// <returns>success</returns>
        protected virtual int FindStringParam(string sparam, string str, out string val)
        {
            // A one-element array limits the search to the first quoted value, so found is 0 or 1,
            // and val stays empty when nothing is found.
            string[] sVal = new string[1];
            val = string.Empty;
            int found = FindStringParam(sparam, str, sVal);
            if (found == 1)
                val = sVal[0];
            return found;
        }

        /// <summary>
        /// search all params as each value
        /// </summary>
        /// <param name="sparam"></param>
        /// <param name="str"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        protected virtual int FindStringParam(string sparam, string str, string[] val)
        {
            int isfind = 0;
            // Skips matches preceded by an uppercase letter or underscore, so "ID" does not match
            // inside "SURF_ID" or "OBST_ID". The first remaining occurrence wins.
            int l = GetPos(sparam, str);
            if (l != -1)
            {
                // Scanning starts after the key text, and each slot takes the next text between a
                // pair of single quotes; ID='Mesh#1' gives Mesh#1. With no opening quote left, l
                // reaches the end, r passes it and the loop stops, so later slots keep their
                // content. A quote with no partner takes the rest of the string.
                l = l + sparam.Length;
                int r;
                for (int i = 0; i < val.Length; i++)
                {
                    while (l < str.Length && str[l] != '\'') l++;
                    r = l + 1;
                    while (r < str.Length && str[r] != '\'') r++;
                    if (r > str.Length) break;
                    val[i] = str.Substring(l + 1, r - l - 1);
                    isfind++;
                    l = r + 1;
                }
            }
            return (isfind);
        }

        protected virtual bool FindFloatParam(string sparam, string str, out double val)
        {
            // Reads one number. val is 0 when the key is missing or the text fails to parse, since
            // it comes from a fresh array.
            double[] sVal = new double[1];
            bool fRslt = FindFloatParam(sparam, str, sVal);
            val = sVal[0];
            return (fRslt);
        }
        // not implements gape bettwin , and diference sign for relatve
        // 0.1,0.4 ok, 0.1,0.4 bad
        protected virtual bool FindFloatParam(string sparam, string str, double[] val)
        {

            // Tries KEY= first, then KEY =. The appended space also moves the value start, so it
            // still points just past the '='.
            int l = GetPos(sparam + "=", str);
            if (l == -1)
            {
                sparam = sparam + " ";
                l = GetPos(sparam + "=", str);
            }
            if (l == -1)
                return false;
            string floatSymb = "+-.E0123456789";

            int ls = l + sparam.Length + 1;
            int r = ls;
            for (int i = 0; i < val.Length; i++)
            {
                // Each value's first character is taken without a check, and digits and +-.E
                // extend it. ls then jumps one character past the stop, skipping a single
                // separator. Example: XB=0.0,5.0 reads 0.0 up to the comma and resumes at 5.0.
                r = ls + 1;
                while (r < str.Length && floatSymb.IndexOf(str[r]) != -1)
                    r++;
                double fnum;
                // A failed parse leaves val[i] at its previous value. The method returns true once
                // the key is found, whatever the parses gave.
                if (CCommonFunctions.TryStrToDouble(str.Substring(ls, r - ls), out fnum))
                    val[i] = fnum;
                ls = r + 1;
               
            }
            return true;
        }

        protected virtual bool FindIntParam(string sparam, string str, out int val)
        {
            int[] sVal = new int[1];
            bool fRslt = FindIntParam(sparam, str, sVal);
            val = sVal[0];
            return (fRslt);
        }

        /// <summary>
        /// Same scan as FindFloatParam but accepting only a minus sign and digits, parsed with
        /// int.TryParse; IJK=20,1,40 fills 20, 1 and 40.
        /// </summary>
        protected virtual bool FindIntParam(string sparam, string str, int[] val)
        {
            int l = GetPos(sparam + "=", str);
            if (l == -1)
            {
                sparam = sparam + " ";
                l = GetPos(sparam + "=", str);
            }
            if (l == -1)
                return false;
            string floatSymb = "-0123456789";

            int ls = l + sparam.Length + 1;
            int r = ls;
            for (int i = 0; i < val.Length; i++)
            {
                r = ls + 1;
                while (r < str.Length && floatSymb.IndexOf(str[r]) != -1) r++;
                int fnum;
                if (int.TryParse(str.Substring(ls, r - ls), out fnum))
                    val[i] = fnum;
                ls = r + 1;
            }
            return true;
        }

        /// <summary>
        /// Returns the index of sparam in str, or -1. A match preceded by an uppercase letter or
        /// underscore is passed over for the next one, so ID does not hit SURF_ID; a match at index
        /// 0 is accepted.
        /// </summary>
        private int GetPos(string sparam, string str)
        {
            int korr = 0;
            int l = str.IndexOf(sparam);
            while (l != -1)
            {
                if (l > 0 && ((str[l - 1] >= 'A' && str[l - 1] <= 'Z') || str[l - 1] == '_'))
                    l = str.IndexOf(sparam, l + 1);
                else
                    break;
            }

            // korr accumulates the offset cut off when the string is trimmed, so the returned
            // index refers to the original str.
            while (l > 0 && " ,\n".IndexOf(str[l - 1]) == -1)
            {
                korr += l;
                str = str.Substring(l, str.Length - l - 1);
                l = str.IndexOf(sparam);
            }
            if (l == -1) return -1;
            return (korr + l);
        }
        #endregion

        /// <summary>
        /// Shared logger used by PrintOut and by subclasses while loading.
        /// </summary>
        protected CLogController Log()
        {
            return CCommonFunctions.Log();
        }

    }
}
