using System;
using System.Globalization;
using System.Windows.Data;

namespace ElleVo.IO.Lodestar.ViewModels
{
    /// <summary>
    /// Value converter that scales a double input value,
    /// where the parameter is the scale factor
    /// </summary>
    public class ScaleValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be a string, or the cast throws. A non-numeric one returns the
            // value unscaled. Example: 2.0 with "0.5" gives 1.0. TryParse uses the current
            // culture.
            if (double.TryParse((string)parameter, out double scaleParam))
                return ((double)value) * scaleParam;
            else
                return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
