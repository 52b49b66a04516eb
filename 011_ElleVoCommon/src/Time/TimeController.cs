using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using ElleVo.Common.Units;

namespace ElleVo.Common.Time
{
    /// <summary>
    /// The program's clock. Two time bases are kept apart:
    /// the system time, a monotonic count of the PC's high resolution counter (time since the
    /// machine started) that stamps every message and observation as it arrives, and UTC, which is
    /// that system time plus SystemToUtcOffset, the UTC instant at system time zero.
    /// The offset starts from the PC clock (SyncSysToUtc()) and a time sync (for example from a GNSS
    /// receiver) moves it with SyncSysToUtc(offset), so UtcFromSystem and SystemFromUtc always use
    /// the latest offset: UTC = SystemToUtcOffset + system time.
    /// </summary>
    public static class TimeController
    {
        /// <summary>
        /// Codes of the DateTime display units; each has the value of the matching DateTimeUnit,
        /// so a Unit.Code can be compared with them. The numeric breakdowns come before UTCTime (7).
        /// </summary>
        public enum DisplayTimeFormatOption
        {
            POSIXTime = DateTimeUnit.POSIX,
            Year = DateTimeUnit.Year,
            Month = DateTimeUnit.Month,
            Day = DateTimeUnit.Day,
            Hour = DateTimeUnit.Hour,
            Minute = DateTimeUnit.Minute,
            Second = DateTimeUnit.Second,
            UTCTime = DateTimeUnit.Utc,
            LocalTime = DateTimeUnit.Local,
            JulianDecimal = DateTimeUnit.JulianDate,
            DayOfYear = DateTimeUnit.DayOfYear,
            GPSTime = DateTimeUnit.GPS
        }

        /// <summary>
        /// A date-time format equal to this label shows seconds since 1970-01-01 UTC.
        /// </summary>
        public const string POSIXLabel = "POSIX";

        /// <summary>
        /// A date-time format equal to this label shows seconds since the GPS epoch (GPS time).
        /// </summary>
        public const string GPSLabel = "GPS";

        /// <summary>
        /// Marks a date-time format that shows the Julian date; the label is replaced by "000" and
        /// the rest is a number format, e.g. "JD.00000" gives "2460311.50000".
        /// </summary>
        public const string JulianDateLabel = "JD";

        /// <summary>
        /// Marks a date-time format that shows the day of the year; the label is replaced by "000",
        /// e.g. "DOY" gives "032" on 1 February.
        /// </summary>
        public const string DayOfYearLabel = "DOY";

        private const long TicksPerDay = TimeSpan.TicksPerDay;
        private const long TicksPerWeek = 7 * TimeSpan.TicksPerDay;

        /// <summary>
        /// SystemToUtcOffset in ticks, read and written as one 64 bit value so that a sync on
        /// another thread is never seen half written.
        /// </summary>
        private static long systemToUtcOffsetTicks;

        /// <summary>
        /// UTC ticks of the last SyncSysToUtc; zero until the first sync.
        /// </summary>
        private static long referenceTimeTicks;

        static TimeController()
        {
            Init();
        }

        #region Clock

        /// <summary>
        /// The system time now: the PC's high resolution counter as a TimeSpan. It never jumps
        /// when the PC clock is set.
        /// </summary>
        public static TimeSpan SystemNow
        {
            get
            {
                var timestamp = Stopwatch.GetTimestamp();
                var frequency = Stopwatch.Frequency;
                // Whole seconds and the remainder are scaled apart, so counter * 10^7 cannot
                // overflow.
                var seconds = timestamp / frequency;
                var remainder = timestamp % frequency;
                return new TimeSpan(seconds * TimeSpan.TicksPerSecond + remainder * TimeSpan.TicksPerSecond / frequency);
            }
        }

        /// <summary>
        /// UTC now, on the program's clock (system time plus the synced offset).
        /// </summary>
        public static DateTime UtcNow => UtcFromSystem(SystemNow);

        /// <summary>
        /// UtcNow in the time zone of this PC.
        /// </summary>
        public static DateTime LocalNow => UtcNow.ToLocalTime();

        /// <summary>
        /// The UTC instant at system time zero, such that UTC = SystemToUtcOffset + system time.
        /// </summary>
        public static DateTime SystemToUtcOffset => new DateTime(Interlocked.Read(ref systemToUtcOffsetTicks), DateTimeKind.Utc);

        /// <summary>
        /// The UTC time at which the clock was last synchronised (DateTime.MinValue before the
        /// first sync); an NTP server hands it out as its reference timestamp.
        /// </summary>
        public static DateTime ReferenceTime => new DateTime(Interlocked.Read(ref referenceTimeTicks), DateTimeKind.Utc);

        /// <summary>
        /// Starts the clock from the PC clock, not yet synchronised: UtcNow equals DateTime.UtcNow
        /// and ReferenceTime is DateTime.MinValue.
        /// </summary>
        public static void Init()
        {
            Interlocked.Exchange(ref systemToUtcOffsetTicks, (DateTime.UtcNow - SystemNow).Ticks);
            Interlocked.Exchange(ref referenceTimeTicks, 0L);
        }

        /// <summary>
        /// Synchronises UTC to the PC clock: from now on UtcNow follows DateTime.UtcNow as it is at
        /// this moment.
        /// </summary>
        public static void SyncSysToUtc()
        {
            SyncSysToUtc(DateTime.UtcNow - SystemNow);
        }

