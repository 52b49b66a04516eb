using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ElleVo.Common.Time;

namespace ElleVo.Common.Converters
{
    /// <summary>
    /// Shows a duration (an age or a time offset) in seconds with its unit, e.g. "0.250 s"; an
    /// integer parameter gives the number of decimals (3 without one). Text typed back may carry
    /// another unit ("250 ms", "2 min"); text that does not parse is handed back unchanged.
    /// </summary>
    [ValueConversion(typeof(TimeSpan), typeof(string))]
    public class TimeSpanAgeConverter : IValueConverter
    {
        private const int DefaultDecimals = 3;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TimeSpan age)
            {
                var decimals = DefaultDecimals;
                if (parameter != null && !int.TryParse(parameter.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out decimals))
                {
                    decimals = DefaultDecimals;
                }

                return age.ToAgeSecondsString(decimals);
            }

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as string).ParseStringToTimeSpan() ?? value;
        }
    }
}
