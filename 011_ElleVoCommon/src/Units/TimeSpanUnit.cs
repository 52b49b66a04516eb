using System.ComponentModel.Composition;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// Granularity options for time spans.
    /// </summary>
    public enum TimeSpanUnit
    {
        Days,
        Hours,
        Minutes,
        Seconds,        
        Milliseconds,
        Microseconds,

        // Other names for the same units, used by callers written against them; each has the
        // value of the name it aliases, so it indexes the same row of the unit table.
        DAYS = Days,
        HOURS = Hours,
        MINUTES = Minutes,
        SECONDS = Seconds,
        MILLISECONDS = Milliseconds,
        MICROSECONDS = Microseconds,
        Ticks = Microseconds
    }
}
