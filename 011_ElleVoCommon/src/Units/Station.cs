using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// Conversion for distances to and from "Station" and "Kilometre-point" string representations.
    /// </summary>
    /// <remarks>This is a simple class which is meant to be useful for display and prompting in a user interface.</remarks>
    public static class Station
    {
        /// <summary>
        /// Formats a Distance into a Station representation.
        /// </summary>
        /// <param name="distance">Length to format</param>
        /// <param name="decimalPlaces">Number of digits to the right of the decimal to round to, -1 assumes default</param>
        /// <param name="addPrefix">Add prefix caption ie KP or STA</param>
        /// <returns>"127+45.2" if ft or US ft (or "425.231" if less than 3 decimal places), "KP 435.4221" if km</returns>
        public static string Format(Length distance, int decimalPlaces, bool addPrefix)
        {
            // Invalid lengths show dash placeholders shaped like a real value of that unit instead
            // of a number.
            if (distance.IsInvalid)
            {
                StringBuilder delims;
                if (distance.Units == LengthUnit.UsSurveyFoot || distance.Units == LengthUnit.Foot || distance.Units == LengthUnit.Unknown)
                {
                    delims = new StringBuilder();
                    if (addPrefix) delims.Append("STA ");
                    delims.Append("-+--");
                }
                else if (distance.Units == LengthUnit.Kilometre)
                {
                    delims = new StringBuilder();
                    if (addPrefix) delims.Append("KP ");
                    delims.Append("--");
                }
                else
                {
                    delims = new StringBuilder("--");
                }

                // The placeholder has no braces, so string.Format returns it unchanged.
                return string.Format(delims.ToString());
            }

            // Valid lengths with unknown units are shown as kilometre points, while invalid ones
            // above use the station placeholder.
            if (distance.Units == LengthUnit.Unknown)
                distance = distance.ToUnitType(LengthUnit.Kilometre);

            switch (distance.Units)
            {
                case LengthUnit.Metre:
                    {
                        // Metres default to 2 decimal places. Math.Round throws
                        // ArgumentOutOfRangeException above 15.
                        if (decimalPlaces < 0)
                            decimalPlaces = 2;

                        // Rounding happens before the split, so a value just below a boundary
                        // carries into the next kilometre. For example, 999.999 at 2 places gives
                        // "1+000.00".
                        var mtr = Math.Round(distance.Value, decimalPlaces);
                        // Truncate rounds toward zero, so negative values give a negative or zero
                        // kilometre part.
                        var kms = Math.Truncate(mtr / 1000);
                        var md = mtr - (kms * 1000);
                        var delims = new StringBuilder();
                        if (addPrefix)
                            delims.Append("STA ");
                        // The braces are closed further down after the decimal zeros are appended.
                        // For example, 12345.678 m at 2 places gives "{0:0}+{1:000.00}", shown as
                        // "12+345.68".
                        delims.Append("{0:0}+{1:000");
                        // Between -1000 and 0 the kilometre part is 0, so the sign goes into the
                        // separator. For example, -123.4 m gives "0-123.40".
                        if (kms == 0 && mtr < 0) // handle special case where user wants "-0+123
                            delims = delims.Replace('+', '-');

                        if (decimalPlaces > 0)
                            delims.Append(".0");
                        for (var i = 1; i < decimalPlaces; i++)
                            delims.Append("0");
                        delims.Append("}");
                        // The remainder is passed as an absolute value because the sign is already
                        // carried by the kilometre part or the separator. For example, -1234.5 m
                        // gives "-1+234.50".
                        return string.Format(delims.ToString(), kms, Math.Abs(md));
                    }
                case LengthUnit.Foot:
                case LengthUnit.UsSurveyFoot:
                    {
                        // Feet default to 1 decimal place.
                        if (decimalPlaces < 0)
                            decimalPlaces = 1;

                        var ft = Math.Round(distance.Value, decimalPlaces);
                        // A station is 100 feet. For example, 12745.2 ft splits into 127 and 45.2,
                        // shown as "127+45.2".
                        var kft = Math.Truncate(ft / 100);
                        var fd = ft - (kft * 100);
                        var builder = new StringBuilder();
                        if (addPrefix) builder.Append("STA ");
                        builder.Append("{0:0}+{1:00");
                        // Between -100 and 0 the leading part is 0, so the separator carries the
                        // sign. For example, -12.34 ft at 2 places gives "0-12.34".
                        if (kft == 0 && ft < 0) // handle special case where user wants "-0+12.34"
                            builder = builder.Replace('+', '-');

                        if (decimalPlaces > 0)
                            builder.Append(".0");
                        for (var i = 1; i < decimalPlaces; i++)
                            builder.Append("0");
                        builder.Append("}");
                        return string.Format(builder.ToString(), kft, Math.Abs(fd));
                    }
                case LengthUnit.Kilometre:
                    {
                        // Kilometres default to 5 decimal places, and the value is not split into
                        // parts.
                        if (decimalPlaces < 0)
                            decimalPlaces = 5;

                        var builder = new StringBuilder();
                        if (addPrefix) builder.Append("KP ");
                        builder.Append("{0:0");
                        if (decimalPlaces > 0)
                            builder.Append(".0");
                        for (var i = 1; i < decimalPlaces; i++)
                            builder.Append("0");
                        builder.Append("}");
                        // The Length itself is the format argument, so the digit pattern reaches
                        // it only through its own formatting.
                        return string.Format(builder.ToString(), distance);
                    }
                default:
                    // Other units fall back to Length's own text with no prefix.
                    return distance.ToString();
            }
        }

        /// <summary>
        /// Formats a Distance into a Station representation.
        /// </summary>
        /// <param name="distance">Length to format</param>
        /// <param name="decimalPlaces">Number of digits to the right of the decimal to round to, -1 assumes default</param>
        /// <returns>"127+45.2" if ft or US ft (or "425.231" if less than 3 decimal places), "KP 435.4221" if km</returns>
        public static string Format(Length distance, int decimalPlaces = -1)
        {
            return Format(distance, decimalPlaces, true);
        }

        /// <summary>
        /// Formats a Distance into a Station representation using a format string.
        /// </summary>
        /// <param name="distance">Length to format</param>
        /// <param name="format">Format string; the zeros after the decimal point give the decimal places, an 'I' adds the prefix</param>
        /// <returns>The formatted station</returns>
        public static string Format(Length distance, string format)
        {
            // Only the zeros directly after the first '.' count. For example, "0.000I" gives 3
            // places and a prefix. A format with no '.' gives 0 places, not the default, and a
            // null format throws.
            var x = format.IndexOf('.');            
            var decimalPlaces = 0;
            if (x >= 0)
            {
                while (++x < format.Length && format[x] == '0')
                    decimalPlaces++;
            }

            // An 'I' anywhere in the format, in either case, turns the prefix on.
            var addPrefix = format.ToUpper().Contains('I');
            return Format(distance, decimalPlaces, addPrefix);
        }

        /// <summary>
        /// Try to parse a string that is formatted as a station
        /// </summary>
        /// <param name="inStr">Station string ie 128+42.1 or 42.1, UsFt are assumed and any other symbols are dropped</param>
        /// <param name="distance">out parameter</param>
        /// <returns>True if the station was parsed</returns>
        public static bool TryParse(string inStr, out Length distance)
        {
            // A null input throws here, and an empty one fails.
            if (inStr.Length > 0)
            {
                inStr = inStr.ToLower(); //all variations of ft or km will confound tryParses because they parse on individual characters
                inStr = inStr.Replace("sta", " ").Replace("kp", " ");
                var split = inStr.Split('+');
                var s = inStr.ToLowerInvariant(); //all variations of ft or km will confound tryParses because they parse on individual characters
                var units = Length.Projected2DUnitOfMeasureCode;
                // Any 'f' in the text selects US survey feet; all other input is read as
                // kilometres.
                if (s.Contains('f'))
                    units = LengthUnit.UsSurveyFoot;
                else
                    units = LengthUnit.Kilometre;
                StringBuilder overallDistance = null;
                var distStr = string.Empty;
                // More than one '+' leaves the text empty, so the parse fails.
                if (split.Length == 1) distStr = split[0];
                else if (split.Length == 2) distStr = split[1];

                overallDistance = new StringBuilder(distStr);
                // Unit letters become spaces, which double.TryParse accepts around a number.
                // Parsing uses the current culture.
                overallDistance.Replace('k', ' ');
                overallDistance.Replace('m', ' ');
                overallDistance.Replace('t', ' ');
                overallDistance.Replace('f', ' ');
                overallDistance.Replace('u', ' ');
                overallDistance.Replace('s', ' ');
                if (split.Length == 1)
                {
                    if (double.TryParse(overallDistance.ToString(), out double xDistance))
                    {
                        if (units == LengthUnit.UsSurveyFoot)
                        {
                            // A single feet number is read as station units of 100 feet. For
                            // example, "127.452ft" gives 12745.2.
                            distance = new Length(xDistance * 100, units);
                        }
                        else
                        {
                            distance = new Length(xDistance, units);
                        }

                        return true;
                    }
                }
                else if (split.Length == 2)
                {
                    // The leading part is parsed as typed apart from the STA or KP prefix, so a
                    // unit suffix is accepted only after the '+'.
                    if (double.TryParse(split[0], out double x) && double.TryParse(overallDistance.ToString(), out double y))
                    {
                        if (units == LengthUnit.UsSurveyFoot)
                        {
                            // For feet, the leading part counts hundreds. For example, "127+45.2
                            // ft" gives 127 * 100 + 45.2 = 12745.2.
                            distance = new Length(x * 100 + y, units);
                        }
                        else
                        {
                            distance = new Length(x + (y / 1000), units);
                        }

                        return true;
                    }
                }
            }

            // On failure the out value is still assigned, with a zero length.
            distance = new Length(0);
            return false;
        }

        /// <summary>
        /// Parses a string that is formatted as a station
        /// </summary>
        /// <param name="inStr">Station string ie 128+42.1 or 42.1, UsFt are assumed and any other symbols are dropped</param>
        /// <returns>The parsed distance</returns>
        public static Length Parse(string inStr)
        {
            Length length;
            if (TryParse(inStr, out length))
            {
                return length;
            }

            // Any input that TryParse rejects throws ArgumentException with no message.
            throw new ArgumentException();
        }
    }

    /// <summary>
    /// Converter for converting distances to and from "Station" and "Kilometre-point" string representations.
    /// </summary>
    /// <remarks>
    /// This is a simple class which is meant to be useful for display and prompting in a user interface.  It should not be used
    /// where lables are generally mission-critical (ie on a chart*) because string comparison is not a precise way of establishing 
    /// location.  For example, if generalization of a dataset changes the overall length, or 2 documents use (for instance) a north
    /// or south location as the origin, this routine will not work as expected.
    /// </remarks>
    [ValueConversion(typeof(Length), typeof(string))]
    public class StationStringConverter : IValueConverter
    {
        /// <summary>
        /// Converts a Distance to Station representation.
        /// </summary>
        /// <param name="value"> The distance converted to a string.</param>
        /// <param name="targetType"> The target type. This value is currently ignored.</param>
        /// <param name="parameter"> The number of decimal places.</param>
        /// <param name="culture"> The culture. This value is currently ignored.</param>
        /// <returns>"127+45.2" if ft or US ft (or "425.231" if less than 3 decimal places), "KP 435.4221" if km</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Length)
            {
                var distance = (Length)value;
                if (parameter != null)
                {
                    // The parameter may be a boxed int or a numeric string from XAML.
                    var decPlaces = System.Convert.ToInt32(parameter);
                    return Station.Format(distance, decPlaces);
                }
                return Station.Format(distance);
            }
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Converts a Station into a distance.
        /// </summary>
        /// <param name="value">The station string, eg "32+42.1 or 32.1".</param>
        /// <param name="targetType">The target type. This value is currently ignored.</param>
        /// <param name="parameter">A format string.</param>
        /// <param name="culture">The culture. This value is currently ignored.</param>
        /// <returns>A new distance object with the value displayed in value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A non-string value becomes null, which throws inside TryParse. That exception is
                // caught here, and the original value is returned.
                return Station.Parse(value as string);
            }
            catch
            {
            }

            return value;
        }
    }
}
