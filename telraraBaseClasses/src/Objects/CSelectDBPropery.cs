/*
 * Property holding a named entry paired with a double, written and read in the same quoted
 * Key=/Value= form as the resource property. It also has a static helper that loads a
 * string-to-double dictionary from a file under the executable's folder.
 */
using telrara.Helpers.DB;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace telrara.Objects
{

    public class CSelectDBPropery : CProperty<KeyValuePair<string, double> >
    {
        private string _dbFilePath = string.Empty;

        public CSelectDBPropery(string name, IObject linkedObject, string fieldName) : base(name, linkedObject, fieldName)
        {
        }

        public string DBFilePath
        {
            get { return _dbFilePath; }
            set { _dbFilePath = value; }
        }

        public static Dictionary<string, double> getDB(string dbFilePath)
        {
            var result = new Dictionary<string, double>();

            // The entry executable's folder and dbFilePath are joined by plain concatenation with
            // no separator added, so dbFilePath has to begin with one, for example "\table.txt".
            result = DBSimpleHelper.getDB3Col(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + dbFilePath);

            return result;
        }

        public override string ToString()
        {
            synchronizeField();
            // Format is "&quot;Key=k&quot;&quot;Value=v&quot;"; parse splits on the literal
            // "&quot;" token, so a key containing that token cannot round-trip.
            string outputValue = "&quot;Key="+_value.Key+"&quot;"+"&quot;Value="+_value.Value.ToString()+"&quot;";
            return outputValue;
        }

        /// <summary>
        /// Чтение данных в свойство.
        /// </summary>
        public override bool parse(string str)
        {
            double value;
            string key = "";
            // Starting at "0" means that input without a Value piece converts the text "0" instead
            // of an empty string.
            string valueStr = "0";
            KeyValuePair < string, double > outputValue;
            if (string.IsNullOrEmpty(str))
            {
                // Null or empty input stores the default pair, which has a null key and 0.
                outputValue = new KeyValuePair<string, double>();
            }
            else
            {
                // Splitting drops the empty pieces between adjacent tokens, and a later piece with
                // the same prefix overrides an earlier one.
                string[] paramStrings = str.Split(new string[] { "&quot;" }, System.StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in paramStrings)
                {
                    if (item.Substring(0, 4) == "Key=") { key = item.Substring(4); continue; }
                    if (item.Substring(0, 6) == "Value=") { valueStr = item.Substring(6); continue; }
                }
                Common.CCommonFunctions.TryStrToDouble(valueStr, out value);
                outputValue = new KeyValuePair < string, double >(key, value);
            }
            return setValue(outputValue);
        }
    }
}
