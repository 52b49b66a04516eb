using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ElleVo.Common.Units;

namespace ElleVo.Common.Coordinates
{
    /// <summary>
    /// Shows a Projected2D as easting and northing in the projected 2D unit, or a fixed mask while
    /// SecurityViewModel.HidePosition is set. A string parameter is the Length format of each
    /// value; without one Length.DisplayDistanceFormat is used. One-way: nothing is converted
    /// back.
    /// </summary>
    [ValueConversion(typeof(Projected2D), typeof(string))]
    public class Projected2DStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (SecurityViewModel.HidePosition)
                return "●●●●●●●●, ●●●●●●●●";
            if (value is Projected2D proj)
            {
                var format = parameter as string ?? Length.DisplayDistanceFormat;
                return $"E {proj.Easting.ToProjected2D().ToString(format, culture)}, N {proj.Northing.ToProjected2D().ToString(format, culture)}";
            }
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
