/*
 * Converts times between seconds and the display unit chosen by the IsTimeInMinutes flag, which is
 * read again on every call. The TimeUnit value picks the matching entry in both the name array and
 * the factor array.
 */
using telrara.Utils;
using telrara.Buses;
using System;
using System.Windows.Controls;

namespace rsk.Objects.Properties.ConvertibleUnits
{
    /// <summary>
    /// Класс единиц измерения времени
    /// </summary>

    public class CTimeUnitOfMeasurement
    {
        private static string[] _units = { "MeasureUnitSeconds", "MeasureUnitMinutes" };
        private static double[] _coeff_units = { 1.0, 1 / 60.0 };

        private static int UnitIndex
        {
            get
            {
                return ConfigBus.getParameter<Boolean>("IsTimeInMinutes",false) ? (int)ConstsTurnedWith2020.TimeUnit.Minutes
                                                      : (int)ConstsTurnedWith2020.TimeUnit.Seconds;
            }
        }

        // получить секунды
        public static double AutoToSeconds(double val)
        {
            // Divides by the factor, so 2 in minutes mode gives 2 / (1/60) = 120 seconds, while
            // seconds mode returns the value unchanged.
            return val * 1.0 / _coeff_units[UnitIndex];
        }

        // конвертация секунд в выбранный формат
        public static double GetValue(double val)
        {
            int index = UnitIndex;
            double value = val * _coeff_units[index];
            // Seconds are rounded to whole numbers and minutes keep their fractions. Math.Round
            // rounds halves to even, so 2.5 s shows as 2, while 90 s in minutes mode is 1.5.
            if (index == (int)ConstsTurnedWith2020.TimeUnit.Seconds)
                value = Math.Round(value);
            return value;
        }

        // получить единицу измерения для текущего значения UnitIndex
        public static string GetUnitName()
        {
            return _units[UnitIndex];
        }
    }
}
