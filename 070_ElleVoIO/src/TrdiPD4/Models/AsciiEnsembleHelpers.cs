/*
 * Static extension helpers that turn the fields of a space-split ASCII ensemble line into numbers
 * and unit values. The enum-typed overloads cast the field to its integer index and pass it to the
 * index-based parsers. Those parsers read with NumberStyles.Any and the invariant culture, so a
 * '.' decimal point parses the same under any locale. The value -32768 marks a missing reading:
 * the Parse methods return Speed.Invalid or Angle.Invalid for it, and the nullable parsers return
 * null. IsDataRow is the test every section Parse method uses to decide whether the next stacked
 * line still belongs to the current section.
 */
using ElleVo.Common;
using ElleVo.Common.Units;
using System.Globalization;

namespace ElleVo.IO.TrdiPD4.Models
{
    internal static class AsciiEnsembleHelpers
    {
        public static double DegreesFromThousandthsOfSeconds(double value)
        {
            // Input is in thousandths of an arc second, so 3,600,000 becomes 1 degree and
            // 1,800,000 becomes 0.5 degrees.
            var degrees = (double) value / 1000.0 / 3600.0;

            return degrees;
        }

        public static Latitude LatitudeFromThoustandsOfSecond(this double value)
        {
            return Latitude.FromDegrees(DegreesFromThousandthsOfSeconds(value));
        }

        public static Longitude LongitudeFromThousanthsOfSecond(this double value)
        {
            return Longitude.FromDegrees(DegreesFromThousandthsOfSeconds(value));
        }
        
        public static double GetDouble(this string[] split, Flag6 field)
        {
            return split.GetDouble((int) field);
        }

        public static double GetDouble(this string[] split, Flag8ExternalNavigationFields field)
        {
            return split.GetDouble((int) field);
        }

        public static int GetInt(this string[] split, Flag8ExternalNavigationFields field)
        {
            return split.GetInt((int) field);
        }

        public static int GetInt(this string[] split, Flag6 field)
        {
            return split.GetInt((int) field);
        }

        /// <summary>
        /// Throws if fieldNum is past the end of the array or if the text is not numeric; there is
        /// no fallback value.
        /// </summary>
        public static double GetDouble(this string[] split, int fieldNum)
        {
            return double.Parse(split[fieldNum], NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        public static int GetInt(this string[] split, int fieldNum)
        {
            return int.Parse(split[fieldNum], NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        public static short GetShort(this string[] split, int fieldNum)
        {
            return short.Parse(split[fieldNum], NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        public static byte GetByte(this string[] split, int fieldNum)
        {
            return byte.Parse(split[fieldNum], NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        public static string GetString(this string[] split, int fieldNum)
        {
            return split[fieldNum];
        }

        /// <summary>
        /// A range of exactly zero is treated as no bottom return and gives Length.Invalid rather
        /// than a zero-metre range.
        /// </summary>
        public static Length ParseBeamRange(this string[] split, Flag7ColumnFields field)
        {
            var distance = split.GetDouble((int) field);

            if (distance == 0)
            {
                return Length.Invalid;
            }

            return Length.FromMetres(distance);
        }

        public static Speed ParseSpeed(this string[] split, Flag7ColumnFields field)
        {
            return ParseSpeed(split, (int) field);
        }

        public static Speed ParseSpeed(this string[] split, Flag1HeaderFields field)
        {
            return ParseSpeed(split, (int) field);
        }

        public static Speed ParseSpeed(this string[] split, Flag1ColumnDataFields field)
        {
            return ParseSpeed(split, (int) field);
        }

        /// <summary>
        /// The raw integer is in thousandths of a metre per second, so 1234 becomes 1.234 m/s,
        /// while -32768 gives Speed.Invalid.
        /// </summary>
        public static Speed ParseSpeed(this string[] split, int field)
        {
            var velocity = split.GetInt(field);
            if (velocity == -32768)
            {
                return Speed.Invalid;
            }

            return Speed.FromMetersPerSecond(velocity / 1000.0);
        }

        public static Angle ParseAngle(this string[] split, int field)
        {
            // The raw integer is in hundredths of a degree, so 4550 becomes 45.5 degrees; -32768
            // gives Angle.Invalid.
            var velocity = split.GetInt(field);
            if (velocity == -32768)
            {
                return Angle.Invalid;
            }

            return Angle.FromDegrees(velocity / 100.0);
        }

        /// <summary>
        /// Returns true only for a non-empty line whose first character is not a digit. A line that
        /// starts with a digit is a section header, so the section Parse loops stop there.
        /// </summary>
        public static bool IsDataRow(this string row)
        {
            if (string.IsNullOrEmpty(row)) return false;

            if (char.IsDigit(row[0])) return false;

            return true;
        }

        /// <summary>
        /// Reads the field as int so that -32768 can be recognised before the narrowing cast to
        /// byte.
        /// </summary>
        public static byte? ParseByteWithInvalidCheck(this string[] split, int field)
        {
            int value = split.GetInt(field);

            if (value == -32768) return null;

            return (byte) value;
        }

        public static short? ParseShortWithInvalidCheck(this string[] split, int field)
        {
            // -32768 is the smallest short, so the sentinel can be told apart after the field is
            // parsed as a short.
            int value = split.GetShort(field);

            if (value == -32768) return null;

            return (short) value;
        }
    }
}
