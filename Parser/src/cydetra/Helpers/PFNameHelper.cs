/*
 * Splits "->"-separated names into their parts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using telrara;

namespace cydetra.Helpers
{
    class PFNameHelper
    {
        public const string Delemiter = "->";
        public static readonly int DelemiterSize = Delemiter.Length;

        /// <summary>
        /// Returns the untrimmed text after the last "-&gt;", or the whole string if there is none,
        /// so "A-&gt;B-&gt;C" gives "C".
        /// </summary>
        public static string GetLastName(string s)
        {
            int p = s.LastIndexOf(Delemiter);

            if (p == -1)
                p = 0;
            else
                p += DelemiterSize;

            return s.Substring(p);
        }

        /// <summary>
        /// Appends each trimmed piece between separators to names through
        /// CStringGlobalStorage.GetString. It then keeps only the first and last entries of the
        /// whole list, so "A -&gt; B -&gt; C" leaves "A" and "C". An empty string adds nothing.
        /// </summary>
        public static void GetNames(string s, List<string> names)
        {
            int start = 0;
            int end = s.IndexOf(Delemiter, start);

            if (end < 0)
                end = s.Length;

            while (start < s.Length)
            {
                names.Add(CStringGlobalStorage.GetString(s.Substring(start, end - start).Trim()));

                start = end + Delemiter.Length;
                end = start < s.Length ? s.IndexOf(Delemiter, start) : -1;

                if (end < 0)
                    end = s.Length;
            }

            if (names.Count > 2)
            {
                names.RemoveRange(1, names.Count - 2);
            }
        }
    }
}
