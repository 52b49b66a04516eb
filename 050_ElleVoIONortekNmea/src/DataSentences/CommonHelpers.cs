/*
 * Reads one field of a split NMEA sentence by index as a UTC date, a time of day or a double. The
 * C1, CV and I1 helper classes forward here after casting their field enum to an int.
 */
using System;
using System.Globalization;

namespace ElleVo.IO.NortekNmea.DataSentences
{
    static class CommonHelpers
    {
        public static DateTime GetDate(this string[] split, int field)
        {
            var date = DateTime.ParseExact(split[field], "MMddyy", CultureInfo.InvariantCulture);
            return DateTime.SpecifyKind(date, DateTimeKind.Utc);
        }

        public static TimeSpan GetTimeOfDay(this string[] split, int field)
        {
            return TimeSpan.ParseExact(split[field], "hhmmss\\.ff", CultureInfo.InvariantCulture);
        }

        public static double GetDouble(this string[] split, int field)
        {
            if (string.IsNullOrWhiteSpace(split[field]))
            {
                // A blank or whitespace field becomes NaN instead of throwing.
                return double.NaN;
            }
            return double.Parse(split[field], NumberStyles.Any, CultureInfo.InvariantCulture);
        }
    }
}
