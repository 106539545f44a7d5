/*
 * Base record that the other shown object types extend: the raw record text in Line, and key/value
 * pairs in Properties, which getProperties returns as the same list instance.
 */
using FDS.Interfaces;
using System.Collections.Generic;

namespace FDS.Objects
{
    public class CFDSObject : IFDSObject
    {
        public CFDSObject()
        {
            Properties = new List<KeyValuePair<string, string>>();
        }
        public string Line { get; set; }
        public List<KeyValuePair<string,string>> Properties { get; set; }
        public List<KeyValuePair<string, string>> getProperties()
        {
            return Properties;
        }
    }
}
