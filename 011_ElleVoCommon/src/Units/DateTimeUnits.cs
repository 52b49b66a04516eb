using System;
using System.Linq;
using ElleVo.Common.Time;

namespace ElleVo.Common.Units
{
    public static class DateTimeUnits
    {
        /// <summary>
        /// Each entry's position must equal its DateTimeUnit code, because lookups index this array
        /// by casting the enum to int.
        /// </summary>
        public static Unit[] Units = new[]
        {
            new Unit(((int)DateTimeUnit.POSIX),CatalogName.PRIV, "POSIX", "unix", "sec", 0, 0, 0, 0),
            new Unit(((int)DateTimeUnit.YEAR), CatalogName.PRIV, "Year", "yyyy", "sec", 0, 0, 0, 0),
            new Unit(((int)DateTimeUnit.MONTH), CatalogName.PRIV, "Month", "MM", "sec", 0, 0, 0, 0),
            new Unit(((int)DateTimeUnit.DAY), CatalogName.PRIV, "Day", "dd", "sec", 0, 0, 0, 0),
            new Unit(((int)DateTimeUnit.HOUR), CatalogName.PRIV, "Hour", "hh", "sec", 0, 0, 0, 0),
            new Unit(((int)DateTimeUnit.MINUTE), CatalogName.PRIV, "Minute", "m", "sec", 0, 0, 0, 0),
            new Unit(((int)DateTimeUnit.SECOND), CatalogName.PRIV, "Second", "s", "sec", 0, 0, 0, 0),
            new Unit(((int)DateTimeUnit.UTC), CatalogName.PRIV, "UTC", "utc", "sec", 0, 0, 0, 0),
            new Unit(((int)DateTimeUnit.LOCAL), CatalogName.PRIV, "Local", "Local", "sec", 0, 0, 0, 0),
            new Unit(((int)DateTimeUnit.JULIAN), CatalogName.PRIV, "Julian Date", "JD", "sec", 0, 0, 0, 0),
            new Unit(((int)DateTimeUnit.DOY), CatalogName.PRIV, "Day of Year", "DOY", "sec", 0, 0, 0, 0),
            new Unit(((int)DateTimeUnit.GPS), CatalogName.PRIV, "GPS", "gps", "sec", 0, 0, 0, 0),
            new Unit(((int)DateTimeUnit.SpecifyFormat), CatalogName.PRIV, "Specify Format", "format", "sec", 0, 0, 0, 0)
            
        };

        /// <summary>
        /// Indexes by enum value, so this depends on the array order matching DateTimeUnit.
        /// </summary>
        // Unit codes by name, for switches over Unit.Code.
        public const int Epoch = (int)DateTimeUnit.POSIX;
        public const int Year = (int)DateTimeUnit.Year;
        public const int Month = (int)DateTimeUnit.Month;
        public const int Day = (int)DateTimeUnit.Day;
        public const int Hour = (int)DateTimeUnit.Hour;
        public const int Minute = (int)DateTimeUnit.Minute;
        public const int Second = (int)DateTimeUnit.Second;
        public const int UTC = (int)DateTimeUnit.Utc;
        public const int LocalTimeZone = (int)DateTimeUnit.Local;
        public const int JulianDate = (int)DateTimeUnit.JulianDate;
        public const int DayOfYear = (int)DateTimeUnit.DayOfYear;
        public const int GPS = (int)DateTimeUnit.GPS;

        public static Unit Utc => Units[((int) DateTimeUnit.UTC)];
        public static Unit Local => Units[((int)DateTimeUnit.LOCAL)];

        /// <summary>
        /// Get the unit of measure name.
        /// </summary>
        /// <returns>
        /// The name of the unit of measure.
        /// </returns>
        public static string GetUnitName(this DateTimeUnit unit)
        {
            return Units[(int)unit].Name;
        }

        public static Unit GetUnit(this string unitName)
        {
            // Matches the full name, case-sensitive, and returns null when no unit has that name.
            return Units.FirstOrDefault(s => s.Name == unitName);
        }

        public static DateTimeUnit GetDateTimeUnit(this string unitName)
        {
            // An unknown name gives a null unit here, so reading Code throws a
            // NullReferenceException.
            return (DateTimeUnit)Units.FirstOrDefault(s => s.Name == unitName).Code;
        }

        public static Unit GetUnit(this DateTimeUnit unit)
        {
            return Units[(int)unit];
        }

        /// <summary>
        /// Converts a double value into a datetime base on an enumerated DateTimeUnit
        /// </summary>
        /// <param name="value">The double value that represents the date</param>
        /// <param name="dateTimeUnit">Enumerated datetime unit</param>
        /// <param name="multiplier">Not used.</param>
        /// <returns>An equivalent DateTime</returns>
        public static DateTime ToDateTime(this double value, DateTimeUnit dateTimeUnit, double multiplier = 1.0)
        {
            // Only POSIX and GPS are decoded; every other unit returns DateTime.MinValue, and
            // multiplier is ignored in this overload.
            switch (dateTimeUnit)
            {
                case DateTimeUnit.POSIX:
                    return value.FromUnixTime();
                case DateTimeUnit.GPS:
                    return value.FromGpsTime();
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Converts a double value into a datetime based on a datetime Unit
        /// </summary>
        /// <param name="value">the value to decode</param>
        /// <param name="unit">datetime unit</param>
        /// <param name="multiplier">Not used.</param>
        /// <returns>An equivalent DateTime</returns>
        public static DateTime ToDateTime(this double value, Unit unit, double multiplier = 1.0)
        {
            // Same rule as the enum overload, keyed on the unit's numeric code; non-time units
            // also fall through to MinValue.
            switch (unit.Code)
            {
                case (int)DateTimeUnit.POSIX:
                    return value.FromUnixTime();
                case (int)DateTimeUnit.GPS:
                    return value.FromGpsTime();
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Converts a string value into a datetime base on an enumerated DateTimeUnit
        /// </summary>
        /// <param name="value">The string value that represents the date</param>
        /// <param name="dateTimeUnit">Enumerated datetime unit</param>
        /// <param name="multiplier">The multiplier applied to the value - the only values that make sense to use here are 0.001 (milliseconds) or 1E-6 (microseconds)</param>
        /// <returns>An equivalent DateTime</returns>
        public static DateTime ToDateTime(this string value, DateTimeUnit dateTimeUnit, double multiplier = 1.0)
        {
            // The multiplier is passed on to scale the parsed number; for example 0.001 treats the
            // text as milliseconds.
            switch (dateTimeUnit)
            {
                case DateTimeUnit.POSIX:
                    return value.FromUnixTime(multiplier);
                case DateTimeUnit.GPS:
                    return value.FromGpsTime(multiplier);
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Converts a string value into a datetime based on a datetime Unit
        /// </summary>
        /// <param name="value">the value to decode</param>
        /// <param name="unit">datetime unit</param>
        /// <param name="multiplier">Normalization multiplier</param>
        /// <returns>An equivalent DateTime</returns>
        public static DateTime ToDateTime(this string value, Unit unit, double multiplier = 1.0)
        {
            // Unsupported units return DateTime.MinValue rather than throwing, so callers must
            // check for it.
            switch (unit.Code)
            {
                case (int)DateTimeUnit.POSIX:
                    return value.FromUnixTime(multiplier);
                case (int)DateTimeUnit.GPS:
                    return value.FromGpsTime(multiplier);
            }
            return DateTime.MinValue;
        }
    }
}
