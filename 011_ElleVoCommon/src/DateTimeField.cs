/*
 * Converts text into TimeSpan and DateTime values, and signals a parse failure by returning
 * MinValue instead of throwing.
 */
using System;
using System.Globalization;

using ElleVo.Common.Units;

namespace ElleVo.Common {
  public static class DateTimeField {
    public static TimeSpan StringToTimeSpan (string value, string unitName, CultureInfo cultureInfo = null) {
      if (!double.TryParse (value, NumberStyles.Float | NumberStyles.AllowThousands, cultureInfo ?? CultureInfo.InvariantCulture, out var final))
        return TimeSpan.MinValue;

      // Each multiplier is the number of ticks per unit, where one tick is 100 ns. A unit name
      // that is not recognised keeps 1, so the number is read as raw ticks. For example, "1.5" in
      // Minutes gives 1.5 × 600000000 = 900000000 ticks, which is 90 seconds.
      var mult = 1L;
      if(unitName == "Days")
        mult = 864000000000L;
      if(unitName == "Hours")
        mult = 36000000000L;
      else if (unitName == "Minutes")
        mult = 600000000L;
      else if (unitName == "Seconds")
        mult = 10000000L;
      else if (unitName == "Milliseconds")
        mult = 10000L;
      else if (unitName == "Microseconds")
        mult = 10L;

      return System.TimeSpan.FromTicks ((long) (final * mult));
    }

    public static DateTime StringToDateTime (string value, FieldType type, string format, double multiplier = 1) {

      // The POSIX and GPS unit names are passed to DateTimeUnits together with the multiplier. Any
      // other format string is treated as an exact pattern and parsed in the invariant culture.
      if (format == DateTimeUnits.GetUnitName (DateTimeUnit.POSIX) || format == DateTimeUnits.GetUnitName(DateTimeUnit.GPS)) {
        return DateTimeUnits.ToDateTime (value, DateTimeUnits.GetDateTimeUnit (format), multiplier);
      }

      if (!DateTime.TryParseExact (value, format,
               CultureInfo.InvariantCulture, DateTimeStyles.None, out var final)) {
        return DateTime.MinValue;
      }

      return final;
    }
  }
}
