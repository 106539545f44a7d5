/*
 * Keeps one style entry per chart line as a string "color width type", separated by spaces, and
 * seeds the entries from the CEvacuationPathsColors palette with width and type set to 0. ToString
 * writes the entries as a ';'-terminated list and Parse reads that list back. Each accessor splits
 * an entry on spaces and converts the first token with ColorConverter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using telrara.Common;

namespace telrara.Buses
{
    internal class CChartLineSettings
    {
        /// <summary>
        /// Each entry has the form "color width type", for example "#FFDC143C 0 0" for the first
        /// palette color.
        /// </summary>
        private string[] _LineSettingsList = null;  //Список строк некоторого списка цветов

        public int Count { get { return _LineSettingsList.Length; } }

        public CChartLineSettings()
        {
            CEvacuationPathsColors cEvacuationPathsColors = new CEvacuationPathsColors();
            _LineSettingsList = new string[cEvacuationPathsColors.Count];
            for (int i = 0; i < cEvacuationPathsColors.Count; i++ )
            {
                // Color.ToString gives the "#AARRGGBB" form, so "#DC143C" in the palette becomes
                // "#FFDC143C 0 0" here.
                _LineSettingsList[i] = cEvacuationPathsColors.GetColorByIndex(i).ToString() + " 0 0";
            }
        }

        public override string ToString()
        {
            string colorsString = "";
            for (int i = 0; i < _LineSettingsList.Length; i++)
            {
                // Every entry gets a trailing ';'. Parse drops the empty piece after the last ';',
                // so the output round-trips.
                colorsString += _LineSettingsList[i] + ";";
            }
            return colorsString;
        }

        public CChartLineSettings Parse(string colors)
        {
            // Replaces all entries. An empty string leaves zero entries, so Count becomes 0.
            _LineSettingsList = colors.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            return this;
        }

        public List<string> GetChartLineSettings()
        {
            return new List<string>(_LineSettingsList);
        }

        public void SetChartLineSettings(List<string> ChartLineSettings)
        {
            _LineSettingsList = ChartLineSettings.ToArray();
        }

        public Color GetColorByIndex(int index)
        {
            // Only the token before the first space is read, so width and type are ignored here.
            return (Color)ColorConverter.ConvertFromString(_LineSettingsList[index].Split(new char[] { ' ' })[0]);
        }

        public bool GetColorByIndex(int index, out Color line_color, out int line_width, out int line_type)
        {
            line_color = (Color)ColorConverter.ConvertFromString(_LineSettingsList[index].Split(new char[] { ' ' })[0]);
            // Int32.Parse throws if the entry has fewer than three space-separated tokens or a
            // token is not a number. When parsing succeeds the method returns true.
            line_width = Int32.Parse(_LineSettingsList[index].Split(new char[] { ' ' })[1]);
            line_type = Int32.Parse(_LineSettingsList[index].Split(new char[] { ' ' })[2]);
            return true;
        }

        public int GetIndexByColor(Color line_color)
        {
            for (int i = 0; i < _LineSettingsList.Length; i++)
            {
                // The comparison uses the parsed color, not the text, so "#DC143C" and "#FFDC143C"
                // both match. The first match wins and -1 means no entry matched.
                if ((Color)ColorConverter.ConvertFromString(_LineSettingsList[i].Split(new char[] { ' ' })[0]) == line_color)
                {
                    return i;
                }
            }
            return -1;
        }  
    }
}
