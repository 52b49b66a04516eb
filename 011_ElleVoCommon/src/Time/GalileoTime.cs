using System;

namespace ElleVo.Common.Time;

/// <summary>
/// Galileo System Time (GST): seconds from its origin, 1999-08-22 00:00:00 (GPS week 1024). GST
/// runs with GPS time, so it is ahead of UTC by the same leap seconds (18 since 2017).
/// </summary>
public static class GalileoTime
{
    public static readonly DateTime GalileoTimeOrigin = new DateTime(1999, 8, 22, 0, 0, 0, DateTimeKind.Utc);

    public static int LeapSeconds { get; set; } = 18;

    public static DateTime GalileoToUtc(double galileoSeconds)
    {
        return GalileoTimeOrigin.AddTicks((long)Math.Round((galileoSeconds - LeapSeconds) * TimeSpan.TicksPerSecond));
    }
}
