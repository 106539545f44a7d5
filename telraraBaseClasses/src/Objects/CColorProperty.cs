using telrara.Common;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Media;

namespace telrara.Objects
{
    public class CColorProperty : CProperty<Color>
    {
        public CColorProperty()
        {
        }


        public CColorProperty(string name, IObject linkedObject, string fieldName) : base(name, linkedObject, fieldName)
        {
        }

        /// <summary>
        /// Expects #AARRGGBB; text shorter than 7 characters gives opaque black.
        /// </summary>
        public override bool parse(string str)
        {
            if (string.IsNullOrWhiteSpace(str) || str.Length < 7)
            {
                return setValue(Color.FromRgb(0, 0, 0));
            }

            byte a = byte.MaxValue;
            byte r = 0, g = 0, b = 0;

            int i = 1;
            // A 7 or 8 character string is read as #RRGGBB with opaque alpha;
            // a pair that fails to parse becomes 0, so bad alpha gives a transparent colour.
            if (str.Length >= 9) { byte.TryParse(str.Substring(i, 2), NumberStyles.HexNumber, null, out a); i = i + 2; }
            byte.TryParse(str.Substring(i, 2), NumberStyles.HexNumber, null, out r); i = i + 2;
            byte.TryParse(str.Substring(i, 2), NumberStyles.HexNumber, null, out g); i = i + 2;
            byte.TryParse(str.Substring(i, 2), NumberStyles.HexNumber, null, out b); i = i + 2;

            Color value = Color.FromArgb(a, r, g, b);

            return setValue(value);
        }
    }
}
