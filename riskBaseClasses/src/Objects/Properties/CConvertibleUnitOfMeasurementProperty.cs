using System;
using System.Collections.Generic;
using rsk.Objects.Properties.ConvertibleUnits;
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects
{
    /// <summary>
    /// A time stored in seconds and shown in the unit the settings choose (seconds or minutes).
    /// ToFormattedStringSpecific, when set, gives the shown text instead.
    /// </summary>
    public class CConvertibleUnitOfMeasurementProperty : CDoubleProperty
    {
        public CConvertibleUnitOfMeasurementProperty(string name, IObject linkedObject, string fieldName)
            : base(name, linkedObject, fieldName)
        {
        }

        /// <summary>
        /// The largest normal value, in seconds; the editor marks larger ones. NaN for none.
        /// </summary>
        public double NormalMaxValueSeconds { get; set; } = double.NaN;

        public Func<string> ToFormattedStringSpecific { get; set; }

        public override string ToFormattedString()
        {
            if (ToFormattedStringSpecific != null)
                return ToFormattedStringSpecific();
            synchronizeField();
            if (double.IsNaN(_value))
                return "---";
            double value = CTimeUnitOfMeasurement.GetValue(_value);
            string text = string.IsNullOrWhiteSpace(_format) ? value.ToString() : string.Format(_format, value);
            return text + " " + LocalizerBus.getL(CTimeUnitOfMeasurement.GetUnitName());
        }
    }

    /// <summary>
    /// A list of times stored in seconds and shown in the unit the settings choose.
    /// </summary>
    public class CConvertibleUnitOfMeasurementListProperty : CListProperty<double>
    {
        public CConvertibleUnitOfMeasurementListProperty(string name, IObject linkedObject, string fieldName)
            : base(name, linkedObject, fieldName)
        {
        }

        public string Format { get; set; }

        public List<double> GetValueInMeasureUnit()
        {
            synchronizeField();
            return _value == null ? new List<double>() : _value.ConvertAll(CTimeUnitOfMeasurement.GetValue);
        }

        public override string ToFormattedString()
        {
            List<string> values = GetValueInMeasureUnit().ConvertAll(v => string.IsNullOrWhiteSpace(Format) ? v.ToString() : string.Format(Format, v));
            return string.Join("; ", values) + " " + LocalizerBus.getL(CTimeUnitOfMeasurement.GetUnitName());
        }
    }

    /// <summary>
    /// A point given by its X, Y and Z coordinates.
    /// </summary>
    public class CDoubleCoordinates3DProperty : CListProperty<double>
    {
        public CDoubleCoordinates3DProperty(string name, IObject linkedObject, string fieldName)
            : base(name, linkedObject, fieldName)
        {
        }

        public override string ToFormattedString()
        {
            synchronizeField();
            return _value == null ? string.Empty : "(" + string.Join("; ", _value) + ")";
        }
    }
}
