namespace ElleVo.IO.Hydrins.DataSentences
{
    using ElleVo.Common.Units;

    using System;
    using System.Globalization;

    /// <summary>
    /// Provides access to the GP3 part of a submergence message.
    /// </summary>
    public class SubmergenceGp3Message
    {
        /// <summary>
        /// The message type.
        /// </summary>
        public const string MessageType = "SUBGP3";

        /// <summary>
        /// Enumerates the possible data fields in GP3.
        /// </summary>
        private enum Gp3Fields
        {
            Header = 0,
            MessageType = 1,
            HdgRate = 2,
            RollRate = 3,
            PitchRate = 4,
            Xv1LongAccel = 5,
            Xv2TransAccel = 6,
            Xv3VertAccel = 7,
            NumberOfFields = 8,
        }

        /// <summary>
        /// Whether created from the message text.
        /// </summary>
        private bool isDecoded;

        /// <summary>
        /// Initializes a new instance of the <see cref="SubmergenceGp3Message"/> class.
        /// </summary>
        public SubmergenceGp3Message()
        {
            this.isDecoded = false;

            // Starting Invalid keeps the angular velocity and acceleration observations out of the
            // list until group 3 is decoded.
            this.HeadingRate = AngularVelocity.Invalid;
            this.RollRate = AngularVelocity.Invalid;
            this.PitchRate = AngularVelocity.Invalid;
            this.Xv1LongAcceleration = LinearAcceleration.Invalid;
            this.Xv2TransAcceleration = LinearAcceleration.Invalid;
            this.Xv3VertAcceleration = LinearAcceleration.Invalid;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SubmergenceGp3Message"/> class.
        /// <para>
        /// Decodes it from the given data.
        /// </para>
        /// </summary>
        /// <param name="split">The data split to CSV tokens.</param>
        public SubmergenceGp3Message(string[] split)
            : this()
        {
            this.Decode(split);
        }

        #region Properties
        /// <summary>
        /// Gets the angular velocity in the same direction as the Xv3 axis.
        /// </summary>
        public AngularVelocity HeadingRate { get; private set; }

        /// <summary>
        /// Gets the roll rate.
        /// </summary>
        public AngularVelocity RollRate { get; private set; }

        /// <summary>
        /// Gets the pitch rate.
        /// </summary>
        public AngularVelocity PitchRate { get; private set; }

        /// <summary>
        /// Gets the body acceleration along the ship X1 axis.
        /// </summary>
        public LinearAcceleration Xv1LongAcceleration { get; private set; }

        /// <summary>
        /// Gets the body acceleration along the ship X2 axis.
        /// </summary>
        public LinearAcceleration Xv2TransAcceleration { get; private set; }

        /// <summary>
        /// Gets the body acceleration along the ship X3 axis.
        /// </summary>
        public LinearAcceleration Xv3VertAcceleration { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is decoded.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is decoded; otherwise, <c>false</c>.
        /// </value>
        public bool IsDecoded
        {
            get
            {
                return this.isDecoded;
            }
        }
        #endregion Properties

        #region Static Methods
        /// <summary>
        /// Determines whether [is GP3] [the specified split].
        /// </summary>
        /// <param name="split">The split.</param>
        /// <returns>
        ///   <c>true</c> if [is GP3] [the specified split]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsGp3(string[] split)
        {
            // Needs at least two tokens or this throws IndexOutOfRangeException.
            return split[1].Equals(SubmergenceGp3Message.MessageType);
        }
        #endregion Static Methods

        /// <summary>
        /// Decodes the specified split data into this instance.
        /// <para>NOTE: Assumes that the check sum validation has succeeded.</para>
        /// </summary>
        /// <param name="split">The split.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">Message split array too short.</exception>
        /// <exception cref="System.ArgumentException">message header is not $PIXSE</exception>
        public void Decode(string[] split)
        {
            // Check the message array to the correct size
            if (split.Length < (int)Gp3Fields.NumberOfFields)
            {
                // A short sentence throws before any property changes.
                throw new ArgumentOutOfRangeException();
            }

            // check header
            if (!split[(int)Gp3Fields.Header].EndsWith("XSE"))
            {
                throw new ArgumentException();
            }

            // check message type
            if (!IsGp3(split))
            {
                throw new ArgumentException();
            }

            // Velocity based measurements
            this.HeadingRate = AngularVelocity.FromDegreesPerSecond(double.Parse(split[(int)Gp3Fields.HdgRate], CultureInfo.InvariantCulture));
            this.RollRate = AngularVelocity.FromDegreesPerSecond(double.Parse(split[(int)Gp3Fields.RollRate], CultureInfo.InvariantCulture));
            this.PitchRate = AngularVelocity.FromDegreesPerSecond(double.Parse(split[(int)Gp3Fields.PitchRate], CultureInfo.InvariantCulture));

            // Accelerations
            this.Xv1LongAcceleration = LinearAcceleration.FromMetresPerSecond2(
                double.Parse(split[(int)Gp3Fields.Xv1LongAccel], CultureInfo.InvariantCulture));
            this.Xv2TransAcceleration = LinearAcceleration.FromMetresPerSecond2(
                double.Parse(split[(int)Gp3Fields.Xv2TransAccel], CultureInfo.InvariantCulture));
            this.Xv3VertAcceleration = LinearAcceleration.FromMetresPerSecond2(
                double.Parse(split[(int)Gp3Fields.Xv3VertAccel], CultureInfo.InvariantCulture));
            // Set last, so an exception above leaves the group undecoded with some values already
            // replaced.
            this.isDecoded = true;
        }
    }
}
