/*
 * Copies an object's public instance property values into a new dictionary keyed by property name;
 * a null source gives an empty dictionary.
 */
using System.Collections.Generic;
using System.Reflection;

namespace cydetra.Helpers
{
    /// <summary>
    /// Reads an object's public instance properties into a name-to-value dictionary.
    /// </summary>
    public static class ObjectToDictionaryHelper
    {
        public static IDictionary<string, object> ToDictionary(object source)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            if (source == null) return result;
            foreach (PropertyInfo property in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Indexers are skipped because they cannot be read without index arguments. An
                // exception thrown by a getter reaches the caller.
                if (property.GetIndexParameters().Length == 0)
                    result[property.Name] = property.GetValue(source);
            }
            return result;
        }
    }
}
