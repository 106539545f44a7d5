/*
 * Reads a tab-separated text file into a map from names to numbers. It prefers a localized copy in
 * an RU or EN subfolder next to the file and returns whatever it has read if any step fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace telrara.Helpers.DB
{
    public static class DBSimpleHelper 
    {
        public static Dictionary<string, double> getDB3Col(string file)
        {
            Dictionary<string, double> dic = new Dictionary<string, double>();
            try
            {
                string folder = Path.GetDirectoryName(file);
                string filename = Path.GetFileName(file);

                string CultureName = telrara.Buses.ConfigBus.getParameter<string>("CultureName", "ru-RU");

                string localfolder = "RU";

                // Any culture name containing "en", such as "en-US", selects EN; the default
                // "ru-RU" gives RU.
                if (CultureName.Contains("en"))
                {
                  localfolder = "EN";
                }

                string full_file = folder + "\\" + localfolder + "\\" + filename;

                if (File.Exists(full_file))
                {
                    file = full_file;
                }

                foreach (string line in File.ReadAllLines(file))
                {
                  // Lines that start with ';' are skipped; an empty line splits into one field and
                  // is skipped as well.
                  if (line.FirstOrDefault() == ';')
                  {
                    continue;
                  }

                  string[] strs = line.Split('\t');

                  // Only lines with exactly three fields are used; the second field is the value
                  // and the third is ignored.
                  if (strs.Length == 3)
                  {
                    string str1 = strs[0];
                    double  flm1;

                    if ( telrara.Common.CCommonFunctions.TryStrToDouble(strs[1], out flm1))
                    {
                      // A repeated name throws, and the catch stops the read, leaving only the
                      // entries read before it.
                      dic.Add(str1, flm1);
                    }
                  } 
                }
            }
            catch (Exception)
            {
            }

          return dic;
        }
    }
}
