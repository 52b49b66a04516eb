/*
 * Parses comma-split GAPS $PTSA sentences into a UsblData position plus a frame number, a UTC
 * timestamp, a transponder id and validity flags. Create checks the header and builds one of three
 * derived classes. Each derived constructor first runs the base (systemTime, split) constructor,
 * which runs the defaults constructor and then parses the fields shared by all variants. The
 * derived constructor then sets GapsMessageType and parses its own position and depth fields.
 * Parse errors in either stage are swallowed, so a sentence can come back with only some fields
 * filled and the rest at their defaults.
 */
namespace ElleVo.IO.Usbl.DataSentences
{
    using System;
    using System.Globalization;
    using ElleVo.Common.Units;
    using ElleVo.IO.Usbl.Models;
    using ElleVo.NavViewCore.Observations.ViewModels;
    using ElleVo.IO.Usbl.ViewModels;

    /// <summary>
    /// Gaps PTSA sentence base class
    /// </summary>
    public abstract class GapsPtsaDataSentence : UsblDataSentence
    {
        #region Public Enums

        /// <summary>
        /// This enum is used for the 
        /// the type of $PTSA that remains in the GAPS message definition.
        /// </summary>
        public enum GapsMessageTypes
        {
            /// <summary>
            /// Unknown comes from the defaults constructor, and each derived constructor replaces
            /// it with its own member.
            /// </summary>
            Unknown = 0,
            Ptsag = 1,
            Ptsax = 2,
            Ptsay = 3
        }

        /// <summary>
        /// This enumeration is used to describe the 
        /// format of the $PTSA message.
        /// </summary>
        public enum PtsaFields
        {
            /// <summary>
            /// Indices into the split array for the X/Y variants; NumOfFields is the minimum array
            /// length that Create and the constructors check.
            /// </summary>
            Header = 0,
            RecurrenceFrame = 1,
            Time = 2,
            Day = 3,
            Month = 4,
            Year = 5,
            Transponder = 6,
            X = 7,
            Y = 8,
            PositionValidity = 9,
            DepthCalculated = 10,
            DepthValidity = 11,
            DepthSensor = 12,
            NumOfFields = 13
        }

        /// <summary>
        /// This enumeration is used to describe the 
        /// format of the $PTSAG message.
        /// </summary>
        public enum PtsagFields
        {
            /// <summary>
            /// Same layout as PtsaFields, except that X and Y become four latitude/longitude
            /// fields, so every later index shifts by two and the minimum length rises to 15.
            /// </summary>
            Header = 0,
            RecurrenceFrame = 1,
            Time = 2,
            Day = 3,
            Month = 4,
            Year = 5,
            Transponder = 6,
            Latitude = 7,
            LatHemisphere = 8,
            Longitude = 9,
            LonHemisphere = 10,
            PositionValidity = 11,
            DepthCalculated = 12,
            DepthValidity = 13,
            DepthSensor = 14,
            NumOfFields = 15
        }

        #endregion

        #region Public Statis Functions

        /// <summary>
        /// Requires at least 13 fields and a header starting with $PTSA, then chooses a class by
        /// the exact header; Data and Latency are set by initializers after the constructor has
        /// parsed. A header such as $PTSAZ, or $PTSA alone, passes the prefix check but falls to
        /// the default branch. A $PTSAG sentence with 13 or 14 fields passes here and is rejected
        /// by the GapsPtsagDataSentence constructor instead.
        /// </summary>
        public static GapsPtsaDataSentence Create(TimeSpan systemTime, string[] split, byte[] data, TimeSpan latency)
        {
            if (split.Length < (int)PtsaFields.NumOfFields)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (false == split[(int)PtsaFields.Header].StartsWith("$PTSA"))
            {
                throw new ArgumentException();
            }

            switch (split[(int)PtsaFields.Header])
            {
                case "$PTSAG":
                    return new GapsPtsagDataSentence(systemTime, split) { Data = data, Latency = latency };

                case "$PTSAY":
                    return new GapsPtsayDataSentence(systemTime, split) { Data = data, Latency = latency };

                case "$PTSAX":
                    return new GapsPtsaxDataSentence(systemTime, split) { Data = data, Latency = latency };

                default:
                    throw new ArgumentOutOfRangeException("Coordinate System");
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Construction - intialize defaults
        /// </summary>
        /// <param name="systemTime"></param>
        public GapsPtsaDataSentence(TimeSpan systemTime)
            : base(systemTime)
        {
            // These defaults remain when parsing fails: metres as the length unit, a tick-zero UTC
            // time, zero frame number and validity flags, and an invalid sensor depth.
            this.UsblData = new UsblData();
            this.UsblData.LengthUnit = LengthUnit.Metre;
            this.GapsMessageType = GapsMessageTypes.Unknown;
            this.RecurrenceFrameNumber = 0;
            this.MessageDateTime = new DateTime(0, DateTimeKind.Utc);
            this.PositionValidity = 0;
            this.DepthValidity = 0;
            this.DepthSensor = Length.Invalid;
        }

        /// <summary>
        /// Construction
        /// </summary>
        /// <param name="systemTime"></param>
        /// <param name="split"></param>
        public GapsPtsaDataSentence(TimeSpan systemTime, string[] split)
            : this(systemTime)
        {
            if (split.Length < (int)PtsaFields.NumOfFields)
            {
                throw new ArgumentOutOfRangeException();
            }

            try
            {
                // The first character of the frame field is skipped, so only the rest of the field
                // must parse as an integer.
                this.RecurrenceFrameNumber = Int32.Parse(split[(int)PtsaFields.RecurrenceFrame].Substring(1));

                //Time in HHMMSS.ss as Hour, Minute, Seconds, Milliseconds
                Int32 hours = Int32.Parse(split[(int)PtsaFields.Time].Substring(0, 2));
                Int32 minutes = Int32.Parse(split[(int)PtsaFields.Time].Substring(2, 2));
                double seconds_all = double.Parse(split[(int)PtsaFields.Time].Substring(4), CultureInfo.InvariantCulture);
                Int32 seconds = (Int32)seconds_all;
                // Example: Time 093015.50 gives hours 9, minutes 30, seconds_all 15.5, seconds 15
                // and milliseconds 500; the cast truncates rather than rounds.
                Int32 milliseconds = (Int32)((seconds_all - seconds) * 1000);

                Int32 day = Int32.Parse(split[(int)PtsaFields.Day]);
                Int32 month = Int32.Parse(split[(int)PtsaFields.Month]);
                Int32 year = Int32.Parse(split[(int)PtsaFields.Year]);

                // Out-of-range values make the DateTime constructor throw, and the catch keeps the
                // tick-zero default.
                this.MessageDateTime = new DateTime(year, month, day, hours, minutes, seconds, milliseconds, DateTimeKind.Utc);

                // Id is assigned last, so any earlier parse failure leaves it unassigned by this
                // constructor.
                this.Id = split[(int)PtsaFields.Transponder];
            }
            catch
            {
                //This may not be a legitimate message; values parsed so far are kept.
            }
        }

        #endregion

        #region Public Properties

        public GapsMessageTypes GapsMessageType { get; protected set; }

        public int RecurrenceFrameNumber { get; protected set; }

        public DateTime MessageDateTime { get; protected set; }

        public int PositionValidity { get; protected set; }

        public int DepthValidity { get; protected set; }

        public Length DepthSensor { get; protected set; }

        /// <summary>
        /// A new view model is built on every read.
        /// </summary>
        public override DataSentenceViewModel ViewModel
        {
            get
            {
                return new GapsPtsaDataSentenceViewModel(this);
            }
        }

        #endregion
    }
}
