/*
 * Parses a comma-split target line of nine fields into a UsblData sample in geographic degrees,
 * plus the ship position and a UTC timestamp. The constructor checks the field count first, then
 * converts each field by its LqfFields index. DecodeLatitude and DecodeLongitude turn signed
 * degree-minute text into Latitude and Longitude, returning Invalid values on any parse failure.
 * Failures inside the main parse are swallowed, so a caller gets a sentence whose properties are
 * filled only up to the field that failed.
 */
using System;
using System.Globalization;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.IO.Usbl.Models;
using ElleVo.IO.Usbl.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Usbl.DataSentences
{
    internal class LinkQuestLqfDataSentence : UsblDataSentence
    {
        #region Nested type: LQFFields

        /// <summary>
        /// Positions of each field in the split line; MaxLength is the required field count, not a
        /// field.
        /// </summary>
        public enum LqfFields
        {
            TargetNum = 0,
            Date = 1,
            Time = 2,
            ShipLat = 3,
            ShipLon = 4,
            TargetLat = 5,
            TargetLon = 6,
            ShipHdg = 7,
            TargetDepth = 8,
            MaxLength = 9
        }

        #endregion

        public LinkQuestLqfDataSentence(TimeSpan systemTime) : base(systemTime)
        {
        }

        public LinkQuestLqfDataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            // A wrong field count throws before the try, so this exception reaches the caller,
            // unlike the ones raised inside it.
            if (split.Length != (int) LqfFields.MaxLength)
            {
                throw new ArgumentOutOfRangeException();
            }

            try
            {
                UsblData = new UsblData
                {
                    UsblCoordinateSystem = UsblData.UsblCoordinateSystems.GeographicDegrees,
                    UsblDataType = UsblData.UsblDataTypes.Raw
                };

                // Target Number
                Id = split[(int) LqfFields.TargetNum];
                var splitter = new[] {'/', ':'};
                var dates = split[(int) LqfFields.Date].Split(splitter);
                var times = split[(int) LqfFields.Time].Split(splitter);

                // This throw is caught below, leaving only UsblData and Id set when the date or
                // time does not split into exactly three parts.
                if (dates.Length != 3 || times.Length != 3)
                {
                    throw new ArgumentOutOfRangeException();
                }
                    
                MessageTime = new TimeSpan(int.Parse(times[0]), int.Parse(times[1]), int.Parse(times[2]));
                // Date parts are read as month/day/year: dates[2] is the year, dates[0] the month
                // and dates[1] the day. They are combined with the same time parts and marked UTC.
                DateTime = new DateTime(int.Parse(dates[2]), int.Parse(dates[0]), int.Parse(dates[1]),
                    int.Parse(times[0]), int.Parse(times[1]), int.Parse(times[2]), DateTimeKind.Utc);

                ShipGeographic2D = new Geographic2D(DecodeLatitude(split[(int) LqfFields.ShipLat]),
                    DecodeLongitude(split[(int) LqfFields.ShipLon]))
                {
                    CrsCode = Geodesy.Instance.WGS84.CrsCode
                };

                // Target latitude and longitude go into X and Y as decimal degrees, matching the
                // GeographicDegrees system set above. Depth is parsed as metres and heading as
                // degrees, both with the invariant culture.
                UsblData.UsblDataX = DecodeLatitude(split[(int) LqfFields.TargetLat]).DecimalDegrees;
                UsblData.UsblDataY = DecodeLongitude(split[(int) LqfFields.TargetLon]).DecimalDegrees;
                UsblData.UsblDataZ = new Length(double.Parse(split[(int) LqfFields.TargetDepth], CultureInfo.InvariantCulture), LengthUnit.Metres).Metres;
                UsblData.VesselHeading = new Angle(double.Parse(split[(int) LqfFields.ShipHdg], CultureInfo.InvariantCulture), AngleUnit.Degrees);
            }
            catch
            {
                // Do nothing
            }
        }

        #region "Properties"

        public DateTime DateTime { get; set; }

        public Geographic2D ShipGeographic2D { get; set; }

        #endregion "Properties"

        #region "Overrides"

        public override DataSentenceViewModel ViewModel => new LinkQuestLqfDataSentenceViewModel(this);

        /// <summary>
        /// A leading minus selects South and every minus is removed. Everything before the last two
        /// digits ahead of the first dot is degrees, and the rest is minutes. For -4530.25 the dot
        /// is at 4, so 45 and 30.25 go to ToDecimalDegrees with South. With two or fewer digits
        /// before the dot, or no dot at all, the whole text is minutes with zero degrees. Empty or
        /// non-numeric text returns Latitude.Invalid.
        /// </summary>
        private Latitude DecodeLatitude(string latStr)
        {
            try
            {
                var latHem = LatitudeHemisphere.North;
                if (latStr[0] == '-')
                    // Remember minus means S
                {
                    latHem = LatitudeHemisphere.South;
                    latStr = latStr.Replace("-", "");
                }

                var dotPos = latStr.IndexOf('.');
                var deg = dotPos - 2;

                if (deg > 0)
                {
                    // int degrees, double minutes, LatitudeHemisphere hemisphere
                    return new Latitude(Latitude.ToDecimalDegrees(int.Parse(latStr.Substring(0, deg)),
                        double.Parse(latStr.Substring(deg), CultureInfo.InvariantCulture), latHem));
                }
                return new Latitude(Latitude.ToDecimalDegrees(0,
                    double.Parse(latStr, CultureInfo.InvariantCulture), latHem));
            }
            catch
            {
                return Latitude.Invalid;
            }
        }

        /// <summary>
        /// Same rules as DecodeLatitude, with minus selecting West: -12345.5 gives degrees 123 and
        /// minutes 45.5.
        /// </summary>
        private Longitude DecodeLongitude(string lonStr)
        {
            try
            {
                var lonHem = LongitudeHemisphere.East;
                if (lonStr[0] == '-')
                    // Remember minus means W
                {
                    lonHem = LongitudeHemisphere.West;
                    lonStr = lonStr.Replace("-", "");
                }

                var dotPos = lonStr.IndexOf('.');
                var deg = dotPos - 2;

                if (deg > 0)
                {
                    // int degrees, double minutes, LongitudeHemisphere hemisphere
                    return new Longitude(Longitude.ToDecimalDegrees(int.Parse(lonStr.Substring(0, deg)),
                        double.Parse(lonStr.Substring(deg), CultureInfo.InvariantCulture), lonHem));
                }

                return new Longitude(Longitude.ToDecimalDegrees(0,
                    double.Parse(lonStr, CultureInfo.InvariantCulture), lonHem));
            }
            catch
            {
                return Longitude.Invalid;
            }
        }

        #endregion "Overrides"
    }
}
