namespace ElleVo.IO.Hydrins.DataSentences
{
    using ElleVo.Common.Units;

    using System;
    using System.Globalization;

    /// <summary>
    /// Submergence GP1 message.
    /// </summary>
    public class SubmergenceGp1Message
    {
        /// <summary>
        /// The message type.
        /// </summary>
        public const string MessageType = "SUBGP1";

        /// <summary>
        /// Enumerates the possible data fields in GP1.
        /// </summary>
        private enum Gp1Fields
        {
            Header = 0,
            MessageType = 1,
            Utc = 2,
            Lat = 3,
            Long = 4,
            RngToBtm = 5,
            Alt = 6,
            EastSpd = 7,
            NorthSpd = 8,
            VertSpd = 9,
            SpdThruWater = 10,
            Hdg = 11,
            Roll = 12,
            Pitch = 13,
            Xv1LongVel = 14,
            Xv2TransVel = 15,
            InsAlgoStatus1 = 16,
            InsAlgoStatus2 = 17,
            /// <summary>
            /// Not a field; it is the minimum token count required, one past the last index.
            /// </summary>
            NumberOfFields = 18,
        }

        /// <summary>
        /// Whether created from the message text.
        /// </summary>
        private bool isDecoded;

        /// <summary>
        /// Initializes a new instance of the <see cref="SubmergenceGp1Message"/> class.
        /// </summary>
        public SubmergenceGp1Message()
        {
            // Every value starts Invalid so observations built before decoding are skipped rather
            // than reported as zero.
            this.isDecoded = false;

            this.UtcTime = TimeSpan.Zero;
            this.Latitude = Latitude.Invalid;
            this.Longitude = Longitude.Invalid;
            this.RangeToBottom = Length.Invalid;
            this.Altitude = Length.Invalid;
            this.EastSpeed = Speed.Invalid;
            this.NorthSpeed = Speed.Invalid;
            this.VerticalSpeed = Speed.Invalid;
            this.SpeedThruWater = Speed.Invalid;
            this.Heading = Angle.Invalid;
            this.Roll = Angle.Invalid;
            this.Pitch = Angle.Invalid;
            this.Xv1LongitudinalVelocity = Speed.Invalid;
            this.Xv2TransverseVelocity = Speed.Invalid;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SubmergenceGp1Message"/> class.
        /// <para>
        /// Decodes it from the given data.
        /// </para>
        /// </summary>
        /// <param name="split">The data split to CSV tokens.</param>
        public SubmergenceGp1Message(string[] split)
            : this()
        {
            this.Decode(split);
        }

        #region Submergence GP1 properties
        /// <summary>
        /// Gets or sets the UTC time from midnight.
        /// </summary>
        /// <value>
        /// The UTC time.
        /// </value>
        public TimeSpan UtcTime { get; set; }

        /// <summary>
        /// Gets or sets the latitude.
        /// </summary>
        /// <value>
        /// The latitude.
        /// </value>
        public Latitude Latitude { get; set; }

        /// <summary>
        /// Gets or sets the longitude.
        /// </summary>
        /// <value>
        /// The longitude.
        /// </value>
        public Longitude Longitude { get; set; }

        /// <summary>
        /// Gets or sets the range to bottom.
        /// </summary>
        /// <value>
        /// The range to bottom.
        /// </value>
        public Length RangeToBottom { get; set; }

        /// <summary>
        /// Gets or sets the altitude.
        /// </summary>
        /// <value>
        /// The altitude.
        /// </value>
        public Length Altitude { get; set; }

        /// <summary>
        /// Gets or sets the east speed.
        /// </summary>
        /// <value>
        /// The east speed.
        /// </value>
        public Speed EastSpeed { get; set; }

        /// <summary>
        /// Gets or sets the north speed.
        /// </summary>
        /// <value>
        /// The north speed.
        /// </value>
        public Speed NorthSpeed { get; set; }

        /// <summary>
        /// Gets or sets the vertical speed.
        /// </summary>
        /// <value>
        /// The vertical speed.
        /// </value>
        public Speed VerticalSpeed { get; set; }

        /// <summary>
        /// Gets or sets the speed thru water.
        /// </summary>
        /// <value>
        /// The speed thru water.
        /// </value>
        public Speed SpeedThruWater { get; set; }

        /// <summary>
        /// Gets or sets the heading.
        /// </summary>
        /// <value>
        /// The heading.
        /// </value>
        public Angle Heading { get; set; }

        /// <summary>
        /// Gets or sets the roll.
        /// </summary>
        /// <value>
        /// The roll.
        /// </value>
        public Angle Roll { get; set; }

        /// <summary>
        /// Gets or sets the pitch.
        /// </summary>
        /// <value>
        /// The pitch.
        /// </value>
        public Angle Pitch { get; set; }

        /// <summary>
        /// Gets or sets the xv1 longitudinal velocity.
        /// </summary>
        /// <value>
        /// The xv1 longitudinal velocity.
        /// </value>
        public Speed Xv1LongitudinalVelocity { get; set; }

        /// <summary>
        /// Gets or sets the xv2 transverse velocity.
        /// </summary>
        /// <value>
        /// The xv2 transverse velocity.
        /// </value>
        public Speed Xv2TransverseVelocity { get; set; }

        /// <summary>
        /// Gets or sets the INS algo status flag1.
        /// 16 bit value where zero indicates not initialised or running.
        /// </summary>
        /// <value>
        /// The status of the INS ALGO flag1.
        /// </value>
        public int InsAlgoStatus1 { get; set; }

        /// <summary>
        /// Gets or sets the INS algo status flag2.
        /// 16 bit value where zero indicates not initialised or running.
        /// </summary>
        /// <value>
        /// The status of the INS ALGO flag2.
        /// </value>
        public int InsAlgoStatus2 { get; set; }
        #endregion Submergence GP1 properties

        #region Calculated Fields
        /// <summary>
        /// Gets a value indicating whether this <see cref="SubmergenceGp1Message"/> is parsed.
        /// </summary>
        /// <value>
        /// <c>true</c> if parsed; otherwise, <c>false</c>.
        /// </value>
        public bool IsDecoded
        {
            get
            {
                return this.isDecoded;
            }
        }
        #endregion Calculated Fields

        #region Static Methods
        /// <summary>
        /// Determines whether the message with the specified split is a group 1 message.
        /// </summary>
        /// <param name="split">The split.</param>
        /// <returns>
        ///   <c>true</c> if the specified split is group 1; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsGp1(string[] split)
        {
            return split[1].Equals(SubmergenceGp1Message.MessageType);
        }
        #endregion Static Methods

        /// <summary>
        /// Decodes the specified split data-in to this instance.
        /// <para>NOTE: Assumes that the check sum validation has succeeded.</para>
        /// </summary>
        /// <param name="split">The split.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">Message split array too short.</exception>
        /// <exception cref="System.ArgumentException">message header is not $PIXSE</exception>
        public void Decode(string[] split)
        {
            // Check the message array to the correct size
            if (split.Length < (int)Gp1Fields.NumberOfFields)
            {
                // A short sentence throws before any property changes, so earlier decoded values
                // stay intact.
                throw new ArgumentOutOfRangeException();
            }

            // check header
            if (!split[(int)Gp1Fields.Header].EndsWith("XSE"))
            {
                throw new ArgumentException();
            }

            // check message type
            if (!IsGp1(split))
            {
                throw new ArgumentException();
            }

            // UTC Time
            if (split[(int)Gp1Fields.Utc].Length > 5)
            {
                int hour = int.Parse(split[(int)Gp1Fields.Utc].Substring(0, 2));
                int minutes = int.Parse(split[(int)Gp1Fields.Utc].Substring(2, 2));
                // Parsed with the invariant culture, so the point in the seconds is always read as
                // the decimal separator.
                double seconds = double.Parse(split[(int)Gp1Fields.Utc].Substring(4), CultureInfo.InvariantCulture);

                int actSec = (int)seconds;
                // Fractional seconds are truncated to whole milliseconds, for example 12.3456
                // seconds gives 12 seconds and 345 ms.
                int milli = (int)((seconds - actSec) * 1000);
                // The day count is zero, so the time stays within one day as long as the hours are
                // below 24.
                this.UtcTime = new TimeSpan(0, hour, minutes, actSec, milli);
            }

            // Geodetics
            this.Latitude = new Latitude(split[(int)Gp1Fields.Lat], CultureInfo.InvariantCulture);
            this.Longitude = new Longitude(split[(int)Gp1Fields.Long], CultureInfo.InvariantCulture);
            this.RangeToBottom = Length.Parse(split[(int)Gp1Fields.RngToBtm], CultureInfo.InvariantCulture, LengthUnit.Metres);
            this.Altitude = Length.Parse(split[(int)Gp1Fields.Alt], CultureInfo.InvariantCulture, LengthUnit.Metres);

            // Speeds
            this.EastSpeed = Speed.Parse(split[(int)Gp1Fields.EastSpd], CultureInfo.InvariantCulture, SpeedUnit.MetresPerSecond);
            this.NorthSpeed = Speed.Parse(split[(int)Gp1Fields.NorthSpd], CultureInfo.InvariantCulture, SpeedUnit.MetresPerSecond);
            this.VerticalSpeed = Speed.Parse(split[(int)Gp1Fields.VertSpd], CultureInfo.InvariantCulture, SpeedUnit.MetresPerSecond);
            // No unit is given here, unlike the other speeds, so Speed.Parse uses its own default.
            this.SpeedThruWater = Speed.Parse(split[(int)Gp1Fields.SpdThruWater], CultureInfo.InvariantCulture);

            // Attitude
            this.Heading = new Angle(split[(int)Gp1Fields.Hdg], CultureInfo.InvariantCulture, AngleUnit.DEG);
            this.Roll = new Angle(split[(int)Gp1Fields.Roll], CultureInfo.InvariantCulture, AngleUnit.DEG);
            this.Pitch = new Angle(split[(int)Gp1Fields.Pitch], CultureInfo.InvariantCulture, AngleUnit.DEG);

            // Vehicle Referenced Speeds
            this.Xv1LongitudinalVelocity = Speed.Parse(split[(int)Gp1Fields.Xv1LongVel], CultureInfo.InvariantCulture, SpeedUnit.MetresPerSecond);
            this.Xv2TransverseVelocity = Speed.Parse(split[(int)Gp1Fields.Xv2TransVel], CultureInfo.InvariantCulture, SpeedUnit.MetresPerSecond);

            // Both status words are hexadecimal, for example "00FF" is 255; an empty field throws
            // here after all other fields were already overwritten.
            this.InsAlgoStatus1 = int.Parse(split[(int)Gp1Fields.InsAlgoStatus1], NumberStyles.HexNumber);
            this.InsAlgoStatus2 = int.Parse(split[(int)Gp1Fields.InsAlgoStatus2], NumberStyles.HexNumber);

            // Set last, so any parse failure above leaves the message undecoded even though some
            // properties were already replaced.
            this.isDecoded = true;
        }
    }
}
