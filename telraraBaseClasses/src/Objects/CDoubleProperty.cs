/*
 * A double-valued limited property whose parsing tolerates trailing non-numeric text and whose
 * formatted output can apply a format pattern and a unit.
 */
using System;
using telrara.Common;

namespace telrara.Objects
{
    public class CDoubleProperty : CLimitedProperty<double>
    {
        protected string _format;

        public CDoubleProperty()
        {

        }

        public CDoubleProperty(string name, IObject linkedObject, string fieldName)
            : base(name, linkedObject, fieldName)
        {
        }

        /// <summary>
        /// Blank text becomes 0. If the whole text is rejected, ever shorter prefixes are tried,
        /// dropping one character from the end each time. If none parses, val holds whatever the
        /// last attempt left, and the result still passes the range check.
        /// </summary>
        public override bool parse(string str)
        {
            double val = 0;
            if (string.IsNullOrWhiteSpace(str))
            {
                val = 0;
            }
            else if (!CCommonFunctions.TryStrToDouble(str, out val))
            {
                for (int i = str.Length - 1; i > 0; i--)
                {
                    if (CCommonFunctions.TryStrToDouble(str.Substring(0, i).Trim(), out val))
                        break;
                }
            }
            return setValue(val);
        }

        public override string ToFormattedString()
        {
            synchronizeField();
            if (Double.IsNaN(_value))
                return "---";

            if (string.IsNullOrWhiteSpace(_format))
                return _value.ToString();

            if (string.IsNullOrWhiteSpace(_measureUnit))
                return string.Format(_format, _value);

            // Format and unit form one pattern. With Format "{0:F2}" and unit "mm", 3.14159
            // becomes "3.14 mm" in a culture that uses a dot.
            return string.Format(_format + " " + _measureUnit, _value);
        }

        public string Format
        {
            get
            {
                return _format;
            }

            set
            {
                _format = CStringGlobalStorage.GetString(value);
            }
        }

    }
}
