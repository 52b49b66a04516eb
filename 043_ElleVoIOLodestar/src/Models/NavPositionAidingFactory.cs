/*
 * Builds the NavSystemPositionAiding for each aiding section. Each one gets a message id, a macro
 * name and a lambda that turns a position observation, an elevation and an expected accuracy into
 * one text sentence. The GPS and XPOS sentences are formatted here, then given a checksum over the
 * text up to and including "*" and a line ending. The SUSBL sentence comes from PsimSsb.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.IO.Lodestar.Models
{
    internal static class NavPositionAidingFactory
    {
        private static string FormatLatGga(this Latitude lat)
        {
            // Prints whole degrees as at least two digits without a sign, followed by minutes with
            // six decimals; the sign is carried by the hemisphere letter. For example, 33 degrees
            // 52.5 minutes south gives "3352.500000,S".
            return FormattableString.Invariant($"{Math.Abs(lat.Degrees):00}{lat.DecimalMinutes:00.000000},{FormatHemisphere(lat)}");
        }

        private static string FormatHemisphere(this Latitude lat)
        {
            return lat.Hemisphere == LatitudeHemisphere.North ? "N" : "S";
        }

        private static string FormatLonGga(this Longitude lon)
        {
            // Same layout as latitude, but with three degree digits, so 5 degrees 7.25 minutes
            // east gives "00507.250000,E".
            return FormattableString.Invariant($"{Math.Abs(lon.Degrees):000}{lon.DecimalMinutes:00.000000},{FormatHemisphere(lon)}");
        }

        private static string FormatHemisphere(this Longitude lon)
        {
            return lon.Hemisphere == LongitudeHemisphere.East ? "E" : "W";
        }


        private static string FormatPositionGGA(this Geographic2D pos)
        {
            return pos.Lat.FormatLatGga() + "," + pos.Lon.FormatLonGga();
        }

        private static string FormatXpos(DateTime utcTime, Geographic2D pos, Length majorAxis, Length minorAxis,
            Angle orientation,
            Length depth, Length depthStdDev)
        {
            return string.Join(",", FormatXposParameters(utcTime, pos, majorAxis, minorAxis, orientation, depth, depthStdDev));
        }

        /// <summary>
        /// Each invalid value yields an empty string, which leaves an empty field between commas. A
        /// valid latitude or longitude yields "value,hemisphere", which is two fields. The final
        /// empty element makes the joined text end in a comma, and the caller appends "*" after it.
        /// </summary>
        private static IEnumerable<string> FormatXposParameters(DateTime utcTime, Geographic2D pos, Length majorAxis,
            Length minorAxis,
            Angle orientation, Length depth, Length depthStdDev)
        {
            yield return "$XPOS";
            yield return utcTime.ToString("HHmmss.fff", CultureInfo.InvariantCulture);
            yield return pos.Lat.IsValid ? pos.Lat.FormatLatGga() : string.Empty;
            yield return pos.Lon.IsValid ? pos.Lon.FormatLonGga() : string.Empty;
            yield return majorAxis.IsValid ? majorAxis.Metres.ToString("F3", CultureInfo.InvariantCulture) : string.Empty;
            yield return minorAxis.IsValid ? minorAxis.Metres.ToString("F3", CultureInfo.InvariantCulture) : string.Empty;
            yield return orientation.IsValid ? orientation.DecimalDegrees.ToString("F3", CultureInfo.InvariantCulture) : string.Empty;
            yield return depth.IsValid ? depth.Metres.ToString("F3", CultureInfo.InvariantCulture) : string.Empty;
            yield return depthStdDev.IsValid ? depthStdDev.Metres.ToString("F3", CultureInfo.InvariantCulture) : string.Empty;
            yield return string.Empty;
        }


        public static NavSystemPositionAiding Create(LodestarAiding lodestarAiding, PositionAidingSection section)
        {
            switch (section)
            {
                case PositionAidingSection.GPS:
                    return new NavSystemPositionAiding(lodestarAiding, section,
                        64,
                        "GPS",
                        (observation, elevation, expectedAccuracy) =>
                        {
                            // Follows the NMEA GGA field order: time, position, fix quality 2, 10
                            // satellites, then the expected accuracy in metres in the HDOP field,
                            // then the elevation as altitude in metres.
                            var parts = new StringBuilder(
                                FormattableString.Invariant($"$GPGGA,{observation.UtcTime:HHmmss},{FormatPositionGGA(observation.Geographic2D)},2,10,{expectedAccuracy.Metres:0.0},{elevation.Metres:000.0},M,0,M,0,0*"));
                            // The checksum is computed on text that already ends in "*".
                            // AppendLine then adds the checksum followed by a line ending.
                            parts.AppendLine(NmeaSentence.GetChecksum(parts.ToString()));
                            return parts.ToString();
                        });
                case PositionAidingSection.SUSBL:
                    return new NavSystemPositionAiding(lodestarAiding, section,
                        152, "SUSBL",
                        (observation, elevation, expectedAccuracy) =>
                            PsimSsb.FormatRadiansMessage(observation.UtcTime, "B40", observation.Geographic2D,
                                elevation, expectedAccuracy));
                case PositionAidingSection.XPOS:
                    return new NavSystemPositionAiding(lodestarAiding, section,
                        40, "XPOS",
                        (observation, elevation, expectedAccuracy) =>
                        {
                            // Both error ellipse axes get the same expected accuracy with zero
                            // orientation. Depth is the elevation inverted, and the depth standard
                            // deviation is Invalid, so its field is left empty.
                            var xposMessage = new StringBuilder(
                                $"{FormatXpos(observation.UtcTime, observation.Geographic2D, expectedAccuracy, expectedAccuracy, Angle.Zero, elevation.Inverse(), Length.Invalid)}*");
                            xposMessage.AppendLine(NmeaSentence.GetChecksum(xposMessage.ToString()));
                            return xposMessage.ToString();
                        });
                default:
                    // NONE, like any other section value without a case, throws here.
                    throw new ArgumentOutOfRangeException(nameof(section), section, null);
            }
        }
    }
}
