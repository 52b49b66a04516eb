namespace ElleVo.Common.Units
{
    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Shared parsing and formatting of latitudes and longitudes: an angle in decimal degrees
    /// with a hemisphere letter (N/S or E/W) in place of the sign.
    /// </summary>
    internal static class GeographicAngle
    {
        private static readonly Regex Whitespace = new Regex(@"\s+", RegexOptions.Compiled);

        /// <summary>
        /// Parses text such as "12.5", "-12 30.5", "12° 30' 15.2\" S", "N 12°30.5'" or "W,122,30.5"
        /// into signed decimal degrees. A hemisphere letter at the start or the end sets the sign:
        /// <paramref name="negativeLetter"/> gives a negative value, <paramref name="positiveLetter"/>
        /// a positive one. The rest is read by the <see cref="Angle"/> degree parser (decimal
        /// degrees, degrees and decimal minutes, degrees minutes seconds, or packed dddmmss).
        /// </summary>
        /// <exception cref="ArgumentException">The text cannot be read.</exception>
        public static double ParseDecimalDegrees(string text, CultureInfo culture, char positiveLetter, char negativeLetter)
        {
            if (culture == null)
                culture = CultureInfo.CurrentCulture;

            // Blank text gives zero, as the Angle parser does.
            if (string.IsNullOrWhiteSpace(text))
                return 0.0;

            var s = text.Trim();
            int hemisphereSign = 0;

            if (s.Length > 0)
            {
                var first = char.ToUpperInvariant(s[0]);
                var last = char.ToUpperInvariant(s[s.Length - 1]);
                if (first == positiveLetter || first == negativeLetter)
                {
                    hemisphereSign = first == negativeLetter ? -1 : 1;
                    s = s.Substring(1);
                }
                else if (last == positiveLetter || last == negativeLetter)
                {
                    hemisphereSign = last == negativeLetter ? -1 : 1;
                    s = s.Substring(0, s.Length - 1);
                }
            }

            // Separators that stood between the hemisphere letter and the number ("N,12", "12 N")
            // are dropped.
            s = s.Trim().Trim(',', ';').Trim();

            // Comma-delimited fields ("12°,30.5'") become space-delimited when the comma is not the
            // culture's decimal separator.
            if (culture.NumberFormat.NumberDecimalSeparator != ",")
                s = s.Replace(',', ' ');

            // The Angle parser splits on single spaces, so runs of whitespace are collapsed, and
            // marks followed by a space are closed up so "12° 30'" gives two fields.
            s = s.Replace("° ", "°").Replace("' ", "'").Replace("\" ", "\"");
            s = Whitespace.Replace(s.Trim(), " ");

            if (s.Length == 0)
                throw new ArgumentException("Invalid geographic angle format", nameof(text));

            var degrees = new Angle(s, culture, AngleUnit.DEG).DecimalDegrees;

            if (hemisphereSign < 0)
                return -Math.Abs(degrees);
            if (hemisphereSign > 0)
                return Math.Abs(degrees);
            return degrees;
        }

        /// <summary>
        /// Formats signed decimal degrees with the <see cref="Angle"/> d/m/s tokens. An 'i' in the
        /// format is the hemisphere indicator: the magnitude is printed and 'i' is replaced with
        /// <paramref name="positiveLetter"/> or <paramref name="negativeLetter"/>. Without 'i' the
        /// value is printed with its sign.
        /// </summary>
        public static string Format(double decimalDegrees, string format, IFormatProvider formatProvider, string defaultFormat, char positiveLetter, char negativeLetter)
        {
            var culture = formatProvider as CultureInfo ?? CultureInfo.CurrentCulture;

            if (string.IsNullOrEmpty(format) || string.Compare(format, "g", true, CultureInfo.InvariantCulture) == 0)
                format = defaultFormat;
            if (string.IsNullOrEmpty(format))
                format = Angle.DefaultDisplayFormat;

            if (double.IsNaN(decimalDegrees) || double.IsInfinity(decimalDegrees))
                return Angle.FormatAngleString(format, culture, decimalDegrees, false);

            var useIndicator = format.IndexOf('i') >= 0 || format.IndexOf('I') >= 0;
            if (!useIndicator)
                return Angle.FormatAngleString(format, culture, decimalDegrees, false);

            // The indicator letter is not a d/m/s token, so it passes through the formatter as the
            // literal "I" and is swapped for the hemisphere letter afterwards.
            var text = Angle.FormatAngleString(format.Replace('I', 'i'), culture, decimalDegrees, true);
            var letter = decimalDegrees < 0 ? negativeLetter : positiveLetter;
            return text.Replace('I', letter);
        }
    }
}
