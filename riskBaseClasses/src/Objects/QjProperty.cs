/*
 * Stores a string key with a number as one property value, written as text in the form
 * &quot;Key=k&quot;&quot;Value=v&quot; and read back by parse. The static getDB loads a
 * key-to-number table through DBSimpleHelper.getDB3Col and shares it across every instance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using telrara.Buses;
using telrara.Common;
using telrara.Helpers.DB;
using System.IO;

namespace rsk.Objects
{
    public class QjProperty : telrara.Objects.CProperty<KeyValuePair<string, double>>
    {
        private string _dbFilePath = string.Empty;

        public QjProperty(string name, telrara.Objects.IObject linkedObject, string fieldName)
            : base(name, linkedObject, fieldName)
        {
        }

        /// <summary>
        /// Shared by all instances. getDB fills it on a call that finds it empty, and from then on
        /// ignores the path argument, returning the same table even for a different file.
        /// </summary>
        private static Dictionary<string, double> db = new Dictionary<string, double>();

        public static Dictionary<string, double> getDB(string dbFilePath)
        {
            if (db.Count == 0)
            {
                // The path is appended to the entry assembly's folder with no separator added, so
                // dbFilePath has to begin with one.
                string path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + dbFilePath;
                db = DBSimpleHelper.getDB3Col(path);
            }
            return db;
        }

        public override string ToString()
        {
            synchronizeField();
            // For example, key A with value 1.5 gives &quot;Key=A&quot;&quot;Value=1.5&quot;.
            return "&quot;" + "" + "Key=" + _value.Key + "&quot;" + "&quot;" + "Value=" + _value.Value.ToString() + "&quot;";
        }
        public override bool parse(string str)
        {
            double value;
            string strKey = "";
            string strValue = "0";
            KeyValuePair<string, double> newValue;
            // Empty text gives the default pair, a null key with 0. When a Key= or Value= part is
            // missing, the key stays empty or the value text stays "0".
            if (string.IsNullOrEmpty(str))
            {
                newValue = new KeyValuePair<string, double>();
            }
            else
            {
                string[] strs = str.Split(new string[] { "&quot;" }, StringSplitOptions.RemoveEmptyEntries);
                foreach(var elm in strs)
                {
                    if (elm.Substring(0, 4) == "Key=")
                    {
                        strKey = elm.Substring(4);
                    }
                    else if (elm.Substring(0, 6) == "Value=")
                    {
                        strValue = elm.Substring(6);
                    }
                }
                CCommonFunctions.TryStrToDouble(strValue, out value);
                newValue = new KeyValuePair<string, double>(strKey, value);
            }
            return setValue(newValue);
        }

        public string DBFilePath
        {
            get { return _dbFilePath; }
            set { _dbFilePath = value; }
        }
    }
}
