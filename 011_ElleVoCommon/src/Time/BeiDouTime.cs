using System;

namespace ElleVo.Common.Time;

/// <summary>
/// BeiDou Time (BDT): seconds from its origin, 2006-01-01 00:00:00 UTC. BDT has no leap seconds,
/// so it is ahead of UTC by those inserted since (4 since 2017), 14 s behind GPS time.
/// </summary>
public static class BeiDouTime
{
    public static readonly DateTime BeiDouTimeOrigin = new DateTime(2006, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static int LeapSeconds { get; set; } = 4;

    public static DateTime BeiDouToUtc(double beiDouSeconds)
    {
        return BeiDouTimeOrigin.AddTicks((long)Math.Round((beiDouSeconds - LeapSeconds) * TimeSpan.TicksPerSecond));
    }

    public static double UtcToBeiDou(DateTime utcTime)
    {
        var utc = utcTime.Kind == DateTimeKind.Local ? utcTime.ToUniversalTime() : DateTime.SpecifyKind(utcTime, DateTimeKind.Utc);
        return (utc - BeiDouTimeOrigin).TotalSeconds + LeapSeconds;
    }
}
