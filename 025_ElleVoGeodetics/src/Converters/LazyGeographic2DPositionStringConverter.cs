/*
 * A WPF one-way value converter that formats a LazyGeographic2D as text in the current
 * CoordinatePreferences format. Anything that is not a LazyGeographic2D, including null, yields
 * DependencyProperty.UnsetValue, so the binding uses its fallback. Grid formats the object's
 * Projected2D and Geographic its Geographic2D, each through the matching string converter. Other
 * formats return the input as is, and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ElleVo.Common.Coordinates;
using ElleVo.Geodetics;


namespace ElleVo.Geodetics.Converters
{
    [ValueConversion(typeof(LazyGeographic2D), typeof(string))]
    public class LazyGeographic2DPositionStringConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            LazyGeographic2D w84 = value as LazyGeographic2D;

            if (w84 == null)
                return System.Windows.DependencyProperty.UnsetValue;

            switch (CoordinatePreferences.DefaultCoordinateEntryFormat)
            {
                case CoordinateEntryFormat.Grid:
                    {
                        Projected2DStringConverter conv = new Projected2DStringConverter();
                        return conv.Convert(w84.Projected2D, targetType, parameter, culture);
                    }
                case CoordinateEntryFormat.Geographic:
                    {
                        Geographic2DStringConverter conv = new Geographic2DStringConverter();
                        return conv.Convert(w84.Geographic2D, targetType, parameter, culture);
                    }
                default:
                    return value;
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
