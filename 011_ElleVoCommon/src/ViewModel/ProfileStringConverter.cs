/*
 * One-way WPF converter that formats a double using the binding's string parameter as the format,
 * defaulting to three decimals; any non-double value becomes an empty string, and ConvertBack
 * returns null.
 */
using System.Windows.Data;
using System;
using System.Globalization;

namespace ElleVo.Common.ViewModel
{
    public class ProfileStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string numericFormat = @"0.000";
            if (parameter is string)
            {
                numericFormat = parameter as string;
            }
            if (value is double)
            {
                double valueAsDouble = (double)value;
                // Formatting uses the current thread culture, not the culture argument.
                return valueAsDouble.ToString(numericFormat);
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
