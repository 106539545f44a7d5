/*
 * Converts a bound value for display into the text LocalizerBus.getL returns for its ToString
 * form, and passes null through as null. Converting back returns the input unchanged and does not
 * reverse the lookup.
 */
using telrara.Buses;
using System;
using System.Globalization;
using System.Windows.Data;

namespace telrara.Controls.PropertyEditors
{
    public class DoorChartTypesConverter : System.Windows.Data.IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            return LocalizerBus.getL(value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

    }
}
