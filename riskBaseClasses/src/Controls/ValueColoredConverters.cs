/*
 * Provides three one-way WPF value converters that turn a number into a brush.
 * CDoubleValueColoredConverter flags values above its settable NormalMaxValue. The two Q
 * converters paint anything above 1E-6 red and the rest green: one takes a double, the other a
 * string that is either a plain number or mantissa*10^exponent. Input they cannot read yields
 * DependencyProperty.UnsetValue, so the binding falls back instead of applying a colour.
 */
using System;
using System.Windows.Data;
using telrara.Common;
using System.Windows.Media;
using System.Windows;

namespace rsk.Controls
{
    public class CDoubleValueColoredConverter : IValueConverter
    {
        public double NormalMinValue { get; set; } = double.NaN;
        /// <summary>
        /// NaN means no bound: any comparison with NaN is false, so with no maximum set every
        /// number gets NormalColor.
        /// </summary>
        public double NormalMaxValue { get; set; } = double.NaN;
        public SolidColorBrush LessColor { get; set; } = Brushes.Red;
        public SolidColorBrush MoreColor { get; set; } = Brushes.Red;
        public SolidColorBrush NormalColor { get; set; } = Brushes.Black;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Unboxing to double throws InvalidCastException for any other boxed type,
                // including int, and the catch turns that into UnsetValue; NaN also yields
                // UnsetValue.
                double v = (double)value;
                if (!Double.IsNaN(v))
                {
                    // Strictly greater: with a maximum of 60, the value 60 gets NormalColor (black
                    // by default) and 60.5 gets MoreColor (red by default).
                    if (v > this.NormalMaxValue)
                    {
                        return this.MoreColor;
                    }
                    return this.NormalColor;
                }
            }
            catch (InvalidCastException)
            {
                return DependencyProperty.UnsetValue;
            }

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; a binding that writes back gets NotSupportedException.
            throw new NotSupportedException();
        }
    }

    public class QValueColoredConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Splitting on '*' gives one part for a plain number and two for
                // mantissa*10^exponent; more than one '*', or text that does not parse, yields
                // UnsetValue.
                string[] ss = value.ToString().Split('*');
                if (ss.Length == 1)
                {
                    if (CCommonFunctions.TryStrToDouble(ss[0].ToString(), out double v))
                    {
                        // Threshold is 1E-6 and strictly greater, so 0.000001 itself is green.
                        if (v > 0.000001)
                        {
                            return Brushes.Red;
                        }
                        else
                        {
                            return Brushes.Green;
                        }
                    }
                }
                else if (ss.Length == 2)
                {
                    if (CCommonFunctions.TryStrToDouble(ss[0].ToString(), out double v1))
                    {
                        // "10^" is rewritten to "1E" so the factor can be parsed as scientific
                        // notation; e.g. "2.5*10^-7" gives 2.5 × 1E-7 = 2.5E-7, which is not above
                        // 1E-6 and so is green.
                        if (CCommonFunctions.TryStrToDouble(ss[1].Replace("10^","1E"), out double v2))
                        {
                            double v = v1 * v2;
                            if (v > 0.000001)
                            {
                                return Brushes.Red;
                            }
                            else
                            {
                                return Brushes.Green;
                            }
                        }
                    }
                }
            }
            catch (InvalidCastException)
            {
                return DependencyProperty.UnsetValue;
            }

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class QDoubleValueColoredConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Same unboxing rule and 1E-6 threshold as above, applied to a double directly;
                // NaN yields UnsetValue.
                double v = (double)value;
                if (!Double.IsNaN(v))
                {
                    if (v > 0.000001)
                    {
                        return Brushes.Red;
                    }
                    else
                    {
                        return Brushes.Green;
                    }
                }
            }
            catch (InvalidCastException)
            {
                return DependencyProperty.UnsetValue;
            }

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
