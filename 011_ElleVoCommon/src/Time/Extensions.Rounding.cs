using System;

namespace ElleVo.Common.Time;

public static partial class Extensions
{
    /// <summary>
    /// The time rounded down to a whole multiple of the given number of ticks (counted from
    /// DateTime.MinValue), keeping its kind: with the ticks of one hour, 13:45:10 gives 13:00:00.
    /// Ticks of zero or less leave the time unchanged.
    /// </summary>
    public static DateTime Truncate(this DateTime dateTime, long ticks)
    {
        if (ticks <= 0)
        {
            return dateTime;
        }

        return new DateTime(dateTime.Ticks - dateTime.Ticks % ticks, dateTime.Kind);
    }
}
