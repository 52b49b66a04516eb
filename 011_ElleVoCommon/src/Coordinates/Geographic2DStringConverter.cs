using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ElleVo.Common.Coordinates
{
    /// <summary>
    /// Shows a Geographic2D as latitude and longitude, or a fixed mask while
    /// SecurityViewModel.HidePosition is set. A string parameter is the format of each angle
    /// (the Latitude/Longitude format tokens); without one the default display format is used.
    /// One-way: nothing is converted back.
    /// </summary>
    [ValueConversion(typeof(Geographic2D), typeof(string))]
    public class Geographic2DStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (SecurityViewModel.HidePosition)
                return "●●●●●●●●, ●●●●●●●●";
            if (value is Geographic2D geo)
            {
                if (parameter is string format)
                    return $"{geo.Lat.ToString(format, culture)} {geo.Lon.ToString(format, culture)}";
                return geo.ToFormattedString();
            }
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
