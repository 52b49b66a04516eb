/*
 * Reads single fields of a split VL sentence by VLFields position. Each reader casts the enum to
 * an index, so a sentence with fewer fields than that position throws.
 */
using ElleVo.Common.Units;
using System;
using System.Globalization;

namespace ElleVo.IO.NortekNmea.DataSentences
{
    internal static class VLHelpers
    {
        public static DateTime GetDate(this string[] split, VLFields field)
        {
            return CommonHelpers.GetDate(split, (int)field);
        }

        public static TimeSpan GetTimeOfDay(this string[] split, VLFields field)
        {
            return CommonHelpers.GetTimeOfDay(split, (int)field);
        }

        public static int GetInt(this string[] split, VLFields field)
        {
            // Invariant culture with NumberStyles.Any parses "3" or "3.0" as 3, while "3.4"
            // throws.
            return int.Parse(split[(int)field], NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        public static string GetString(this string[] split, VLFields field)
        {
            return split[(int)field];
        }

        public static double GetDouble(this string[] split, VLFields field)
        {
            return CommonHelpers.GetDouble(split, (int)field);
        }

        public static Speed GetMPs(this string[] split, VLFields field)
        {
            // Wraps the parsed double as metres per second, so -0.12 becomes -0.12 m/s.
            return Speed.FromMetersPerSecond(GetDouble(split, field));
        }

        public static Angle GetDirection(this string[] split, VLFields field)
        {
            // Wraps the parsed double as degrees, with no range normalisation here.
            return Angle.FromDegrees(GetDouble(split, field));
        }

        public static Length GetDistance(this string[] split, VLFields field)
        {
            return Length.FromMetres(GetDouble(split, field));
        }
    }
}
