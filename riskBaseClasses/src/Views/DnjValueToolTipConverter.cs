/*
 * Chooses the tooltip of the Dnj cell with the same test as DnjValueColoredConverter, so black
 * cells show the plain Dnj label and blue cells show a note about the scenario settings.
 */
using rsk.Objects;
using System;
using System.Windows;
using System.Windows.Data;

namespace rsk.Views
{
    public class DnjValueToolTipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var scenariRoom = value as IScenarioRoom;
                IRoom room = scenariRoom?.LinkedRoom;
                if (room != null)
                {
                    if (!room.DCalc || scenariRoom.DevicesWorkPosiibility == room.D_BaseCacl())
                        return "Dnj";
                }
                return "Расчет выполняется с учетом свойств сценария \"Учитывать СОУЭ\" и \"Учитывать АУПТ\" в соответствии с п.42 методики";
            }
            catch
            {
            }
                // If reading the objects throws, UnsetValue makes the binding fall back to the
                // property's default, which is no tooltip.
                return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
