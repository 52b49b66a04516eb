/*
 * Lists the time-span units as Unit records and exposes their integer codes as named constants for
 * switches over Unit.Code.
 */
namespace ElleVo.Common.Units
{
    public static class TimeSpanUnits
    {
        /// <summary>
        /// Each entry is built from its enum value, with "sec" as the base name and zero for every
        /// numeric argument.
        /// </summary>
        public static Unit[] Units = new[]
        {
            new Unit(((int)TimeSpanUnit.DAYS), CatalogName.PRIV, "Days", "d", "sec", 0, 0, 0, 0),
            new Unit(((int)TimeSpanUnit.HOURS), CatalogName.PRIV, "Hours", "h", "sec", 0, 0, 0, 0),
            new Unit(((int)TimeSpanUnit.MINUTES), CatalogName.PRIV, "Minutes", "m", "sec", 0, 0, 0, 0),
            new Unit(((int)TimeSpanUnit.SECONDS), CatalogName.PRIV, "Seconds", "s", "sec", 0, 0, 0, 0),
            new Unit(((int)TimeSpanUnit.MILLISECONDS), CatalogName.PRIV, "Milliseconds", "ms", "sec", 0, 0, 0, 0),
            new Unit(((int)TimeSpanUnit.MICROSECONDS), CatalogName.PRIV, "Microseconds", "us", "sec", 0, 0, 0, 0),
        };

        // Unit codes by name, for switches over Unit.Code. A tick count is shown in
        // microseconds (ticks / 10), so Tick shares the microseconds code.
        public const int Day = (int)TimeSpanUnit.Days;
        public const int Hour = (int)TimeSpanUnit.Hours;
        public const int Minute = (int)TimeSpanUnit.Minutes;
        public const int Second = (int)TimeSpanUnit.Seconds;
        public const int Millisecond = (int)TimeSpanUnit.Milliseconds;
        /// <summary>
        /// Because Tick has the same value as the microseconds code, a switch cannot hold separate
        /// cases for both.
        /// </summary>
        public const int Tick = (int)TimeSpanUnit.Microseconds;
    }

  
}
