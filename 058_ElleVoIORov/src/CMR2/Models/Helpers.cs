/*
 * Extension methods that read one field of a split sentence, using the Fields enum value cast to
 * an int as the array index. They parse the text with the invariant culture. When the text is
 * empty or does not parse, they return a sentinel (Length.Invalid, Angle.Invalid or double.NaN)
 * instead of throwing.
 */
using System.Globalization;
using ElleVo.Common.Units;

namespace ElleVo.IO.Rov.CMR2.Models
{
    internal static class Helpers
    {
        public static string Get(this string[] fields, Fields field)
        {
            // An enum value at or beyond the array length throws IndexOutOfRangeException.
            return fields[(int) field];
        }

        private static Length ParseLength(string value, LengthUnit unit, double scaleFactor = 1)
        {
            // double.TryParse uses the invariant culture, so the decimal separator is always a
            // point, whatever the machine's settings.
            if (value.Length > 0 && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double length))
            {
                // The value is scaled before the unit conversion, but every public getter here
                // passes the default factor of 1.
                return Length.FromUnit(length * scaleFactor, unit);
            }

            return Length.Invalid;
        }

        private static Angle ParseAngle(string value, AngleUnit unit, double scaleFactor = 1)
        {
            if (value.Length > 0 && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double angle))
            {
                return Angle.FromUnit(angle * scaleFactor, unit);
            }

            return Angle.Invalid;
        }

        private static double ParseDouble(string value)
        {
            if (value.Length > 0 && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double num))
            {
                return num;
            }

            // NaN lets a missing reading pass through as a number that callers can test with
            // double.IsNaN.
            return double.NaN;
        }

        public static Length GetLength(this string[] split, Fields field, LengthUnit unit)
        {
            return Helpers.ParseLength(split.Get(field), unit);
        }

        public static Angle GetAngle(this string[] split, Fields field)
        {
            // No unit is configurable for angles, so every angle field is read as degrees.
            return Helpers.ParseAngle(split.Get(field), AngleUnit.Degrees);
        }

        public static double GetDouble(this string[] split, Fields field)
        {
            return Helpers.ParseDouble(split.Get(field));
        }
    }
}