        /// <summary>
        /// Synchronises UTC to an outside time source: <paramref name="systemToUtcOffset"/> is the
        /// UTC instant at system time zero, i.e. a measured UTC time less the system time at which
        /// it was valid.
        /// </summary>
        public static void SyncSysToUtc(DateTime systemToUtcOffset)
        {
            Interlocked.Exchange(ref systemToUtcOffsetTicks, systemToUtcOffset.Ticks);
            Interlocked.Exchange(ref referenceTimeTicks, UtcNow.Ticks);
        }

        /// <summary>
        /// The UTC time of a system time.
        /// </summary>
        public static DateTime UtcFromSystem(this TimeSpan systemTime)
        {
            return SystemToUtcOffset + systemTime;
        }

        /// <summary>
        /// The system time of a UTC time.
        /// </summary>
        public static TimeSpan SystemFromUtc(this DateTime utcTime)
        {
            return utcTime - SystemToUtcOffset;
        }

        /// <summary>
        /// The full UTC time of a UTC time of day (e.g. from an NMEA sentence that carries no date),
        /// on the day that puts it nearest to UtcNow: just after midnight a time of 23:59:59 is
        /// yesterday's, just before midnight a time of 00:00:01 is tomorrow's.
        /// </summary>
        public static DateTime UtcDateTimeFromUtcTimeOfDay(TimeSpan utcTimeOfDay)
        {
            return UtcDateTimeFromUtcTimeOfDay(utcTimeOfDay, UtcNow);
        }

        /// <summary>
        /// As UtcDateTimeFromUtcTimeOfDay(TimeSpan), on the day that puts the time of day nearest to
        /// <paramref name="pivotDate"/> (a UTC time) instead of now.
        /// </summary>
        public static DateTime UtcDateTimeFromUtcTimeOfDay(TimeSpan utcTimeOfDay, DateTime pivotDate)
        {
            return Nearest(pivotDate.Date.Ticks + utcTimeOfDay.Ticks, pivotDate.Ticks, TicksPerDay);
        }

        /// <summary>
        /// The full UTC time of a time of week in seconds (counted from Sunday 00:00 UTC, as GPS
        /// receivers do), in the week that puts it nearest to UtcNow.
        /// </summary>
        public static DateTime UtcDateTimeFromUtcTimeOfWeek(double utcSecondsOfWeek)
        {
            var now = UtcNow;
            var startOfWeek = now.Date.AddDays(-(int)now.DayOfWeek);
            var ticksOfWeek = (long)Math.Round(utcSecondsOfWeek * TimeSpan.TicksPerSecond);
            return Nearest(startOfWeek.Ticks + ticksOfWeek, now.Ticks, TicksPerWeek);
        }

        /// <summary>
        /// Moves <paramref name="ticks"/> by whole periods to within half a period of
        /// <paramref name="pivotTicks"/>.
        /// </summary>
        private static DateTime Nearest(long ticks, long pivotTicks, long period)
        {
            var half = period / 2;
            while (ticks - pivotTicks > half)
            {
                ticks -= period;
            }
            while (pivotTicks - ticks > half)
            {
                ticks += period;
            }

            return new DateTime(ticks, DateTimeKind.Utc);
        }

        #endregion

        #region Format options

        /// <summary>
        /// Time of day formats offered for display and for reading time fields; the first is the
        /// default.
        /// </summary>
        public static IEnumerable<string> TimeFormatOptions { get; } = new[]
        {
            DateTimePreferences.DefaultTimeDisplayFormat,
            "HH:mm:ss",
            "HH:mm:ss.ff",
            "HH:mm:ss.fff",
            "HHmmss",
            "HHmmss.ff",
            "hh:mm:ss tt",
        }.Distinct().ToArray();

        /// <summary>
        /// Date formats offered for display and for reading date fields; the first is the default.
        /// </summary>
        public static IEnumerable<string> DateFormatOptions { get; } = new[]
        {
            "yyyy-MM-dd",
            "dd/MM/yyyy",
            "MM/dd/yyyy",
            "yyyy/MM/dd",
            "dd-MMM-yyyy",
            "dd.MM.yyyy",
            "ddMMyy",
            "yyyyMMdd",
        };

        /// <summary>
        /// Date-time formats offered for display, for reading date-time fields and for time
        /// stamps; the first is the default. The labelled entries select POSIX seconds, GPS
        /// seconds, the Julian date and the day of year.
        /// </summary>
        public static IEnumerable<string> DateTimeFormatOptions { get; } = new[]
        {
            "yyyy-MM-dd HH:mm:ss.f",
            "yyyy-MM-dd HH:mm:ss",
            "yyyy-MM-dd HH:mm:ss.fff",
            "yyyy-MM-dd'T'HH:mm:ss.fff'Z'",
            "dd/MM/yyyy HH:mm:ss.f",
            "MM/dd/yyyy HH:mm:ss.f",
            "yyyy/MM/dd HH:mm:ss.f",
            "dd-MMM-yyyy HH:mm:ss.f",
            POSIXLabel,
            GPSLabel,
            JulianDateLabel + ".00000",
            DayOfYearLabel,
        };

        /// <summary>
        /// The time span units that a time span field can be read in (the names StringToTimeSpan
        /// knows).
        /// </summary>
        public static IEnumerable<string> TimeSpanUnitOptions { get; } = TimeSpanUnits.Units.Select(u => u.Name).ToArray();

        /// <summary>
        /// The kinds in which times can be shown, with their display names.
        /// </summary>
        public static IEnumerable<Tuple<DateTimeKind, string>> DateTimeKindDisplayOptions { get; } = new[]
        {
            Tuple.Create(DateTimeKind.Utc, "UTC"),
            Tuple.Create(DateTimeKind.Local, "Local"),
        };

        #endregion
    }
}
