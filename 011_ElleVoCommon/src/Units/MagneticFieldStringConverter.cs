using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// MagneticField Type String Converter for display of values
    /// </summary>
    [ValueConversion(typeof(MagneticField), typeof(string))]
    public class MagneticFieldStringConverter : IValueConverter
    {
        /// <summary>
        /// Convert from MagneticField to string
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is MagneticField)
            {
                // The value is converted to the display unit before formatting, so the text always
                // shows DisplayUoM whatever unit the field was stored in.
                var converted = ((MagneticField)value).ToUnitType(MagneticField.DisplayUoM);

                // A binding ConverterParameter, if given, must be a format string and overrides
                // DisplayFormat; a non-string parameter throws here.
                if (parameter != null)
                {
                    var formatString = (string)parameter;
                    return converted.ToString(formatString);
                }

                return converted.ToString(MagneticField.DisplayFormat);
            }

            // DONT USE null because will cause dependency property values to be overwitten by default for the given control
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Convert from string to MagneticField
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any parse failure is swallowed so the binding receives the original text back
            // instead of an exception.
            try
            {
                // A null or non-string value throws and falls through to the catch.
                return MagneticField.Parse((String)value, culture);
            }
            catch (Exception)
            {
                // Bubbling out here results in app thinking the user entered bad data which causes deep clone to be used up the levels and this is just not meant to happen here.
            }

            // dont throw if new stanards version has different units or bad data
            return value;
        }
    }
}
