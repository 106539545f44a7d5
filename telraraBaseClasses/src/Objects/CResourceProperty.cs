/*
 * Property holding a resource path together with a key that identifies it. setResourcePath pairs
 * each non-blank path with a newly generated GUID key. ToString writes both parts into one quoted
 * string, and parse reads that string back into the pair.
 */
using System;
using System.Collections.Generic;

namespace telrara.Objects
{
    public class CResourceProperty : CProperty<KeyValuePair<string,string> >
    {
        public CResourceProperty() { }

        public CResourceProperty(string name, IObject linkedObject, string fieldName) : base(name, linkedObject, fieldName)
        {
        }

        /// <summary>
        /// Задает значение свойства.
        /// </summary>
        public void setResourcePath(string path)
        {
            KeyValuePair<string, string> outputValue;
            if (string.IsNullOrWhiteSpace(path))
            {
                // A default pair has a null Key and a null Value, so both getters return null
                // after a blank path is set.
                outputValue = new KeyValuePair<string, string>();
            }
            else
            {
                // A new GUID is made on every call, so setting the same path twice gives two
                // different keys.
                string guid = Guid.NewGuid().ToString();
                outputValue = new KeyValuePair<string, string>(guid, path);
            }
            setValue(outputValue);
        }
        
        public string getResourceKey()
        {
            return _value.Key;
        }

        public string getResourcePath()
        {
            return _value.Value;
        }


        /// <summary>
        /// Ключ для клонированного файла ресурса.
        /// </summary>
        public string ClonePrototypeResourceKey { get; set; } 
        
        /// <summary>
        /// Строковое представление свойства.
        /// </summary>
        public override string ToString()
        {
            synchronizeField();
            // Same quoted Key=/Value= layout that parse reads back; the path must not contain the
            // "&quot;" token.
            string outputValue = "&quot;Key="+_value.Key+"&quot;"+"&quot;Value="+_value.Value+"&quot;";
            return outputValue;
        }

        /// <summary>
        /// Чтение данных в свойство.
        /// </summary>
        public override bool parse(string str)
        {
            string key = "";
            string value = "";
            KeyValuePair<string, string> outputValue;
            // Only null or empty input gives the default pair; whitespace-only input goes through
            // the split below.
            if (string.IsNullOrEmpty(str))
            {
                outputValue = new KeyValuePair<string, string>();
            }
            else
            {
                // Splitting on the token and dropping empty pieces turns
                // "&quot;Key=k&quot;&quot;Value=a.png&quot;" into "Key=k" and "Value=a.png".
                // Pieces with neither prefix are ignored, and a missing piece leaves its part as
                // an empty string.
                string[] paramStrings = str.Split(new string[] { "&quot;" }, System.StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in paramStrings)
                {
                    if (item.Substring(0, 4) == "Key=") { key = item.Substring(4); continue; }
                    if (item.Substring(0, 6) == "Value=") { value = item.Substring(6); continue; }
                }
                outputValue = new KeyValuePair<string, string>(key, value);
            }
            return setValue(outputValue);
        }
    }
}
