/*
 * Turns one comma- and star-split CRD sentence into a single sensor reading from one station. The
 * constructor reads an optional time of day, the station id and a type code. The Helpers extension
 * maps the code to CrdDataType, and a switch fills only the nullable measurement property for that
 * type; pitch-roll fills both Pitch and Roll. NasnetCrdFields gives the array index of each token,
 * and MessageUtc turns the parsed time of day into a full UTC date through TimeController.
 */
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Globalization;

namespace ElleVo.IO.Nasnet.DataSentences
{
    /// <summary>
    /// The numeric values are explicit, so reordering the members does not change the integer
    /// behind each type.
    /// </summary>
    public enum CrdDataType : Int32
    {
        Temperature = 0,
        PitchRoll = 1,
        Heading = 2,
        Pressure = 3,
        Depth = 4
    }

    /// <summary>
    /// These are positions in the token array. Because the message is split on '*' as well as ',',
    /// the checksum is a token of its own. A single-value sentence therefore has its checksum at
    /// index 5, while a PR sentence has its roll value at index 5 and its checksum at index 6.
    /// </summary>
    internal enum NasnetCrdFields : Int32
    {
        MessageId,
        MessageTime,
        StationId,
        DataType,
        DataValue,
        DataValue2OrChecksum,
        Checksum
    }

    internal static class Helpers
    {
        /// <summary>
        /// The match is exact and case-sensitive, so "t" or " T" gives null. The constructor relies
        /// on that null to reject the sentence.
        /// </summary>
        public static CrdDataType? ToCrdDataType(this string s)
        {
            switch (s)
            {
                case "T":
                    return CrdDataType.Temperature;
                case "PR":
                    return CrdDataType.PitchRoll;
                case "H":
                    return CrdDataType.Heading;
                case "P":
                    return CrdDataType.Pressure;
                case "D":
                    return CrdDataType.Depth;
                default:
                    return null;
            }
        }
    }

    public class NasnetCrdDataSentence : NmeaSentence, IMessageUtc
    {
        /// <summary>
        /// The split array needs at least six entries, which the decoder checks before calling. A
        /// time token of five characters or fewer leaves UtcTimeOfDay at its default of zero. A
        /// missing or malformed data value makes double.Parse throw, and so does a missing roll in
        /// a PR sentence.
        /// </summary>
        public NasnetCrdDataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            // It is possible that the sentence could have no time

            if (split[(int)NasnetCrdFields.MessageTime].Length > 5)
                this.UtcTimeOfDay = NmeaUtilities.ParseTimeOfDay(split[(int)NasnetCrdFields.MessageTime]);

            this.StationId = split[(int)NasnetCrdFields.StationId];

            var dataType = split[(int)NasnetCrdFields.DataType].ToCrdDataType();

            // An unknown type code aborts construction rather than producing a sentence with no
            // value set.
            if (!dataType.HasValue)
                throw new ArgumentException("Invalid CRD data type");

            this.DataType = dataType.Value;

            // Invariant culture means a dot is always the decimal separator. NumberStyles.Any also
            // accepts a sign, surrounding spaces and an exponent.
            var dataValue = double.Parse(split[(int)NasnetCrdFields.DataValue], NumberStyles.Any, CultureInfo.InvariantCulture);

            switch (dataType)
            {
                case CrdDataType.Temperature:
                    this.Temperature = ElleVo.Common.Units.Temperature.FromCelcius(dataValue);
                    break;

                case CrdDataType.PitchRoll:
                    this.Pitch = Angle.FromDegrees(dataValue);
                    // Only pitch-roll sentences read the second value; every other type leaves
                    // that token as the checksum and ignores it.
                    var rollValue = double.Parse(split[(int)NasnetCrdFields.DataValue2OrChecksum], NumberStyles.Any, CultureInfo.InvariantCulture);
                    this.Roll = Angle.FromDegrees(rollValue);
                    break;

                case CrdDataType.Heading:
                    this.Heading = Angle.FromDegrees(dataValue);
                    break;

                case CrdDataType.Pressure:
                    this.Pressure = ElleVo.Common.Units.Pressure.FromBars(dataValue);
                    break;

                case CrdDataType.Depth:
                    this.Depth = Length.FromMetres(dataValue);
                    break;
            }
        }

        public string SentenceId => "PNASCRD";
        public TimeSpan UtcTimeOfDay { get; protected set; }
        /// <summary>
        /// This is recomputed on every read from the stored time of day, so changing UtcTimeOfDay
        /// changes MessageUtc.
        /// </summary>
        public DateTime MessageUtc => TimeController.UtcDateTimeFromUtcTimeOfDay(this.UtcTimeOfDay);
        public string StationId { get; protected set; }
        public CrdDataType DataType { get; protected set; }
        /// <summary>
        /// Only the property that matches DataType is set; the rest stay null.
        /// </summary>
        public Temperature? Temperature { get; set; }
        public Angle? Heading { get; set; }
        public Angle? Pitch { get; set; }
        public Angle? Roll { get; set; }
        public Pressure? Pressure { get; set; }
        public Length? Depth { get; set; }
    }
}
