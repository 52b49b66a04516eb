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
        GPS,

        /// <summary>
        /// A date and time written as text in a format that the user specifies.
        /// </summary>
        SpecifyFormat,

        // Other names for the same units, used by callers written against them; each has the
        // value of the name it aliases, so it indexes the same row of the unit table.
        YEAR = Year,
        MONTH = Month,
        DAY = Day,
        HOUR = Hour,
        MINUTE = Minute,
        SECOND = Second,
        UTC = Utc,
        LOCAL = Local,
        JULIAN = JulianDate,
        DOY = DayOfYear,
        SecondsSince1970 = POSIX
    }
}
