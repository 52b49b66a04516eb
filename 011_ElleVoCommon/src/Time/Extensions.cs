using System;
using System.Globalization;

namespace ElleVo.Common.Time
{
    /// <summary>
    /// Conversions between DateTime and counts of seconds since the Unix epoch (POSIX time,
    /// 1970-01-01 UTC) and since the GPS epoch (1980-01-06 UTC). GPS time runs without leap seconds,
    /// so it is ahead of UTC by the leap seconds inserted since 1980.
    /// A DateTime of kind Local is taken to UTC first; Unspecified counts as UTC.
    /// Results of the From methods are of kind Utc.
    /// </summary>
    public static partial class Extensions
    {
        public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        public static readonly DateTime GpsEpoch = new DateTime(1980, 1, 6, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// UTC instants from which GPS time is one more second ahead of UTC (IERS leap seconds).
        /// </summary>
        private static readonly DateTime[] LeapSecondDates =
        {
            new DateTime(1981, 7, 1, 0, 0, 0, DateTimeKind.Utc),
            new DateTime(1982, 7, 1, 0, 0, 0, DateTimeKind.Utc),
            new DateTime(1983, 7, 1, 0, 0, 0, DateTimeKind.Utc),
            new DateTime(1985, 7, 1, 0, 0, 0, DateTimeKind.Utc),
            new DateTime(1988, 1, 1, 0, 0, 0, DateTimeKind.Utc),
            new DateTime(1990, 1, 1, 0, 0, 0, DateTimeKind.Utc),
            new DateTime(1991, 1, 1, 0, 0, 0, DateTimeKind.Utc),
            new DateTime(1992, 7, 1, 0, 0, 0, DateTimeKind.Utc),
            new DateTime(1993, 7, 1, 0, 0, 0, DateTimeKind.Utc),
            new DateTime(1994, 7, 1, 0, 0, 0, DateTimeKind.Utc),
            new DateTime(1996, 1, 1, 0, 0, 0, DateTimeKind.Utc),
            new DateTime(1997, 7, 1, 0, 0, 0, DateTimeKind.Utc),
            new DateTime(1999, 1, 1, 0, 0, 0, DateTimeKind.Utc),
            new DateTime(2006, 1, 1, 0, 0, 0, DateTimeKind.Utc),
            new DateTime(2009, 1, 1, 0, 0, 0, DateTimeKind.Utc),
            new DateTime(2012, 7, 1, 0, 0, 0, DateTimeKind.Utc),
            new DateTime(2015, 7, 1, 0, 0, 0, DateTimeKind.Utc),
            new DateTime(2017, 1, 1, 0, 0, 0, DateTimeKind.Utc),
        };

        /// <summary>
        /// Time elapsed since the Unix epoch; negative before 1970.
        /// </summary>
        public static TimeSpan ToUnixTime(this DateTime dateTime)
        {
            return ToUtc(dateTime) - UnixEpoch;
        }

        /// <summary>
        /// The UTC time that lies value × multiplier seconds after the Unix epoch.
        /// </summary>
        public static DateTime FromUnixTime(this double value, double multiplier = 1.0)
        {
            return UnixEpoch.AddTicks((long)Math.Round(value * multiplier * TimeSpan.TicksPerSecond));
        }

        /// <summary>
        /// As FromUnixTime(double), for a number written with invariant culture.
        /// </summary>
        public static DateTime FromUnixTime(this string value, double multiplier = 1.0)
        {
            return ParseSeconds(value).FromUnixTime(multiplier);
        }

        /// <summary>
        /// GPS time: time elapsed since the GPS epoch on the GPS time scale, which counts the leap
        /// seconds that UTC left out.
        /// </summary>
        public static TimeSpan ToGpsTime(this DateTime dateTime)
        {
            var utc = ToUtc(dateTime);
            return utc - GpsEpoch + TimeSpan.FromSeconds(LeapSecondsAt(utc));
        }

        /// <summary>
        /// The UTC time of the GPS time value × multiplier seconds after the GPS epoch.
        /// </summary>
        public static DateTime FromGpsTime(this double value, double multiplier = 1.0)
        {
            var gps = GpsEpoch.AddTicks((long)Math.Round(value * multiplier * TimeSpan.TicksPerSecond));
            // gps is UTC plus the leap seconds in force at that UTC time.
            var leapSeconds = 0;
            foreach (var date in LeapSecondDates)
            {
                if (gps >= date.AddSeconds(leapSeconds + 1))
                {
                    leapSeconds++;
                }
            }

            return gps.AddSeconds(-leapSeconds);
        }

        /// <summary>
        /// As FromGpsTime(double), for a number written with invariant culture.
        /// </summary>
        public static DateTime FromGpsTime(this string value, double multiplier = 1.0)
        {
            return ParseSeconds(value).FromGpsTime(multiplier);
        }

        private static int LeapSecondsAt(DateTime utc)
        {
            var count = 0;
            foreach (var date in LeapSecondDates)
            {
                if (utc >= date)
                {
                    count++;
                }
            }

            return count;
        }

        private static DateTime ToUtc(DateTime dateTime)
        {
            switch (dateTime.Kind)
            {
                case DateTimeKind.Local:
                    return dateTime.ToUniversalTime();
                case DateTimeKind.Unspecified:
                    return DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
                default:
                    return dateTime;
            }
        }

        private static double ParseSeconds(string value)
        {
            return double.Parse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
