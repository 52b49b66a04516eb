using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ElleVo.Common.Time;

namespace ElleVo.Common.Converters
{
    /// <summary>
    /// Shows a time in the kind the user selected (DateTimePreferences.DateTimeKindDisplay, UTC or
    /// local) and the user's date-time format, or in the format given as parameter. Text typed back
    /// is read in that same kind and returned as UTC, the kind the program keeps its times in; text
    /// that does not parse is handed back unchanged.
    /// </summary>
    [ValueConversion(typeof(DateTime), typeof(string))]
    public class DateTimeToSelectedKindConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime dateTime)
            {
                if (parameter is string format)
                {
                    return dateTime.ToKindUtc().ToDisplayKind().ToString(format, CultureInfo.InvariantCulture);
                }

                return dateTime.ToDateTimeUserString();
            }

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string text)
            {
                var format = parameter as string ?? DateTimePreferences.DisplayDateTimeFormat;
                if (DateTime.TryParseExact(text.Trim(), format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed)
                    || DateTime.TryParse(text, culture ?? CultureInfo.CurrentCulture, DateTimeStyles.None, out parsed))
                {
                    return DateTimePreferences.DateTimeKindDisplay == DateTimeKind.Local
                        ? DateTime.SpecifyKind(parsed, DateTimeKind.Local).ToUniversalTime()
                        : DateTime.SpecifyKind(parsed, DateTimeKind.Utc);
                }
            }

            return value;
        }
    }
}
