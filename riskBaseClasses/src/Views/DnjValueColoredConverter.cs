/*
 * Chooses the text colour of the Dnj cell from the scenario room bound to it. The text is black
 * when the room does not compute D or DevicesWorkPosiibility equals D_BaseCacl, and blue
 * otherwise; an exception gives no value.
 */
using rsk.Objects;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace rsk.Views
{
    public class DnjValueColoredConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var scenarioRoom = value as IScenarioRoom;
                IRoom room = scenarioRoom?.LinkedRoom;
                if (room != null)
                {
                    if (!room.DCalc || scenarioRoom.DevicesWorkPosiibility == room.D_BaseCacl())
                        return Brushes.Black;
                }
                // A value that is not a scenario room with a linked room also ends up blue.
                return Brushes.Blue;
            }
            catch
            {
            }
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
