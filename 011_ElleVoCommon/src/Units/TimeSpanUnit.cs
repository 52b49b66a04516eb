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
    }
}
