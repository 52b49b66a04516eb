using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace ElleVo.Common.Units
{
    #region Temperature value string converter

    /// <summary>
    /// Converts Temperature type to and from displayable strings.
    /// </summary>
    [ValueConversion(typeof(Temperature), typeof(string))]
    public class TemperatureStringConverter : IValueConverter
    {

        /// <summary>
        /// Converts the value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type to use as the result type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture - not used.</param>
        /// <returns>
        /// A string representation of the value.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything other than a Temperature yields UnsetValue so WPF falls back to the
            // binding's FallbackValue instead of showing text.
            if (value is Temperature)
            {
                // The value is converted to the user's preferred unit before formatting, so the
                // text always shows the display unit, not the stored unit.
                Temperature length = ((Temperature)value).ToUnitType(TemperaturePreferences.DisplayTemperatureUoM);

                // A converter parameter overrides the global display format; it must be a format
                // string or the cast throws.
                if (parameter != null)
                {
                    string format = (string)parameter;
                    return length.ToString(format);
                }

                return length.ToString(TemperaturePreferences.DisplayTemperatureFormat);
            }

            return System.Windows.DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Converts back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The original value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Parsing uses the binding culture, so group and decimal separators follow the
                // culture WPF passes in.
                return Temperature.Parse((string)value, culture);
            }
            catch (Exception)
            {
            }

            // On a parse failure the raw string is returned unchanged, which lets the binding
            // report a conversion error instead of writing a wrong value.
            return value;
        }
    }

    #endregion
}
