/*
 * Holds one PKMSWPT sentence describing a track leg from an origin position to a destination
 * position, together with a cross-track offset. Create(systemTime, fields) parses a split
 * sentence, and the typed Create derives the system time from posixTime. Positions are stored as
 * WGS84 latitude and longitude. WorkingOrigin and WorkingDestination convert them through the
 * shared Geodesy instance on every read, and the geographic observation methods use these
 * converted points. Every numeric field has a fallback, so a malformed number does not make
 * parsing throw.
 */
using System;
using System.Globalization;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public class PKMSWPT : NmeaSentence, IMessageUtc
    {
        /// <summary>
        /// The array needs at least 13 entries (see CheckLength); a shorter one makes indexing
        /// throw IndexOutOfRangeException.
        /// </summary>
        public static PKMSWPT Create(TimeSpan systemTime, string[] fields)
        {
            var message = new PKMSWPT(systemTime);
            message.ExtractFields(fields);
            return message;
        }

        /// <summary>
        /// Latitudes and longitudes are taken as signed degrees, and Class is fixed to "H".
        /// </summary>
        public static PKMSWPT Create(int id,
                                     double posixTime,
                                     Latitude originLatitude,
                                     Longitude originLongitude,
                                     Latitude destinationLatitude,
                                     Longitude destinationLongitude,
                                     Length crossTrackOffset)
        {
            var timeSpan = posixTime.FromUnixTime().SystemFromUtc();
            var message = new PKMSWPT(timeSpan)
            {
                PosixTime = posixTime,
                Class = "H",
                Id = id,
                OriginLatitude = originLatitude,
                OriginLongitude = originLongitude,
                DestinationLatitude = destinationLatitude,
                DestinationLongitude = destinationLongitude,
                CrossTrackOffset = crossTrackOffset
            };
            return message;
        }

        private PKMSWPT(TimeSpan systemTime) : base(systemTime)
        {
        }

        private void ExtractFields(string[] fields)
        {
            // The time is parsed with NumberStyles.Float only, so unlike the helper parsers below,
            // a value containing a thousands separator fails to parse and reads as 0.
            double posixTime;  // out parameter from TryParse, 0 when the field is empty or malformed
            double.TryParse(fields[(int)MessageFields.PosixTime], NumberStyles.Float, CultureInfo.InvariantCulture, out posixTime);
            PosixTime = posixTime;
            Class = fields[(int)MessageFields.Class];
            int id;  // out parameter from TryParse, 0 when the field is empty or malformed
            int.TryParse(fields[(int)MessageFields.Id], NumberStyles.Integer, CultureInfo.InvariantCulture, out id);
            Id = id;

            // Each coordinate is read unsigned and negated when its hemisphere field is exactly
            // "S" or "W", so an origin of "60.25","N" and "5.5","W" gives 60.25 and -5.5. The sign
            // is applied to whatever ParseLatitude or ParseLongitude returned.
            OriginLatitude = ParseLatitude(fields[(int)MessageFields.OriginLatitude]);
            if (fields[(int)MessageFields.OriginNSHemisphere] == "S") OriginLatitude *= -1;

            OriginLongitude = ParseLongitude(fields[(int)MessageFields.OriginLongitude]);
            if (fields[(int)MessageFields.OriginEWHemisphere] == "W") OriginLongitude *= -1;

            DestinationLatitude = ParseLatitude(fields[(int)MessageFields.DestinationLatitude]);
            if (fields[(int)MessageFields.DestinationNSHemisphere] == "S") DestinationLatitude *= -1;

            DestinationLongitude = ParseLongitude(fields[(int)MessageFields.DestinationLongitude]);
            if (fields[(int)MessageFields.DestinationEWHemisphere] == "W") DestinationLongitude *= -1;

            CrossTrackOffset = ParseLength(fields[(int)MessageFields.CrossTrackOffset]);
        }

        /// <summary>
        /// Reads metres in the invariant culture, allowing an exponent and thousands separators;
        /// blank text gives Length.Invalid.
        /// </summary>
        private static Length ParseLength(string value)
        {
            double metres;  // out parameter from TryParse
            if (value.Length > 0 && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out metres))
            {
                return Length.FromMetres(metres);
            }
            else
            {
                return Length.Invalid;
            }
        }

        /// <summary>
        /// Blank or unparsable degrees give Latitude.Invalid; ParseLongitude below does the same
        /// and returns Longitude.Invalid.
        /// </summary>
        private static Latitude ParseLatitude(string value)
        {
            double degrees;  // out parameter from TryParse
            if (value.Length > 0 && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out degrees))
            {
                return Latitude.FromDegrees(degrees);
            }
            else
            {
                return Latitude.Invalid;
            }
        }

        private static Longitude ParseLongitude(string value)
        {
            double degrees;  // out parameter from TryParse
            if (value.Length > 0 && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out degrees))
            {
                return Longitude.FromDegrees(degrees);
            }
            else
            {
                return Longitude.Invalid;
            }
        }

        /// <summary>
        /// Positions after the comma split, with Header at index 0; MessageLength, 13, is the count
        /// CheckLength requires.
        /// </summary>
        private enum MessageFields
        {
            Header,
            PosixTime,
            Class,
            Id,
            OriginLatitude,
            OriginNSHemisphere,
            OriginLongitude,
            OriginEWHemisphere,
            DestinationLatitude,
            DestinationNSHemisphere,
            DestinationLongitude,
            DestinationEWHemisphere,
            CrossTrackOffset,
            MessageLength // 13
        }
        public double PosixTime { get; private set; }

        public DateTime MessageUtc => PosixTime.FromUnixTime();

        public string Class { get; private set; }

        public int Id { get; private set; }

        public Latitude OriginLatitude { get; private set; }

        public Longitude OriginLongitude { get; private set; }

        /// <summary>
        /// Builds a WGS84 point from the stored origin and converts it with
        /// Geodesy.Instance.WGS84.ToWorking. Nothing is cached, so every read repeats the
        /// conversion.
        /// </summary>
        public Geographic2D WorkingOrigin
        {
            get
            {
                var origin = new Geographic2D(OriginLatitude, OriginLongitude, GeodeticConstants.WGS84Geo2DCrsCode);
                return Geodesy.Instance.WGS84.ToWorking(origin);
            }
        }

        public Latitude DestinationLatitude { get; private set; }

        public Longitude DestinationLongitude { get; private set; }

        /// <summary>
        /// Applies the same uncached conversion to the destination.
        /// </summary>
        public Geographic2D WorkingDestination
        {
            get
            {
                var destination = new Geographic2D(DestinationLatitude, DestinationLongitude, GeodeticConstants.WGS84Geo2DCrsCode);
                return Geodesy.Instance.WGS84.ToWorking(destination);
            }
        }

        public Length CrossTrackOffset { get; private set; }

        public override DataSentenceViewModel ViewModel => new PKMSWPTViewModel(this);

        /// <summary>
        /// Both geographic observations carry the converted working points, not the raw WGS84
        /// values, stamped with ActualSystemTime.
        /// </summary>
        public Geographic2DObservation ToOriginGeographic2DObservation()
        {
            return new Geographic2DObservation(ActualSystemTime, WorkingOrigin);
        }

        public Geographic2DObservation ToDestinationGeographic2DObservation()
        {
            return new Geographic2DObservation(ActualSystemTime, WorkingDestination);
        }

        /// <summary>
        /// The offset is passed on as stored, including Length.Invalid when the field was blank.
        /// </summary>
        public DistanceObservation ToCrossTrackObservation()
        {
            return new DistanceObservation(ActualSystemTime, CrossTrackOffset);
        }

        public static bool CheckLength(string[] fields)
        {
            return fields.Length >= 13;
        }
    }
}
