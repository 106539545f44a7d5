/*
 * Base type for CFAST input groups. BreakParameters splits one FDS namelist line into a
 * name-to-raw-value dictionary. A derived type's FromFDS reads that dictionary through GetParam,
 * which strips quotes. GetGroup then rebuilds a CFAST line. Each field is formatted with PV
 * (unquoted) or PVQ (quoted), and each helper returns an empty string for a missing value.
 * MakeGroup then drops those empty strings, so unset fields simply disappear from the output.
 * Numbers are formatted with the invariant culture, so the decimal separator is always a dot.
 */
using BELRORA.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace BELRORA.CFAST.Objects {
    public abstract class CFASTObject {
        public abstract void FromFDS(Dictionary<string, string> parameters);

        public string ID { get; set; }

        /// <summary>
        /// Derived types that produce no group keep this default, an empty string.
        /// </summary>
        public virtual string GetGroup() { return string.Empty; }

        /// <summary>
        /// Reads val.Length numbers from a comma-separated string into val. For example,
        /// "1.0,2.0,3.0" fills 1, 2 and 3. It returns false at the first token that does not parse,
        /// leaving the earlier elements already overwritten.
        /// </summary>
        protected bool ParseParam(string str, double[] val)
        {
            string Separators = "-.E0123456789";
            int start = 0;
            for (int i = 0; i < val.Length; i++)
            {
                // The first character of a token is always taken. Scanning then continues while
                // characters are digits, '-', '.' or 'E', and the next token starts one character
                // past the separator.
                int end = start + 1;
                for (; end < str.Length; end++)
                {
                    if (Separators.IndexOf(str[end]) == -1)
                        break;
                }
                if (CCommonFunctions.TryStrToDouble(str.Substring(start, end - start), out double res))
                    val[i] = res;
                else
                    return false;
                start = end + 1;
            }
            return true;
        }

        /// <summary>
        /// Parses a line such as "&amp;DEVC ID='x', XYZ=1,2,3 /" into a dictionary. The first key
        /// is the group name between '&amp;' and the first space, with a null value. Each later key
        /// maps to its raw value text, trimmed and without a trailing comma, with quotes kept, for
        /// example ID -&gt; 'x' and XYZ -&gt; 1,2,3. Parsing stops at '/' or when the shared cancel
        /// flag is set.
        /// </summary>
        public static Dictionary<string, string> BreakParameters(string group)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            string temp_param = string.Empty;
            string temp_val = string.Empty;
            // start points at the space after the name, so i - 1 characters after '&' form the
            // name, which becomes the first key.
            int start = group[0] == '&' ? group.IndexOf(' ') : 0;
            int i = start;
            i--;
            result.Add(group.Substring(1, i), null);
            for (; ++i < group.Length;)
            {
                if (CProgressCalculation.CancelCalculation)
                    break;
                // No parameter name is pending here, so a comma only advances start. Any other
                // non-space character begins a name that runs up to the next '='.
                if (string.IsNullOrEmpty(temp_param))
                {
                    if (group[i] == '/')
                        break;
                    if (group[i] == ',')
                    {
                        start = i + 1;
                        continue;
                    }
                    if (group[i] != ' ')
                    {
                        i = group.IndexOf('=', i);
                        temp_param = group.Substring(start, i - start).Trim();
                        start = i + 1;
                    }
                }
                else
                {
                    // A quoted value may be a list such as 'a','b'. The inner loop jumps from each
                    // opening quote to its closing quote, so uppercase letters inside quotes are
                    // skipped. It keeps going across commas and spaces until it meets an uppercase
                    // letter outside quotes, which begins the next name. The value then runs up to
                    // the last closing quote. An unterminated quote logs a syntax message, sets
                    // the cancel flag and returns what was parsed so far.
                    if (group[i] == '\'')
                    {
                        start = i;
                        for (int j = i; j < group.Length; j++)
                        {
                            if (group[j] == '\'')
                            {
                                i = group.IndexOf('\'', j + 1);
                                if (i == -1)
                                {
                                    string message = $"{Environment.NewLine}Ошибка в синтаксисе строки{Environment.NewLine}{group}{Environment.NewLine}Строковый параметр начат с позиции {j + 1}, но не найден завершающий символ '";
                                    CLogController.GetInstance().Add(message);
                                    CProgressCalculation.CancelCalculation = true;
                                    return result;
                                }
                                j = i;
                                continue;
                            }
                            if (group[j] >= 'A' && group[j] <= 'Z')
                                break;
                        }
                        temp_val = group.Substring(start, i - start + 1);
                        start = i;
                    }
                    else if (group[i] == '/')
                    {
                        // An unquoted value that reaches '/' runs from just after '=' up to the
                        // slash, and the trailing space is trimmed later.
                        temp_val = group.Substring(start, i - start);
                        start = i;
                    }

                    // An 'E' right after a digit is an exponent, as in 1.5E3, so it does not end
                    // the value as the start of the next name would.
                    bool is_exponent = group[i] == 'E' && group[i - 1] >= '0' && group[i - 1] <= '9';
                    if (is_exponent == false && group[i] >= 'A' && group[i] <= 'Z')
                    {
                        // FDS logicals such as .TRUE. or .FALSE. are kept whole, including the
                        // trailing dot, instead of being read as the start of a new name.
                        if (group.Substring(i, 4) == "TRUE" || group.Substring(i, 5) == "FALSE")
                        {
                            i += 4 + (group[i] == 'F' ? 1 : 0);
                            if (group[i] == '.')
                                i++;
                            temp_val = group.Substring(start, i - start);
                        }
                        else
                        {
                            // Any other uppercase letter starts the next name. The value ends just
                            // before it, and i steps back so that the next pass re-reads that
                            // letter as a name.
                            temp_val = group.Substring(start, i - start);
                            i--;
                        }
                    }
                }

                if (string.IsNullOrEmpty(temp_val) == false)
                {
                    temp_val = temp_val.Trim();
                    if (temp_val[temp_val.Length - 1] == ',')
                        temp_val = temp_val.Remove(temp_val.Length - 1, 1);
                    // A repeated LUMPED_COMPONENT_ONLY keeps its first value. A repeated key of
                    // any other name reaches Dictionary.Add, which throws.
                    if (result.ContainsKey(temp_param) == false || temp_param != "LUMPED_COMPONENT_ONLY")
                        result.Add(temp_param, temp_val);
                    temp_param = string.Empty;
                    temp_val = string.Empty;
                    start = i + 1;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns default_value when the key is absent, and otherwise the value with single quotes
        /// stripped from both ends, so 'x' becomes x.
        /// </summary>
        public static string GetParam(Dictionary<string, string> parameters, string parameter_name, string default_value = null) {
            if (parameters.ContainsKey(parameter_name) == false)
                return default_value;
            return parameters[parameter_name].Trim('\'');
        }

        public static string PV(string name, string val)
        {
            // An empty string makes MakeGroup omit the parameter, which is how optional values
            // disappear.
            if (string.IsNullOrEmpty(val))
                return string.Empty;

            return $"{name}={val}";
        }
        /// <summary>
        /// Quotes each item and joins them with commas. For example, ["A","B"] gives
        /// LABELS='A','B'. A null or empty array is omitted.
        /// </summary>
        public static string PVQ(string name, string[] val) {
            if (val == null || val.Length == 0)
                return string.Empty;

            string value = string.Empty;
            foreach (string itr in val)
                value += $"'{itr}',";
            if (value.Length > 0)
                value = value.Substring(0, value.Length - 1);

            return $"{name}={value}";
        }

        public static string PVQ(string name, string val)
        {
            if (string.IsNullOrEmpty(val))
                return string.Empty;

            return $"{name}='{val}'";
        }

        /// <summary>
        /// Only NaN is omitted, and 0 is still written. Values are rounded to three decimals, so
        /// 1.23456 becomes 1.235 and 2.0 becomes 2. Types whose optional doubles default to NaN
        /// rely on this to leave them out.
        /// </summary>
        public static string PV(string name, double val)
        {
            if (double.IsNaN(val))
                return string.Empty;

            return PV(name, val.ToString("0.###", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// An int is never NaN, so this always writes the value in the current culture's integer
        /// form.
        /// </summary>
        public static string PV(string name, int val)
        {
            if (double.IsNaN(val))
                return string.Empty;

            return PV(name, val.ToString());
        }

        /// <summary>
        /// Elements before start_index_precision use two decimals, and later ones use precision
        /// decimals. With 4 and 3, [1.2345 ×5] gives 1.23,1.23,1.23,1.23,1.235. A null or empty
        /// array is omitted.
        /// </summary>
        public static string PV(string name, double[] val, int start_index_precision = int.MaxValue, int precision = 2)
        {
            if (val == null)
                return string.Empty;

            string value = string.Empty;
            string format_precision = "0.";
            for (int i = 0; i < precision; i++)
                format_precision += "#";

            int j = 0;
            foreach (double itr in val)
            {
                if (j >= start_index_precision)
                    value += $"{itr.ToString(format_precision, CultureInfo.InvariantCulture)},";
                else
                    value += $"{itr.ToString("0.##", CultureInfo.InvariantCulture)},";
                j++;
            }

            if (value.Length > 0)
                value = value.Substring(0, value.Length - 1);

            return PV(name, value);
        }

        public static string PV(string name, Point3D val)
        {
            return PV(name, $"{val.X.ToString("0.##", CultureInfo.InvariantCulture)},{val.Y.ToString("0.##", CultureInfo.InvariantCulture)},{val.Z.ToString("0.##", CultureInfo.InvariantCulture)}");
        }

        public static string PV(string name, Point val)
        {
            return PV(name, $"{val.X.ToString("0.##", CultureInfo.InvariantCulture)},{val.Y.ToString("0.##", CultureInfo.InvariantCulture)}");
        }

        /// <summary>
        /// Writes "&amp;NAME " followed by the non-empty parameters joined with ", " and then "/".
        /// For example, it gives "&amp;TIME SIMULATION=60, PRINT=10./". With no parameters left, it
        /// gives "&amp;NAME /".
        /// </summary>
        protected static string MakeGroup(string group_name, List<string> parameters) {
            string value = $"&{group_name} ";
            List<string> temp = parameters.FindAll(x => !string.IsNullOrEmpty(x));
            for (int i = 0; i < temp.Count; i++)
            {
                value += temp[i];
                if (i + 1 < temp.Count)
                    value += ", ";
            }

            return value + "/";
        }
    }
}
