using System.Collections.Generic;

namespace telrara
{
    /// <summary>
    /// Pool of shared string instances: equal names, tags and ids kept by many objects and data
    /// records are stored once. Clear empties the pool when the model is cleared.
    /// </summary>
    public static class CStringGlobalStorage
    {
        private static readonly Dictionary<string, string> _strings = new Dictionary<string, string>();

        /// <summary>
        /// Returns the pooled instance equal to value, adding value when it is new; null stays null.
        /// </summary>
        public static string GetString(string value)
        {
            if (value == null) return null;
            lock (_strings)
            {
                string pooled;
                if (_strings.TryGetValue(value, out pooled)) return pooled;
                _strings.Add(value, value);
                return value;
            }
        }

        public static void Clear()
        {
            lock (_strings)
            {
                _strings.Clear();
            }
        }
    }
}
