/*
 * WPF value converter between LinearAcceleration and text. Convert formats through ToDisplay()
 * using the binding parameter as a format string, or calls plain ToString() when there is no
 * parameter. Any other input yields DependencyProperty.UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
namespace ElleVo.Common.Units
{
    [ValueConversion(typeof(LinearAcceleration), typeof(string))]
    public class LinearAccelerationStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is LinearAcceleration linearAcceleration)
            {
                if (parameter != null)
                {
                    var format = (string)parameter;
                    return linearAcceleration.ToDisplay().ToString(format);
                }
                return linearAcceleration.ToString();
            }

            return DependencyProperty.UnsetValue;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Parses with the binding's culture; if the cast or the parse throws, the original
            // value is passed back unchanged.
            try { return LinearAcceleration.Parse((string)value, culture); }
            catch (Exception)
            {
            }
            return value;
        }
    }
}
