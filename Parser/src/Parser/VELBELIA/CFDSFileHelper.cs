/*
 * Reads FDS text in two shapes: namelist lines, which split breaks into key/value pairs and is_eol
 * checks for a trailing slash, and CSV output files, which getCSVData turns into one CFDSData per
 * column. getCSVData takes units from the first row and names from the second. It then pairs the
 * first cell of every later row with each other cell through getCols, which reads blank cells as
 * 0. The optional callback is told the file, the row index and the line count once per data row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Parser.VELBELIA.Objects;

namespace Parser.VELBELIA
{
    public static class CFDSFileHelper
    {
        /// <summary>
        /// Разбивает строку на пары Ключ:Значение
        /// и возвращает как список этих пар
        /// </summary>
        public static List<KeyValuePair<string, string>> split(string line)
        {
            // Builds the key in sb until '=' switches to value mode, after which a comma, space or
            // slash closes the pair. Only the first token after '=' lands in the value, so
            // "XB=1,2,3/" yields ("XB","1"), ("2",""), ("3",""); the OBST and VENT parsers rely on
            // this shape. A key or value still open when the line ends without a separator is
            // dropped.
            var result = new List<KeyValuePair<string, string>>();
            var splitters = new char[] { ',', ' ', '/' };
            var sb = "";
            var val = "";
            var isKey = true;
            var isKeyArray = false;
            for (var i = 0; i < line.Length; i++)
            {
                var ch1 = line[i];
                if (ch1 == '\'')
                {
                    // Quoted text is copied with its quotes and always closes a pair, even when
                    // the key is empty. After i += delta the loop increment also passes the
                    // character right after the closing quote, so that character is never
                    // examined.
                    var endIndex = line.IndexOf('\'', i + 1);
                    if (endIndex > i)
                    {
                        var delta = endIndex - i + 1;
                        val += line.Substring(i, delta);
                        i += delta;
                    }
                    else
                    {
                        // A quote with no partner aborts the whole line; the reported position is
                        // 1-based.
                        throw new Exception(string.Format("In line '{0}' not found end quote from position {1}", line, i + 1));
                    }
                    result.Add(new KeyValuePair<string, string>(sb, val));
                    sb = "";
                    val = "";
                    isKey = true;
                }
                else if (ch1 == '=')
                {
                    isKey = false;
                }
                else if (isKey)
                {
                    if (ch1 == '(')
                    {
                        // Inside parentheses separators stay in the key, so "MATL_ID(1,2)" remains
                        // one key.
                        isKeyArray = true;
                    }
                    if (isKeyArray && ch1 == ')')
                    {
                        isKeyArray = false;
                    }

                    // A separator met before any key character, such as a repeated space, adds
                    // nothing.
                    if (isKeyArray || !splitters.Contains(ch1))
                    {
                        sb += ch1.ToString();
                    }
                    else if (sb.Length > 0)
                    {
                        result.Add(new KeyValuePair<string, string>(sb, val));
                        sb = "";
                        val = "";
                        isKey = true;
                    }
                }
                else
                {
                    if (splitters.Contains(ch1))
                    {
                        // An XYZ value keeps its commas, so "XYZ=1,2,3 " gives ("XYZ","1,2,3").
                        // Only a space or slash ends it, so "XYZ=1, 2, 3" stops at "1,".
                        if (sb == "XYZ")
                        {
                            if (splitters.Contains(ch1) == false || ch1 == ',')
                            {
                                val += ch1.ToString();
                                continue;
                            }
                        }
                        result.Add(new KeyValuePair<string, string>(sb, val));
                        sb = "";
                        val = "";
                        isKey = true;
                    }
                    else
                    {
                        val += ch1.ToString();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Проверяет, заканчивается ли строка символом '/'
        /// </summary>
        public static bool is_eol(string line)
        {
            //для склейки строк
            var splitters = new char[] { ' ' };
            // Skips trailing spaces only; the line continues onto the next one when the last other
            // character is '/'. Tabs count as content, and an empty line gives false.
            for (var i = line.Length - 1; i >= 0; i--)
            {
                var ch = line[i];
                if (ch == '/')
                {
                    return true;
                }
                else if (splitters.Contains(ch) == false)
                {
                    break;
                }
            }
            return false;
        }

        /// <summary>
        /// Возвращает данные из указанных столбцов в csv файле
        /// </summary>
        public static bool getCols(string line, int col1, int col2, ref KeyValuePair<double, double> result)
        {
            var splitted = line.Split(',');
            return getCols(splitted, col1, col2, ref result);
        }

        /// <summary>
        /// Возвращает данные из указанных столбцов в csv файле
        /// </summary>
        public static bool getCols(string[] splitted, int col1, int col2, ref KeyValuePair<double, double> result)
        {
            if (splitted == null)
            {
                throw new Exception("Input string is empty");
            }
            else
            {
                // A row lacking either index throws instead of returning false. Example: "1.5, ,3"
                // with columns 0 and 1 gives (1.5, 0), because the blank cell becomes "0".
                if (splitted.Length > Math.Max(col1, col2))
                {
                    var val1 = splitted[col1].Trim();
                    var val2 = splitted[col2].Trim();
                    if (val1.Length == 0)
                    {
                        val1 = "0";
                    }
                    if (val2.Length == 0)
                    {
                        val2 = "0";
                    }
                    
                    double x, y;
                    // If either cell is not a number, false is returned and result is left
                    // untouched.
                    if (CCommonFunctions.TryStrToDouble(val1, out x) &&
                        CCommonFunctions.TryStrToDouble(val2, out y))
                    {
                        result = new KeyValuePair<double, double>(x, y);
                        return true;
                    }
                }
                else
                {
                    throw new Exception(string.Format("Total column in input string = {0}, you requests cols {1} and {2}",
                        splitted.Length, col1, col2));
                }
            }
            return false;
        }

        /// <summary>
        /// Возвращает данные из CSV файла FDS
        /// </summary>
        public static List<CFDSData> getCSVData(string file, Action<string, int, int> callbackAction)
        {
            var result = new List<CFDSData>();

            var lines = new List<string>();
            using (var s = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            using (var sr = new System.IO.StreamReader(s, System.Text.Encoding.UTF8))
            {
                while (sr.EndOfStream == false)
                {
                    var line = sr.ReadLine();
                    lines.Add(line);
                }
            }

            // With fewer than two lines there are no names, so the returned list stays empty.
            if (lines.Count >= 2)
            {
                //единицы измерения
                var measures = lines[0].Split(',');

                //имена колонок
                var names1 = new List<string>();
                var start = -1;
                var len = lines[1].Length;
                // Cuts the name row by hand so that commas inside double quotes do not end a name.
                // A name ends at a comma or at the last character, and a trailing comma adds no
                // empty name.
                for (var i = 0; i < len; i++)
                {
                    if (start == -1)
                    {
                        start = i;
                    }
                    if (lines[1][i] == '"')
                    {
                        //проскакиваем строку, попавшую в кавычки
                        for (var j = i + 1; j < len; j++)
                        {
                            if (lines[1][j] == '"')
                            {
                                i = j;
                                break;
                            }
                        }
                    }
                    if (lines[1][i] == ',' || i == len - 1)
                    {
                        var end = lines[1][i] == ',' ? i : i + 1;
                        names1.Add(lines[1].Substring(start, end - start).Trim(new char[] { '"' }));
                        start = -1;
                    }
                }
                var names = names1.ToArray();

                // Column 0 is the shared x axis and gets no entry. A name that is only a comma is
                // skipped, and Measure stays null when the units row is shorter.
                for (var i = 1; i < names.Length; i++)
                {
                    var val = names[i].Trim();
                    if (val == ",")
                    {
                        continue;
                    }
                    var data = new CFDSData();
                    data.Name = val;
                    if (measures.Length > i)
                    {
                        data.Measure = measures[i];
                    }
                    result.Add(data);
                }

                var total = lines.Count;
                // Every row is split again for each column. A row with too few cells throws from
                // getCols, while a cell that fails to parse only loses that one point, so tables
                // can differ in length.
                for (var i = 2; i < lines.Count; i++)
                {
                    for (int j = 0; j < result.Count; j++)
                    {
                        var newPair = new KeyValuePair<double, double>();
                        if (getCols(lines[i], 0, j+1, ref newPair))
                        {
                            result[j].Table.Add(newPair);
                        }
                    }
                    // Rows start at index 2 and total counts both header rows, so the last call
                    // reports total - 1.
                    if (callbackAction != null)
                    {
                        callbackAction(file, i, total);
                    }
                }
            }
            return result;
        }
    }
}
