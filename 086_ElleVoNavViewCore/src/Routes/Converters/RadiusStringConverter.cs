/*
 * Converts a Length to radius display text, and text back to a Length, using the projected 2D form
 * of the value in both directions.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Routes.Converters
{
    [ValueConversion(typeof(Length), typeof(string))]
    public class RadiusStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a Length yields UnsetValue, so the binding shows no text from
            // this converter.
            if (value is Length)
            {
                var absLength = ((Length)value);
                var length = absLength.ToProjected2D();

                // Empty and invalid lengths show as blank text. A non-null parameter is cast to a
                // format string, so any other parameter type throws here.
                if (length == Length.Empty || length.IsInvalid)
                    return string.Empty;

                if (parameter != null)
                {
                    string format = (string)parameter;

                    return length.ToString(format);
                }

                return length.ToString(Length.DisplayDistanceFormat);
            }

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Parses with the current culture, not the culture argument, and uses the
                // projected 2D unit by default. Any failure, including a non-string value, yields
                // UnsetValue.
                var length = Length.Parse((string)value, CultureInfo.CurrentCulture, Length.Projected2DUnitOfMeasureCode);

                // Zero and negative radii come back as Length.Invalid, which Convert then shows as
                // blank.
                if (length.Value <= 0)
                    return Length.Invalid;

                return length;
            }
            catch (Exception)
            {
                return DependencyProperty.UnsetValue;
            }
        }
    }
}
