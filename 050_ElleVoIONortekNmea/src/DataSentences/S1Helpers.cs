/*
 * Reads single fields of a split S1 sentence by S1Fields position and converts them to text,
 * numbers or unit values. Each unit reader goes through GetDouble and so through CommonHelpers.
 */
using ElleVo.Common.Units;
using System;
using System.Globalization;

namespace ElleVo.IO.NortekNmea.DataSentences
{
    internal static class S1Helpers
    {
        public static DateTime GetDate(this string[] split, S1Fields field)
        {
            return CommonHelpers.GetDate(split, (int)field);
        }

        public static TimeSpan GetTimeOfDay(this string[] split, S1Fields field)
        {
            return CommonHelpers.GetTimeOfDay(split, (int)field);
        }

        public static int GetInt(this string[] split, S1Fields field)
        {
            // Invariant culture with NumberStyles.Any parses "7" or " +7 " as 7, while a nonzero
            // fraction such as "7.5" throws.
            return int.Parse(split[(int)field], NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        public static string GetString(this string[] split, S1Fields field)
        {
            // Raw field text; a position past the end of the array throws.
            return split[(int)field];
        }

        public static double GetDouble(this string[] split, S1Fields field)
        {
            return CommonHelpers.GetDouble(split, (int)field);
        }

        public static Speed GetMPs(this string[] split, S1Fields field)
        {
            return Speed.FromMetersPerSecond(GetDouble(split, field));
        }

        public static Angle GetDirection(this string[] split, S1Fields field)
        {
            return Angle.FromDegrees(GetDouble(split, field));
        }

        public static Length GetDistance(this string[] split, S1Fields field)
        {
            return Length.FromMetres(GetDouble(split, field));
        }

        public static Pressure GetPressure(this string[] split, S1Fields field)
        {
            // The number is taken as decibars, so 20 becomes 20 dbar.
            return Pressure.FromDecibars(GetDouble(split, field));
        }
        public static Temperature GetTemperature(this string[] split, S1Fields field)
        {
            // The number is taken as degrees Celsius, so 12.3 becomes 12.3 °C.
            return Temperature.FromCelcius(GetDouble(split, field));
        }
    }
}
