/*
 * A WPF one-way value converter that formats a Geographic2D as text in the format
 * CoordinatePreferences currently names. The preference is read on each call, so a change takes
 * effect at the next binding update. Grid projects the position and delegates to
 * Projected2DStringConverter. Geographic delegates to Geographic2DStringConverter, and any other
 * format returns the input unchanged.
 */
using System;
using System.Globalization;
using ElleVo.Common.Coordinates;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.Geodetics.Converters
{
    [System.Windows.Data.ValueConversion(typeof(Geographic2D), typeof(string))]
    public class Geographic2DPositionStringConverter : System.Windows.Data.IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                Geographic2D geo = value as Geographic2D;
                switch (CoordinatePreferences.DefaultCoordinateEntryFormat)
                {
                    case CoordinateEntryFormat.Grid:
                        {
                            // The grid text is built from the result of the ToProjected2D
                            // extension.
                            Projected2D proj = geo.ToProjected2D();
                            var projConvert = new Projected2DStringConverter();
                            return projConvert.Convert(proj, targetType, parameter, culture);
                        }
                    case CoordinateEntryFormat.Geographic:
                        {
                            var geoConvert = new Geographic2DStringConverter();
                            return geoConvert.Convert(value, targetType, parameter, culture);
                        }
                    default:
                        return value;
                }

            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // ConvertBack throws, so bindings using this converter cannot write back.
                throw new NotImplementedException();
            }
        }
}
