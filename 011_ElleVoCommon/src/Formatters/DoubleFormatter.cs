namespace ElleVo.Common.Formatters
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Class to handle format of doubles.
    /// </summary>
    public class DoubleFormatter : IFormatProvider, ICustomFormatter
    {
        private CultureInfo enUsCulture = CultureInfo.GetCultureInfo("en-US");

        /// <summary>
        /// Formats the specified format.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="arg">The argument.</param>
        /// <param name="formatProvider">The format provider.</param>
        /// <returns>Double as string.</returns>
        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (arg is double)
            {
                if (string.IsNullOrEmpty(format))
                {
                    // Without a format, doubles get two decimals in the current culture. For
                    // example, 3.14159 gives "3.14" under en-US.
                    return string.Format(CultureInfo.CurrentCulture, "{0:0.00}", arg);
                }
                else
                {
                    // An explicit format also uses CurrentCulture, not the passed provider.
                    return ((double)arg).ToString(format, CultureInfo.CurrentCulture);
                }
            }
            else if (arg is IFormattable)
            {
                return ((IFormattable)arg).ToString(format, formatProvider);
            }
            else
            {
                // Null arguments yield an empty string.
                return arg == null ? string.Empty : arg.ToString();
            }
        }

        /// <summary>
        /// Get Formatter.
        /// </summary>
        /// <param name="formatType">Type of the format.</param>
        /// <returns>CustomFormatter or null.</returns>
        public object GetFormat(Type formatType)
        {
            // Returning this only for ICustomFormatter makes string.Format send each argument to
            // Format. Null for other types leaves them to default formatting.
            if (formatType == typeof(ICustomFormatter))
            {
                return this;
            }

            return null;
        }
    }
}
