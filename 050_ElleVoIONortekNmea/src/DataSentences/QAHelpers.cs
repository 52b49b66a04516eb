/*
 * Extension methods that read one field of a split QA sentence by its QAFields position and
 * convert it. Dates, times and doubles are delegated to CommonHelpers, while integers are parsed
 * here with invariant culture. The unit readers wrap the parsed double.
 */
using ElleVo.Common.Units;
using System;
using System.Globalization;

namespace ElleVo.IO.NortekNmea.DataSentences
{
    internal static class QAHelpers
    {
        /// <summary>
        /// Sums the date and time fields into one DateTime, the same value NmeaQA computes inline.
        /// </summary>
        public static DateTime GetMessageUtc(this string[] split)
        {
            DateTime date = GetDate(split, QAFields.Date);
            TimeSpan time = GetTimeOfDay(split, QAFields.Time);
            return date + time;
        }

        public static DateTime GetDate(this string[] split, QAFields field)
        {
            return CommonHelpers.GetDate(split, (int)field);
        }

        public static TimeSpan GetTimeOfDay(this string[] split, QAFields field)
        {
            return CommonHelpers.GetTimeOfDay(split, (int)field);
        }

        public static int GetInt(this string[] split, QAFields field)
        {
            // NumberStyles.Any with invariant culture accepts signs, surrounding spaces and a dot
            // decimal point. For example "12.0" parses as 12, while "12.5" throws. A position
            // beyond the array throws IndexOutOfRangeException.
            return int.Parse(split[(int)field], NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        public static string GetString(this string[] split, QAFields field)
        {
            // Returns the raw field text unchanged.
            return split[(int)field];
        }

        public static double GetDouble(this string[] split, QAFields field)
        {
            return CommonHelpers.GetDouble(split, (int)field);
        }

        public static Speed GetMPs(this string[] split, QAFields field)
        {
            // Treats the number as metres per second, so 0.25 becomes 0.25 m/s.
            return Speed.FromMetersPerSecond(GetDouble(split, field));
        }

        public static Angle GetDirection(this string[] split, QAFields field)
        {
            return Angle.FromDegrees(GetDouble(split, field));
        }

        public static Length GetDistance(this string[] split, QAFields field)
        {
            return Length.FromMetres(GetDouble(split, field));
        }
    }
}
