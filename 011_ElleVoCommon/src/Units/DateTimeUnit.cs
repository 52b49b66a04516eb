using System.ComponentModel.Composition;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// Supported representations of dates and times.
    /// </summary>
    public enum DateTimeUnit
    {   
         /// <summary>
         /// Seconds since Posix epoch (I.e. 1970 Jan 01)
         /// </summary>
        POSIX,
        Year,
        Month,
        Day,
        Hour,
        Minute,
        Second,
        Utc,
        Local,
        JulianDate,
        DayOfYear,
        GPS
    }
}
