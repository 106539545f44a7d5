/*
 * Property types for collections and choice lists that share one text format: each item is wrapped
 * in a pair of literal "&quot;" markers and the items are joined, so splitting on the marker
 * recovers them. The multi-choice classes keep chosen names as keys whose values come back as
 * null. The list class rebuilds typed items from each piece, and the resource list stores key
 * pieces and value pieces alternately. A separator property and a string choice property complete
 * the set.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows; // MessageBox

namespace telrara.Objects
{
    /// <summary>
    /// Multi-choice value stored as a collection of name/object pairs. T needs a parameterless
    /// constructor, used for Items, for SelectedItems and on every parse.
    /// </summary>
    public class CComboBoxMultiLinkProperty<T> : CProperty<T> 
        where T : ICollection<KeyValuePair<string, object>>
    {
        public GetCalcValue getCalcValue;
        public T Items;
        public T SelectedItems;

        public CComboBoxMultiLinkProperty()
        {
            setup();
            getCalcValue = null;
        }

        public CComboBoxMultiLinkProperty(string name, IObject linkedObject, string fieldName)
            : base(name, linkedObject, fieldName)
        {
            setup();
        }

        private void setup()
        {
            Items = (T)Activator.CreateInstance(typeof(T));
            SelectedItems = (T)Activator.CreateInstance(typeof(T));
        }


        /// <summary>
        /// Only the keys are written, so the objects paired with them are lost on a round trip
        /// through parse. A name that itself contains the marker would be split into pieces when
        /// read back.
        /// </summary>
        public override string ToString()
        {
            synchronizeField();
            if (_value == null)
                return string.Empty;
            string sRes = "";
            foreach (var v in _value)
                sRes += "&quot;" + v.Key + "&quot;";
            return sRes;
        }

        /// <summary>
        /// str must not be null, since Split is called on it directly.
        /// </summary>
        public override bool parse(string str)
        {
            var linkedObjects = (T)Activator.CreateInstance(typeof(T));
            // Empty pieces between adjacent markers are dropped, so "&quot;a&quot;&quot;b&quot;"
            // gives the names "a" and "b".
            string[] names = str.Split(new string[] { "&quot;" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string name in names)
            {
                if (!String.IsNullOrEmpty(name))
                {
                    linkedObjects.Add(new KeyValuePair<string, object>(name, null));
                }
            }

            return setValue(linkedObjects);
        }

        public delegate double GetCalcValue();
    }

    /// <summary>
    /// Fixes T to Dictionary&lt;string, object&gt;. Its Items, SelectedItems and getCalcValue are
    /// new fields that hide the base ones. The base fields still exist and are filled by the base
    /// setup, so code holding this object as the base type sees different Items and SelectedItems
    /// objects.
    /// </summary>
    public class CComboBoxMultiProperty : CComboBoxMultiLinkProperty<Dictionary<string, object>>
    {
        public new Dictionary<string, object> Items;
        public new Dictionary<string, object> SelectedItems;
        public GetItems getItems;
        public new GetCalcValue getCalcValue;

        public CComboBoxMultiProperty()
        {
            setup();
            getCalcValue = null;
            getItems = null;
        }

        public CComboBoxMultiProperty(string name, IObject linkedObject, string fieldName)
            : base(name, linkedObject, fieldName)
        {
            setup();
        }

        private void setup()
        {
            Items = new Dictionary<string, object>();
            SelectedItems = new Dictionary<string, object>();
        }

        public override string ToString()
        {
            synchronizeField();
            if (_value == null)
                return string.Empty;
            string sRes = "";
            foreach (var v in _value)
                sRes += "&quot;" + v.Key + "&quot;";
            return sRes;
        }

        /// <summary>
        /// Names go into a Dictionary, so a name repeated in the text, as in
        /// "&amp;quot;a&amp;quot;&amp;quot;a&amp;quot;", makes Add throw ArgumentException.
        /// </summary>
        public override bool parse(string str)
        {
            var linkedObjects = new Dictionary<string, object>();
            string[] names = str.Split(new string[] { "&quot;" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string name in names)
            {
                if (!String.IsNullOrEmpty(name))
                {
                    linkedObjects.Add(name, null);
                }
            }

            return setValue(linkedObjects);
        }

        public new delegate double GetCalcValue();

        public delegate Dictionary<string, object> GetItems();
    }

    /// <summary>
    /// List-valued property with only the field-binding constructor.
    /// </summary>
    public class CListProperty<T> : CProperty<List<T>>
    {
        public CListProperty(string name, IObject linkedObject, string fieldName)
            : base(name, linkedObject, fieldName)
        {
            // The base constructor has already loaded _value from the bound field. This swaps in
            // an empty list, which the next read replaces again whenever a field is bound.
            _value = new List<T>();
        }

        public override string ToString()
        {
            synchronizeField();
            if (_value == null)
                return string.Empty;
            string sRes = "";
            foreach (T s in _value)
                sRes += "&quot;" + s.ToString() + "&quot;";
            return sRes;
        }

        /// <summary>
        /// Each piece becomes a T. Strings are built from their characters, primitive types go
        /// through their static Parse(string), and any other type through a constructor taking one
        /// string. For T = int, "&amp;quot;1&amp;quot;&amp;quot;2&amp;quot;" yields [1, 2]. A piece
        /// that Parse rejects throws out of this method.
        /// </summary>
        public override bool parse(string str)
        {
            var strs = new List<T>();
            Type t = typeof(T);
            var methodInfo = t.GetMethod("Parse", new Type[] { typeof(string) });
            string[] names = str.Split(new string[] { "&quot;" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string name in names)
            {
                if (!String.IsNullOrEmpty(name))
                {
                    if (t == typeof(String))
                        strs.Add((T)Activator.CreateInstance(typeof(T), new object[] { name.ToCharArray() }));
                    else if (t.IsPrimitive && methodInfo != null)
                        strs.Add((T)methodInfo.Invoke(null, new object[] { name }));
                    else
                        strs.Add((T)Activator.CreateInstance(typeof(T), new object[] { name }));
                }
            }

            return setValue(strs);
        }
    }

    /// <summary>
    /// List of key/value string pairs, written as
    /// "&amp;quot;Key=k&amp;quot;&amp;quot;Value=v&amp;quot;" per pair.
    /// </summary>
    public class CResourceListProperty : CProperty<List<KeyValuePair<string, string>>>
    {

        public CResourceListProperty()
            : base()
        {

        }

        public CResourceListProperty(string name, IObject linkedObject, string fieldName)
            : base(name, linkedObject, fieldName)
        {
        }

        public override string ToString()
        {
            synchronizeField();
            var sbRes = new System.Text.StringBuilder();
            var list = _value;
            if (list == null)
                return string.Empty;
            for (int i=0; i < list.Count; i++)
            {
                var pair = list[i];
                sbRes.Append("&quot;Key=" + pair.Key + "&quot;&quot;Value=" + pair.Value + "&quot;");
            }
            var sRes = sbRes.ToString();
            return sRes;
        }

        /// <summary>
        /// Pieces are read in order. A Key= piece starts a pair, a Value= piece completes it with
        /// the last key (empty if none came first), and a key with no following value is dropped.
        /// "&amp;quot;Key=a&amp;quot;&amp;quot;Value=b&amp;quot;" gives one pair (a, b). A piece
        /// shorter than four characters, or one shorter than six that does not start with Key=,
        /// makes Substring throw.
        /// </summary>
        public override bool parse(string str)
        {
            var resList = new List<KeyValuePair<string, string>>();
            if (!String.IsNullOrEmpty(str))
            {
                string[] paths = str.Split(new string[] { "&quot;" }, StringSplitOptions.RemoveEmptyEntries);
                string sKey = "";
                string sValue = "";
                foreach (string path1 in paths)
                {
                    if (path1.Substring(0, 4) == "Key=")
                    {
                        sKey = path1.Substring(4);
                        sValue = "";
                    }
                    else if (path1.Substring(0, 6) == "Value=")
                    {
                        sValue = path1.Substring(6);
                        resList.Add(new KeyValuePair<string, string>(sKey, sValue));
                        sKey = "";
                        sValue = "";
                    }
                }
            }

            return setValue(resList);
        }

        /// <summary>
        /// Appends to the current list in place without going through setValue, so no change
        /// callback, message or field write happens. A non-blank path gets a fresh GUID string as
        /// its key. A blank one still appends a pair whose key and value are null. Nothing happens
        /// while the list is null.
        /// </summary>
        public void setResourcePath(string path)
        {
            KeyValuePair<string, string> pair;
            if (String.IsNullOrWhiteSpace(path))
            {
                pair = default(KeyValuePair<string, string>);
            }
            else
            {
                string key = Guid.NewGuid().ToString();
                pair = new KeyValuePair<string, string>(key, path);
            }
            var list = _value;
            if (list != null)
                list.Add(pair);
        }

        /// <summary>
        /// Clears in place, again without any change notification.
        /// </summary>
        public void removeAllResourcePaths()
        {
            var list = _value;
            if (list != null)
                list.Clear();
        }

        /// <summary>
        /// Keys in list order, or an empty array when there is no list. getResourcePaths does the
        /// same for the values.
        /// </summary>
        public string[] getResourceKeys()
        {
            var resList = new List<string>();
            if (_value != null)
                foreach (var pair in _value)
                    resList.Add(pair.Key);
            return resList.ToArray();
        }
        
        public string[] getResourcePaths()
        {
            var resList = new List<string>();

            if (_value != null)
                foreach (var pair in _value)
                    resList.Add(pair.Value);

            return resList.ToArray();
        }
    }

    /// <summary>
    /// An int limited property with the same range checks as CIntProperty and no members of its
    /// own.
    /// </summary>
    public class CSeparatorProperty : CLimitedProperty<int>
    {
        public CSeparatorProperty()
        {

        }

        public CSeparatorProperty(string name, IObject linkedObject, string fieldName)
            : base(name, linkedObject, fieldName)
        {
        }
    }

    /// <summary>
    /// String property whose choices are kept in ItemsObject.
    /// </summary>
    public class CStringListProperty : CProperty<string>
    {
        /// <summary>
        /// Write-only setter that copies the given strings into a new List&lt;object&gt; for
        /// ItemsObject, or sets it to null for null.
        /// </summary>
        [Obsolete ("Items is obsolete. Use ItemsObject instead.")]
        public List<string> Items
        {
            set
            {
                if (value == null)
                    ItemsObject = null;
                else
                    ItemsObject = new List<object> (value);
            }
        }
        public List<object> ItemsObject { get; set; }

        public CStringListProperty()
        {

        }

        public CStringListProperty(string name, IObject linkedObject, string fieldName)
            : base(name, linkedObject, fieldName)
        {
        }

        /// <summary>
        /// Choice entry with a name and a tooltip. ToString gives the name.
        /// </summary>
        public class CStringListPropertyItem
        {
            public string Name { get; set; }
            public string ToolTip { get; set; }

            /// <summary>
            /// Equal to any non-null object whose ToString matches Name, including a plain string.
            /// A null argument falls back to reference equality, which gives false.
            /// </summary>
            public override bool Equals (object obj)
            {
                if (obj != null)
                    return obj.ToString () == Name;
                return base.Equals (obj);
            }

            public override string ToString ()
            {
                return Name;
            }
        }
    }
}
