/*
 * Builds an own-ship record either from the split fields of a received sentence or directly from
 * values, and exposes it through read-only properties and a view model. The text path takes the
 * caller's system time and reads each field at the fixed index given by MessageFields. The value
 * path derives the system time from the POSIX time. ExtractFields reads indices up to 9 without a
 * bounds check, so a shorter array throws IndexOutOfRangeException; CheckLength tests for exactly
 * that length, so call it before the text path.
 */
using System;
using System.Globalization;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    /// <summary>
    /// Typed form of an own-ship information sentence: the name of the ship and the distances from
    /// its reference point to bow, stern, port and starboard, in metres.
    /// </summary>
    public class PKMSOSI : NmeaSentence, IMessageUtc
    {
        /// <summary>
        /// The caller's systemTime is used as it is and is not derived from the parsed PosixTime,
        /// so the two can differ.
        /// </summary>
        public static PKMSOSI Create(TimeSpan systemTime, string[] fields)
        {
            var message = new PKMSOSI(systemTime);
            message.ExtractFields(fields);
            return message;
        }

        /// <summary>
        /// Class is always "H", as in the other records made from values.
        /// </summary>
        public static PKMSOSI Create(int id,
                                     double posixTime,
                                     string shipName,
                                     Length distanceToBow,
                                     Length distanceToStern,
                                     Length distanceToPort,
                                     Length distanceToStarboard,
                                     string optionalInformation)
        {
            // The POSIX time is converted to UTC, as in MessageUtc, and then mapped onto the
            // system clock for the base class.
            var timeSpan = posixTime.FromUnixTime().SystemFromUtc();
            var message = new PKMSOSI(timeSpan)
            {
                PosixTime = posixTime,
                Class = "H",
                Id = id,
                ShipName = shipName,
                DistanceToBow = distanceToBow,
                DistanceToStern = distanceToStern,
                DistanceToPort = distanceToPort,
                DistanceToStarboard = distanceToStarboard,
                OptionalInformation = optionalInformation
            };
            return message;
        }

        /// <summary>
        /// The constructor is private, so instances come only from the two Create overloads.
        /// </summary>
        private PKMSOSI(TimeSpan systemTime) : base(systemTime)
        {
        }

        /// <summary>
        /// Only PosixTime throws on bad text. Id defaults to 0 and an empty or bad distance becomes
        /// Length.Invalid.
        /// </summary>
        private void ExtractFields(string[] fields)
        {
            // The invariant culture makes "1.5" parse the same whatever the machine locale is. A
            // parse failure escapes through Create, so no partial record is returned.
            PosixTime = double.Parse(fields[(int)MessageFields.PosixTime], CultureInfo.InvariantCulture);
            // Class, ShipName and OptionalInformation are kept as raw strings, empty ones
            // included.
            Class = fields[(int)MessageFields.Class];
            Id = ParseInt(fields[(int)MessageFields.Id]);
            ShipName = fields[(int)MessageFields.ShipName];
            DistanceToBow = ParseMetres(fields[(int)MessageFields.DistanceToBow]);
            DistanceToStern = ParseMetres(fields[(int)MessageFields.DistanceToStern]);
            DistanceToPort = ParseMetres(fields[(int)MessageFields.DistanceToPort]);
            DistanceToStarboard = ParseMetres(fields[(int)MessageFields.DistanceToStarboard]);
            OptionalInformation = fields[(int)MessageFields.OptionalInformation];
        }

        /// <summary>
        /// For example, "42" gives 42, while "" or "4x" gives defaultValue. The length test only
        /// skips the parse for empty text, which int.TryParse would reject anyway.
        /// </summary>
        private static int ParseInt(string value, int defaultValue = 0)
        {
            return value.Length > 0 && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var integer)
                ? integer
                : defaultValue;
        }

        /// <summary>
        /// For example, "12.5" gives 12.5 m. NumberStyles.Float also accepts exponents, so "1e1"
        /// gives 10 m.
        /// </summary>
        private static Length ParseMetres(string value)
        {
            return value.Length > 0 && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var metres)
                ? Length.FromMetres(metres)
                : Length.Invalid;
        }

        /// <summary>
        /// The member order gives the field indices, with Header at 0. CheckLength's 10 equals
        /// MessageLength.
        /// </summary>
        private enum MessageFields
        {
            Header,
            PosixTime,
            Class,
            Id,
            ShipName,
            DistanceToBow,
            DistanceToStern,
            DistanceToPort,
            DistanceToStarboard,
            OptionalInformation,
            MessageLength // 10
        }

        public double PosixTime { get; private set; }

        public DateTime MessageUtc => PosixTime.FromUnixTime();

        public string Class { get; private set; }

        public int Id { get; private set; }

        public string ShipName { get; private set; }

        public Length DistanceToBow { get; private set; }

        public Length DistanceToStern { get; private set; }

        public Length DistanceToPort { get; private set; }

        public Length DistanceToStarboard { get; private set; }

        public string OptionalInformation { get; private set; }

        public override DataSentenceViewModel ViewModel => new PKMSOSIViewModel(this);

        /// <summary>
        /// ExtractFields uses indices 0 to 9, which is 10 fields. Extra trailing fields pass this
        /// check and are ignored.
        /// </summary>
        public static bool CheckLength(string[] fields)
        {
            return fields.Length >= (int)MessageFields.MessageLength;
        }
    }
}
