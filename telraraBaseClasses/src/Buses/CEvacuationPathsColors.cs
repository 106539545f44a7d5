/*
 * Holds a palette of color strings that can be handed out in a cycle, by index, or as a whole
 * list. The palette can be replaced from a list of Colors (SetColors) or from a ';'-separated
 * string (Parse), and ToString writes it back in that same format. Every entry is turned into a
 * Color with ColorConverter each time it is read. Only GetNextColor uses the Index cursor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Xml.Serialization;
using telrara.Common;

namespace telrara.Buses
{
    public class CEvacuationPathsColors
    {
        /// <summary>
        /// Преобразует объект типа ''System.Windows.Media.Color'' в ''System.Drawing.Color''
        /// </summary>
        /// <param name="swmc"></param>
        /// <returns></returns>
        public static System.Drawing.Color MediaColorToDrawingColor(System.Windows.Media.Color swmc)
        {
            // Copies alpha, red, green and blue one channel at a time, so transparency is kept.
            return System.Drawing.Color.FromArgb(swmc.A, swmc.R, swmc.G, swmc.B);
        }

        /// <summary>
        /// Cursor for GetNextColor. It is not reset when the palette is replaced.
        /// </summary>
        private int Index = 0;

        public int Count { get { return ColorsList.Length; } }

        public Color GetNextColor()
        {
            // The wrap is checked before reading, so with the 70 default entries the 71st call
            // returns entry 0 again. The check also keeps the cursor in range after a shorter
            // palette is loaded.
            if (Index >= ColorsList.Length) Index = 0;
            return (Color)ColorConverter.ConvertFromString(ColorsList[Index++]);
        }

        public List<Color> GetAllColors()
        {
            List<Color> forReturn = new List<Color>();
            for (int i = 0; i < ColorsList.Length; i++)
            {
                // A new list is built on every call, so callers can change it without touching the
                // palette.
                forReturn.Add((Color)ColorConverter.ConvertFromString(ColorsList[i]));
            }
            return forReturn;
        }

        internal void SetColors(List<Color> colors)
        {
            ColorsList = new string[colors.Count];
            for (int i = 0; i < colors.Count; i++)
            {
                // Stores Color.ToString text in "#AARRGGBB" form, which ColorConverter reads back
                // to the same color.
                ColorsList[i] = colors[i].ToString();
            }
        }

        public override string ToString()
        {
            string colorsString = "";
            for (int i = 0; i < ColorsList.Length; i++)
            {
                // Every entry gets a trailing ';'. Parse drops empty pieces, so the string
                // round-trips.
                colorsString += ColorsList[i] + ";";
            }
            return colorsString;
        }

        public CEvacuationPathsColors Parse(string colors)
        {
            // Replaces the palette and returns the same instance, so the call can be chained after
            // the constructor.
            ColorsList = colors.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            return this;
        }

        internal Color GetColorByIndex(int index)
        {
            // An index at or past the end gives Black instead of throwing.
            if (ColorsList.Length <= index) return Colors.Black;
            return (Color)ColorConverter.ConvertFromString(ColorsList[index]);
        }


        
        #region Список строк некоторого списка цветов
        /// <summary>
        /// Default palette of 70 hex colors without an alpha part. ColorConverter reads each one as
        /// fully opaque.
        /// </summary>
        string[] ColorsList = new string[] {
            "#DC143C",
            "#FFD700",
            "#00CED1",
            "#008000",
            "#9932CC",
            "#FF8C00",
            "#0000CD",
            "#D2691E",
            "#778899",
            "#FF00FF",
            "#00FF00",
            "#FF0000",
            "#000000",
            "#6B8E23",
            "#1E90FF",
            "#4B0082",
            "#FF4500",
            "#8B008B",
            "#A0522D",
            "#556B2F",
            "#800000",
            "#006400",
            "#FF1493",
            "#8B4513",
            "#800080",
            "#808000",
            "#B22222",
            "#6A5ACD",
            "#B8860B",
            "#C71585",
            "#808080",
            "#008B8B",
            "#9400D3",
            "#191970",
            "#A52A2A",
            "#2E8B57",
            "#2F4F4F",
            "#8B0000",
            "#228B22",
            "#000080",
            "#CD5C5C",
            "#FF6347",
            "#4682B4",
            "#5F9EA0",
            "#696969",
            "#20B2AA",
            "#483D8B",
            "#FF69B4",
            "#00008B",
            "#708090",
            "#32CD32",
            "#0000FF",
            "#EE82EE",
            "#008080",
            "#FFA500",
            "#DA70D6",
            "#FF7F50",
            "#FFA07A",
            "#FFFF00",
            "#9370DB",
            "#8A2BE2",
            "#DEB887",
            "#DAA520",
            "#90EE90",
            "#00FA9A",
            "#3CB371",
            "#87CEEB",
            "#00BFFF",
            "#7B68EE",
            "#4169E1"};
        #endregion
    }
}
