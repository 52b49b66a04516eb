/*
 * Lets WPF bindings show a Conductivity as text in the preferred display unit, and turns edited
 * text back into a Conductivity.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ElleVo.Common.Units
{
    [ValueConversion(typeof(Conductivity), typeof(string))]
    public class ConductivityStringConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Conductivity)
            {
                // The value is converted to the display unit first, so the format parameter or the
                // preference pattern controls only the layout, not the unit.
                Conductivity temp = ((Conductivity)value).ToUnitType(ConductivityPreferences.DisplayConductivityUoM);
                if (parameter != null)
                {
                    string format = (string)parameter;
                    return temp.ToString(format);
                }
                return temp.ToString(ConductivityPreferences.DisplayConductivityFormat);
            }
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Non-string input or unparsable text throws here, and the catch then hands the
                // input back unchanged.
                return Conductivity.Parse((string)value, culture);
            }
            catch (Exception)
            {
            }
            return value;
        }
    }
}
