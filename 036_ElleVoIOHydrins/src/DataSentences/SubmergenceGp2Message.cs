namespace ElleVo.IO.Hydrins.DataSentences
{
    using ElleVo.Common.Units;

    using System;
    using System.Globalization;

    /// <summary>
    /// Submergence GP2 message.
    /// </summary>
    public class SubmergenceGp2Message
    {
        /// <summary>
        /// The message type.
        /// </summary>
        private const string MessageType = "SUBGP2";

        /// <summary>
        /// Enumerates the possible data fields in GP2.
        /// </summary>
        private enum Gp2Fields
        {
            Header = 0,
            MessageType = 1,
            LatStdDev = 2,
            LonStdDev = 3,
            RngToBtmStdDev = 4,
            AltStdDev = 5,
            EastSpdStdDev = 6,
            NorthSpdStdDev = 7,
            VertSpdStdDev = 8,
            SpdThruWaterStdDev = 9,
            HdgStdDev = 10,
            RollStdDev = 11,
            PitchStdDev = 12,
            Xv1LongVelStdDev = 13,
            Xv2TransVelStdDev = 14,
            NumberOfFields = 15,
        }

        /// <summary>
        /// Whether created from the message text.
        /// </summary>
        private bool isDecoded;

        /// <summary>
        /// Initializes a new instance of the <see cref="SubmergenceGp2Message"/> class.
        /// </summary>
        public SubmergenceGp2Message()
        {
            // All values start Invalid; observations built before group 2 arrives carry Invalid
            // standard deviations.
            this.isDecoded = false;

            this.LatitudeStdDev = Length.Invalid;
            this.LongitudeStdDev = Length.Invalid;
            this.RangeToBottomStdDev = Length.Invalid;
            this.AltitudeStdDev = Length.Invalid;
            this.EastSpeedStdDev = Speed.Invalid;
            this.NorthSpeedStdDev = Speed.Invalid;
            this.VerticalSpeedStdDev = Speed.Invalid;
            this.SpeedThruWaterStdDev = Speed.Invalid;
            this.HeadingStdDev = Angle.Invalid;
            this.RollStdDev = Angle.Invalid;
            this.PitchStdDev = Angle.Invalid;
            this.Xv1LongitudinalVelocityStdDev = Speed.Invalid;
            this.Xv2TransverseVelocityStdDev = Speed.Invalid;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SubmergenceGp2Message"/> class.
        /// <para>
        /// Decodes it from the given data.
        /// </para>
        /// </summary>
        /// <param name="split">The data split to CSV tokens.</param>
        public SubmergenceGp2Message(string[] split)
            : this()
        {
            this.Decode(split);
        }

        #region Submergence GP2 properties
        /// <summary>
        /// Gets or sets the latitude stddev.
        /// </summary>
        /// <value>
        /// The latitude stddev.
        /// </value>
        public Length LatitudeStdDev { get; set; }

        /// <summary>
        /// Gets or sets the longitude stddev.
        /// </summary>
        /// <value>
        /// The longitude stddev.
        /// </value>
        public Length LongitudeStdDev { get; set; }

        /// <summary>
        /// Gets or sets the range to bottom stddev.
        /// </summary>
        /// <value>
        /// The range to bottom stddev.
        /// </value>
        public Length RangeToBottomStdDev { get; set; }

        /// <summary>
        /// Gets or sets the altitude stddev.
        /// </summary>
        /// <value>
        /// The altitude stddev.
        /// </value>
        public Length AltitudeStdDev { get; set; }

        /// <summary>
        /// Gets or sets the east speed stddev.
        /// </summary>
        /// <value>
        /// The east speed stddev.
        /// </value>
        public Speed EastSpeedStdDev { get; set; }

        /// <summary>
        /// Gets or sets the north speed stddev.
        /// </summary>
        /// <value>
        /// The north speed stddev.
        /// </value>
        public Speed NorthSpeedStdDev { get; set; }

        /// <summary>
        /// Gets or sets the vertical speed stddev.
        /// </summary>
        /// <value>
        /// The vertical speed stddev.
        /// </value>
        public Speed VerticalSpeedStdDev { get; set; }

        /// <summary>
        /// Gets or sets the speed thru water stddev.
        /// </summary>
        /// <value>
        /// The speed thru water stddev.
        /// </value>
        public Speed SpeedThruWaterStdDev { get; set; }

        /// <summary>
        /// Gets or sets the heading stddev.
        /// </summary>
        /// <value>
        /// The heading stddev.
        /// </value>
        public Angle HeadingStdDev { get; set; }

        /// <summary>
        /// Gets or sets the roll stddev.
        /// </summary>
        /// <value>
        /// The roll stddev.
        /// </value>
        public Angle RollStdDev { get; set; }

        /// <summary>
        /// Gets or sets the pitch stddev.
        /// </summary>
        /// <value>
        /// The pitch stddev.
        /// </value>
        public Angle PitchStdDev { get; set; }

        /// <summary>
        /// Gets or sets the xv1 longitudinal velocity stddev.
        /// </summary>
        /// <value>
        /// The xv1 longitudinal velocity stddev.
        /// </value>
        public Speed Xv1LongitudinalVelocityStdDev { get; set; }

        /// <summary>
        /// Gets or sets the xv2 transverse velocity stddev.
        /// </summary>
        /// <value>
        /// The xv2 transverse velocity stddev.
        /// </value>
        public Speed Xv2TransverseVelocityStdDev { get; set; }
        #endregion Submergence GP2 properties

        #region Calculated Fields
        /// <summary>
        /// Gets a value indicating whether this <see cref="SubmergenceGp2Message"/> is parsed.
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
        /// Determines whether the specified split is a group 2 message.
        /// </summary>
        /// <param name="split">The split.</param>
        /// <returns>
        ///   <c>true</c> if the specified split is group 2; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsGp2(string[] split)
        {
            // Needs at least two tokens or this throws IndexOutOfRangeException.
            return split[1].Equals(SubmergenceGp2Message.MessageType);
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
            if (split.Length < (int)Gp2Fields.NumberOfFields)
            {
                // A short sentence throws before any property changes.
                throw new ArgumentOutOfRangeException();
            }

            // check header
            if (!split[(int)Gp2Fields.Header].EndsWith("XSE"))
            {
                throw new ArgumentException();
            }

            // check message type
            if (!IsGp2(split))
            {
                throw new ArgumentException();
            }

            // Geodetics
            this.LatitudeStdDev = Length.Parse(split[(int)Gp2Fields.LatStdDev], CultureInfo.InvariantCulture);
            this.LongitudeStdDev = Length.Parse(split[(int)Gp2Fields.LonStdDev], CultureInfo.InvariantCulture);
            this.RangeToBottomStdDev = Length.Parse(split[(int)Gp2Fields.RngToBtmStdDev], CultureInfo.InvariantCulture, LengthUnit.Metres);
            this.AltitudeStdDev = Length.Parse(split[(int)Gp2Fields.AltStdDev], CultureInfo.InvariantCulture, LengthUnit.Metres);

            // Speeds
            this.EastSpeedStdDev = Speed.Parse(split[(int)Gp2Fields.EastSpdStdDev], CultureInfo.InvariantCulture, SpeedUnit.MetresPerSecond);
            this.NorthSpeedStdDev = Speed.Parse(split[(int)Gp2Fields.NorthSpdStdDev], CultureInfo.InvariantCulture, SpeedUnit.MetresPerSecond);
            this.VerticalSpeedStdDev = Speed.Parse(split[(int)Gp2Fields.VertSpdStdDev], CultureInfo.InvariantCulture, SpeedUnit.MetresPerSecond);
            // No unit is given, matching the speed through water value in group 1.
            this.SpeedThruWaterStdDev = Speed.Parse(split[(int)Gp2Fields.SpdThruWaterStdDev], CultureInfo.InvariantCulture);

            // Attitude
            this.HeadingStdDev = new Angle(split[(int)Gp2Fields.HdgStdDev], CultureInfo.InvariantCulture, AngleUnit.DEG);
            this.RollStdDev = new Angle(split[(int)Gp2Fields.RollStdDev], CultureInfo.InvariantCulture, AngleUnit.DEG);
            this.PitchStdDev = new Angle(split[(int)Gp2Fields.PitchStdDev], CultureInfo.InvariantCulture, AngleUnit.DEG);

            // Vehicle Referenced Speeds
            this.Xv1LongitudinalVelocityStdDev = Speed.Parse(split[(int)Gp2Fields.Xv1LongVelStdDev], CultureInfo.InvariantCulture, SpeedUnit.MetresPerSecond);
            this.Xv2TransverseVelocityStdDev = Speed.Parse(split[(int)Gp2Fields.Xv2TransVelStdDev], CultureInfo.InvariantCulture, SpeedUnit.MetresPerSecond);

            // Set last, so a parse failure partway through leaves the message undecoded with some
            // fields already replaced.
            this.isDecoded = true;
        }
    }
}
