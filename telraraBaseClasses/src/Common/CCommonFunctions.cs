/*
 * Static helpers for parsing and formatting numbers, building file paths under the roaming
 * application data folder, re-reading file names' UTF-8 bytes as code page 1251 text, padding
 * strings, picking indexes from file names and lists, and checking versions. The methods do not
 * call one another. IsProgramVersionLower is the only one that reads shared state: it depends on
 * "loaded_MinProgramVersion" having been stored in ParameterBus beforehand.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using telrara.Buses;

namespace telrara.Common
{
	public static class CCommonFunctions
	{
		/// <summary>
		/// The first pass turns commas into dots and the second turns dots into commas, so either
		/// separator parses under whichever one the current culture uses. For example, under a
		/// comma culture "1.5" fails the first pass and parses as "1,5" in the second. str must not
		/// be null, because Replace is called on it.
		/// </summary>
		public static bool TryStrToDouble(string str, out double value)
		{
			if (double.TryParse(str.Replace(",", "."), NumberStyles.Float, CultureInfo.CurrentCulture, out value))
				return true;
			return double.TryParse(str.Replace(".", ","), out value);
		}

        public static string getFullFileNameFromCommonApp(string shortFileName)
        {
            string pf = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string app = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);

            // The result is roaming app data, then the entry executable's name without extension,
            // then shortFileName. The whole parent of the result is created, so any subfolders
            // inside shortFileName are made too.
            string res = Path.Combine(pf, app, shortFileName);
            string path = Directory.GetParent(res).FullName;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return res;
        }

        public static void CreatePathToFile(string FullFileName)
        {
            // Only the folder chain is created, every missing level of it; the file itself is not
            // touched.
            FileInfo pf = new FileInfo(FullFileName);
            if (!Directory.Exists(pf.DirectoryName))
            {
                Directory.CreateDirectory(pf.DirectoryName);
            }
        }

        public static string getEncodedFileName(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                return fileName;
            string directory = Path.GetDirectoryName(fileName);
            string fn = Path.GetFileName(fileName);

            // Each UTF-8 byte becomes one code page 1251 character. ASCII names come back
            // unchanged, while every non-ASCII character turns into two or more characters. The
            // directory part is kept as is and rejoined with a backslash.
            Byte[] encodedBytes = System.Text.Encoding.UTF8.GetBytes(fn);
            string o = System.Text.Encoding.GetEncoding(1251).GetString(encodedBytes);
            return directory + "\\" + o;
        }

        public static string getEncodedFileNameWithoutPath(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                return fileName;
            // This is the same byte conversion as getEncodedFileName, but the directory part is
            // dropped. Null or whitespace input is returned unchanged.
            string fn = Path.GetFileName(fileName);
            Byte[] encodedBytes = System.Text.Encoding.UTF8.GetBytes(fn);
            string o = System.Text.Encoding.GetEncoding(1251).GetString(encodedBytes);

            return o;
        }

        public static string ToDoubleString(this double value, string format = "")
        {
            // The invariant culture keeps a dot separator whatever the user's locale. For example,
            // 1.5 gives "1.5", and with format "F2" it gives "1.50".
            if (string.IsNullOrWhiteSpace(format))
                return value.ToString(CultureInfo.InvariantCulture);
            return value.ToString(format, CultureInfo.InvariantCulture);
        }

        public static string getFixedLineString(this string str, int length)
        {
            // Right-aligns the text to exactly length characters. "ab" with 4 gives "  ab",
            // "abcdef" with 4 keeps the tail "cdef", and null or whitespace-only input gives
            // length spaces.
            if (string.IsNullOrWhiteSpace(str))
                return new string(' ', length);
            if (str.Length == length)
                return str;
            if (str.Length > length)
                return str.Substring(str.Length - length);
            return new string(' ', length - str.Length) + str;
        }

        public static int getMaxFileIndex(string[] fileNames)
        {
            if (fileNames == null)
                return 0;
            int res = 0;
            foreach (string file in fileNames)
            {
                // The text after the last underscore of each name, with the extension removed, is
                // read as an integer. A suffix that fails to parse counts as 0, so "log_3.txt" and
                // "log_12.txt" give 12, and names with no numeric suffix give 0.
                int fileIndex = 0;
                string[] fileParts = Path.GetFileNameWithoutExtension(file).Split('_');
                if (fileParts.Length > 0)
                {
                    int.TryParse(fileParts.Last<string>(), out fileIndex);
                    if (fileIndex > res)
                        res = fileIndex;
                }
            }
            return res;
        }

        /// <summary>
        /// Индекс ближайшего значения к данному
        /// </summary>
        /// <param name="values">Массив значений</param>
        /// <param name="value">Число</param>
        /// <returns>Индекс ближайшего эл-та</returns>
        public static int getNearestIndex(List<double> values, double value)
        {
            int index = 0;
            // NaN means no candidate yet, so the first element is always taken. The strict < keeps
            // the earlier index on ties. For {1, 4, 6} and 5 the distances are 4, 1 and 1, giving
            // index 1. An empty list returns 0.
            double dist = Double.NaN;
            for (int i = 0; i < values.Count; i++)
            {
                if (Double.IsNaN(dist) || Math.Abs(values[i] - value) < dist)
                {
                    index = i;
                    dist = Math.Abs(values[i] - value);
                }
            }
            return index;
        }

        public static string roundToSignificantString(double value, int startDigitsCount)
        {
            // '#' drops trailing zeros in the current culture, so the text ends in "0" only when
            // the rounded value is an integer ending in 0. Decimals are then added one at a time,
            // up to 8 in total, until that stops. For example, 0.0004 with 2 gives "0", then "0"
            // again with 3, then "0.0004". A value like 10 stays "10" through every pass.
            string format = @"0." + new string('#', startDigitsCount);
            string valStr = value.ToString(format);
            if (valStr.EndsWith("0"))
            {
                for (int i = startDigitsCount; i < 8; i++)
                {
                    format += @"#";
                    valStr = value.ToString(format);
                    if (!valStr.EndsWith("0"))
                        break;
                }
            }
            return valStr;
        }
        /// <summary>
        /// Проверяет версию программы на возможность работы с проектом
        /// </summary>
        /// <param name="version">Массив с версией проекта</param>
        /// <returns>true - Версия ниже, false - Версия верная</returns>
        public static bool IsProgramVersionLower(params int[] version)
        {
            bool res = false;
            try
            {
                // Only a stored, non-empty version is compared, and only when both arrays have the
                // same length. The result is true when the passed major part is greater, or the
                // majors match and the passed minor part is greater. Stored "1.4" with (1, 5)
                // gives true, with (1, 4, 0) gives false, and a one-part version throws inside the
                // try, so the method returns false.
                string loaded_version = ParameterBus.getParameter<string>("loaded_MinProgramVersion", string.Empty);
                if (!string.IsNullOrEmpty(loaded_version))
                {
                    int[] prog_versions = Array.ConvertAll(loaded_version.Split('.'), x => int.Parse(x));
                    if (version.Length == prog_versions.Length)
                    {
                        res = (version[0] > prog_versions[0]) ||
                              ((version[0] == prog_versions[0]) && (version[1] > prog_versions[1]));
                    }
                }
            }
            catch
            {

            }
            return res;
        }

    }
}
