namespace ElleVo.Common.Units
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Convert density to string
    /// </summary>
    [ValueConversion(typeof(Density), typeof(string))]
    public class DensityStringConverter : IValueConverter
    {
        /// <summary>
        /// Converts the density to a string
        /// </summary>
        /// <returns>Density parse to string in the selected as Default units</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a Density, including null, yields UnsetValue so the binding
            // falls back to its fallback or default value.
            if (value is Density density)
            {
                Density result = density.ToUnitType(DensityPreferences.DisplayDensityUoM);
                // A converter parameter takes precedence over the global display format, letting a
                // single binding show different precision.
                if (parameter != null) // override format if defined
                {
                    // The cast throws if the binding passes a non-string parameter.
                    string format = (string)parameter;
                    return result.ToString(format);
                }

                return result.ToString(DensityPreferences.DisplayDensityFormat);
            }

            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Converts the density back from a string
        /// </summary>
        /// <returns>Density parsed from the string</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Parsing uses the binding culture, so separators follow the UI language rather than
            // the current thread culture.
            try
            {
                var result = Density.Parse((string)value, culture);
                return result;
            }
            catch (Exception)
            {
                // do not apply the changes if the parse fails
            }

            // Returning the original string leaves the source unchanged because it is not a
            // Density.
            return value;
        }
    }
}
