using System;
using System.Threading;

namespace ElleVo.Common.Time;

/// <summary>
/// Time values used across the program.
/// </summary>
public static class Constants
{
    /// <summary>
    /// A timer period or due time that never comes: System.Threading.Timer.Change with it stops
    /// the timer (Timeout.InfiniteTimeSpan, -1 ms); as an update interval it turns periodic
    /// updates off.
    /// </summary>
    public static readonly TimeSpan Never = Timeout.InfiniteTimeSpan;

    /// <summary>
    /// 1970-01-01 00:00:00 UTC, the origin of POSIX (Unix) time; also stands for "no time yet".
    /// </summary>
    public static readonly DateTime UnixOrigin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public const double SecondsPerDay = 86400.0;
}
