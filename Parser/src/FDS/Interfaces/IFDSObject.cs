/*
 * Contract for objects exposing key/value properties and their source line.
 */
using System.Collections.Generic;

namespace FDS.Interfaces
{
    public interface IFDSObject
    {
        List<KeyValuePair<string, string>> getProperties();
        string Line { get; set; }
    }
}
