using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ElleVo.Common.Units;

namespace ElleVo.Common.Converters
{
    /// <summary>
    /// Formats a Longitude as it is, with no unit conversion. An optional parameter gives the format
    /// string; without one the type's default ToString is used. Text that does not parse is handed
    /// back unchanged.
    /// </summary>
    [ValueConversion(typeof(Longitude), typeof(string))]
    public class LongitudeStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Longitude item)
            {
                if (parameter != null)
                {
                    return item.ToString((string)parameter);
                }

                return item.ToString();
            }

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return Longitude.Parse((string)value, culture);
            }
            catch (Exception)
            {
            }

            return value;
        }
    }
}
