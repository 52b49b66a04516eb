using System;

namespace ElleVo.Common.Time;

/// <summary>
/// GPS time as a count of seconds since the GPS epoch (1980-01-06 00:00:00 UTC). GPS time runs
/// without leap seconds, so it is ahead of UTC by LeapSeconds; the time sync sets LeapSeconds from
/// its configuration (18 s since 2017-01-01).
/// </summary>
public static class GpsTime
{
    public static readonly DateTime GpsTimeOrigin = new DateTime(1980, 1, 6, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// GPS time minus UTC, in seconds.
    /// </summary>
    public static int LeapSeconds { get; set; } = 18;

    /// <summary>
    /// The UTC time of a GPS time given in seconds since the GPS epoch.
    /// </summary>
    public static DateTime GpsToUtc(double gpsSeconds)
    {
        return GpsTimeOrigin.AddTicks((long)Math.Round((gpsSeconds - LeapSeconds) * TimeSpan.TicksPerSecond));
    }

    /// <summary>
    /// The GPS time, in seconds since the GPS epoch, of a UTC time (Unspecified counts as UTC).
    /// </summary>
    public static double UtcToGps(DateTime utcTime)
    {
        var utc = utcTime.Kind == DateTimeKind.Local ? utcTime.ToUniversalTime() : DateTime.SpecifyKind(utcTime, DateTimeKind.Utc);
        return (utc - GpsTimeOrigin).TotalSeconds + LeapSeconds;
    }
}
