/*
 * Extension parsers for NMEA position and time text that work from the numeric value rather than
 * from character positions.
 */
using System;
using System.Globalization;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations
{
    public static class NmeaUtilities
    {
        public static Latitude ParseLatitude(this string value, string hemisphere)
        {
            // ddmm.mmmmmmm or dddmm.mmmmm
            var decimalLatitudeDegreesMinutes = double.Parse(value, NumberStyles.Any, CultureInfo.InvariantCulture);
            // Degrees are the integer part divided by 100 and minutes are the rest, so two- and
            // three-digit degrees both work: "4807.038" gives 48 + 7.038/60 = 48.1173°.
            var decimalLatitudeDegrees = (int)decimalLatitudeDegreesMinutes;
            var decimalLatitudeMinutes = decimalLatitudeDegreesMinutes % 1;
            var integerDegrees = decimalLatitudeDegrees / 100;
            var integerMinutes = (decimalLatitudeDegrees - integerDegrees * 100) + decimalLatitudeMinutes;
            var decimalDegrees = integerDegrees + (integerMinutes / 60.0);

            // The hemisphere is compared case-insensitively, so "s" also negates.
            if (hemisphere.ToUpper() == "S")
                decimalDegrees *= -1;
            return Latitude.FromDegrees(decimalDegrees);
        }
        public static Longitude ParseLongitude(this string value, string hemisphere)
        {
            // ddmm.mmmmmmm or dddmm.mmmmm
            var decimalLongitudeDegreesMinutes = double.Parse(value, NumberStyles.Any, CultureInfo.InvariantCulture);
            var decimalLongitudeDegrees = (int)decimalLongitudeDegreesMinutes;
            var decimalLongitudeMinutes = decimalLongitudeDegreesMinutes % 1;
            var integerDegrees = decimalLongitudeDegrees / 100;
            var integerMinutes = (decimalLongitudeDegrees - integerDegrees * 100) + decimalLongitudeMinutes;
            var decimalDegrees = integerDegrees + (integerMinutes / 60.0);

            // Same split as latitude: "01131.000" gives 11 + 31/60 = 11.5167°, and "W" in either
            // case negates.
            if (hemisphere.ToUpper() == "W")
                decimalDegrees *= -1;
            return Longitude.FromDegrees(decimalDegrees);
        }
        public static TimeSpan ParseTimeOfDay(this string value)
        {
            var decimalHours = int.Parse(value.Substring(0, 2), NumberStyles.Any, CultureInfo.InvariantCulture);
            var decimalMinutes = int.Parse(value.Substring(2, 2), NumberStyles.Any, CultureInfo.InvariantCulture);
            var decimalSeconds = double.Parse(value.Substring(4), NumberStyles.Any, CultureInfo.InvariantCulture);

            // Time is summed in seconds and rounded to whole 100 ns ticks rather than truncated to
            // milliseconds: "123519.5" gives 45319.5 s, or 453195000000 ticks.
            return TimeSpan.FromTicks((long)Math.Round(((decimalHours * 3600) + (decimalMinutes * 60) + decimalSeconds) * 1.0E7));
        }
    }
}
