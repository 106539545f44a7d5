/*
 * Normalises names that may carry a floor prefix joined by "->". SetFloors stores the known floor
 * names. When Version is 13 or more and a name starts with a stored floor followed by the
 * delimiter, GetName keeps only the text after the last delimiter. GetName then trims every result
 * and passes it through CStringGlobalStorage.GetString. Clear sets Version back to -1, which turns
 * stripping off until Version is set again.
 */
using telrara;
using System.Collections.Generic;

namespace rsk.Helpers
{
    public class PFNameHelper
    {
        public const string Delemiter = "->";
        public static readonly int DelemiterSize = Delemiter.Length;

        public int Version { get; set; } = -1;

        #region methods

        public void Clear()
        {
            Version = -1;
            _floors.Clear();
        }

        public void SetFloors(List<string> pfFloors)
        {
            _floors.Clear();
            _floors.AddRange(pfFloors);
        }

        public string GetName(string name)
        {
            string modif = string.Empty;
            if (!string.IsNullOrEmpty(name))
            {
                modif = name;
                if ((Version >= 13) && (NameStartsWith(modif) >= 0))
                {
                    modif = GetLastName(modif);
                }
            }

            modif = CStringGlobalStorage.GetString(modif.Trim());

            return modif;
        }

        public static string GetLastName(string s)
        {
            // Splits at the last delimiter: "F1->Room->Door" gives "Door", and a string with no
            // delimiter comes back whole.
            int p = s.LastIndexOf(Delemiter);
            if (p == -1)
            {
                p = 0;
            }
            else
            {
                p += DelemiterSize;
            }

            return s.Substring(p);
        }

        public static void GetNames(string s, List<string> names)
        {
            int p = 0;

            int q = s.IndexOf(Delemiter, p);
            if (q < 0)
            {
                q = s.Length;
            }

            // A leading delimiter yields an empty first part ("->B" gives "" and "B"), while a
            // trailing one adds nothing ("A->" gives "A").
            while (p < s.Length)
            {
                names.Add(CStringGlobalStorage.GetString(s.Substring(p, q - p)));

                p = q + Delemiter.Length;
                q = (p < s.Length) ? s.IndexOf(Delemiter, p) : -1;
                if (q < 0)
                {
                    q = s.Length;
                }
            }

            // Keeps only the first and last parts: "A->B->C" collects A, B and C, then ends as A
            // and C.
            if (names.Count > 2)
            {
                names.RemoveRange(1, names.Count - 2);
            }
        }

        #endregion

        /// <summary>
        /// Returns the floor's length when v starts with a stored floor followed by the delimiter
        /// and more text; otherwise it returns -1. A floor with leading spaces also matches by its
        /// trimmed form. For example, floor "  F1" and v "F1-&gt;Room" give 2.
        /// </summary>
        private int NameStartsWith(string v)
        {
            foreach (string t in _floors)
            {
                int n = -1;
                if (v.StartsWith(t))
                {
                    n = t.Length;
                }
                else
                {
                    string temp = t.TrimStart();
                    if (v.StartsWith(temp))
                    {
                        int pos = t.Length - temp.Length;
                        n = t.Length - pos;
                    }
                }

                if (n != -1 && (v.Length > n + DelemiterSize) && (v.Substring(n, DelemiterSize) == Delemiter))
                {
                    return n;
                }
            }

            return -1;
        }

        private List<string> _floors = new List<string>();
    }
}
