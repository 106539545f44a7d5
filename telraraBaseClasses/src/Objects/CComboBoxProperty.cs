/*
 * Property whose value is a single key/value pair, with an Items dictionary that both constructors
 * create empty. It converts the pair to and from a text form where each part is wrapped in the
 * escaped quote entity, and a value survives the round trip only if it parses as a double.
 */
using telrara.Common;
using System;
using System.Collections.Generic;

namespace telrara.Objects
{
    public class CComboBoxProperty : CProperty<KeyValuePair<string, object>>
    {
        public CComboBoxProperty()
        {
            setup();
        }


        public CComboBoxProperty(string name, IObject linkedObject, string fieldName) : base(name, linkedObject, fieldName)
        {
            setup();
        }

        private void setup()
        {
            Items = new Dictionary<string, object>();
        }

        public Dictionary<string, object> Items
        {
            get;
            set;
        }

        /// <summary>
        /// Synchronizes from the linked field first so the text reflects the field's current value.
        /// For example, key "A" with value 2 gives
        /// &amp;quot;Key=A&amp;quot;&amp;quot;Value=2&amp;quot;. An empty or null key gives an
        /// empty string, and a null value leaves out the Value part.
        /// </summary>
        public override string ToString()
        {
            synchronizeField();

            if (string.IsNullOrEmpty(_value.Key)) return string.Empty;

            string result = "";
            if (string.IsNullOrEmpty(_value.Key) == false)
            {
                result = "&quot;" + @"Key=" + _value.Key + "&quot;";

                if (_value.Value != null)
                {
                    result += "&quot;" + @"Value=" + _value.Value.ToString() + "&quot;";
                }

            }

            return result;
        }

        /// <summary>
        /// Reverses ToString. Empty or null text stores a default pair whose key and value are
        /// null. Otherwise the text is split on the entity with empty pieces dropped, so
        /// &amp;quot;Key=A&amp;quot;&amp;quot;Value=2&amp;quot; yields "Key=A" and "Value=2". That
        /// stores ("A", 2.0).
        /// </summary>
        public override bool parse(string str)
        {
            KeyValuePair<string, object> val;

            if (string.IsNullOrEmpty(str) == true)
            {
                val = new KeyValuePair<string, object>();
            }
            else
            {

                string key = null;
                string keyVal = null;
                string[] separator = new string[] { "&quot;" };
                string[] parts = str.Split(separator, StringSplitOptions.RemoveEmptyEntries);

                foreach (string p in parts)
                {
                    if (p.Substring(0, 4) == "Key=")
                    {
                        key = p.Substring(4);
                    }
                    else if (p.Substring(0, 6) == "Value=")
                    {
                        keyVal = p.Substring(6);
                    }

                }

                // Only numeric values are kept. A missing or non-numeric Value part stores null,
                // and Items is not consulted.
                double number = 0;
                if (keyVal != null && CCommonFunctions.TryStrToDouble(keyVal, out number))
                {
                    val = new KeyValuePair<string, object>(key, number);
                }
                else
                {
                    val = new KeyValuePair<string, object>(key, null);
                }
            }

            return setValue(val);
        }
    }
}
