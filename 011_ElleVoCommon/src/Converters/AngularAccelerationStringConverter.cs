using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ElleVo.Common.Units;

namespace ElleVo.Common.Converters
{
    /// <summary>
    /// Without a format parameter the value keeps its own unit; with one it is first converted to
    /// the display unit and then formatted. Text that does not parse is handed back unchanged.
    /// </summary>
    [ValueConversion(typeof(AngularAcceleration), typeof(string))]
    public class AngularAccelerationStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is AngularAcceleration angularAcceleration)
            {
                if (parameter != null)
                {
                    return angularAcceleration.ToDisplay().ToString((string)parameter);
                }

                return angularAcceleration.ToString();
            }

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return AngularAcceleration.Parse((string)value, culture);
            }
            catch (Exception)
            {
            }

            return value;
        }
    }
}
