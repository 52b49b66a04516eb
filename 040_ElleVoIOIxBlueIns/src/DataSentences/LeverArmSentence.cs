namespace ElleVo.IO.IxBlueIns.DataSentences
{
    using System;
    using System.Globalization;
    using ElleVo.Common.Coordinates;
    using ElleVo.Common.Units;
    using ElleVo.NavViewCore.Observations;

    /// <summary>
    /// Base class for Lever Arm sentences to derive from.
    /// </summary>
    public abstract class LeverArmSentence : ConfigSentence
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LeverArmSentence"/> class.
        /// </summary>
        /// <param name="systemTime">System time.</param>
        /// <param name="split">Comma-split array of values from message.</param>
        protected LeverArmSentence(TimeSpan systemTime, string[] split)
            : base(systemTime)
        {
            // Null is checked before the length so that a missing array gives
            // ArgumentNullException rather than a NullReferenceException.
            if (split is null)
            {
                throw new ArgumentNullException("Lever Arms");
            }

            this.Offset = new Engineering3D();

            double value = 0;

            // Six fields are needed: header, sub type, config type, then the three offsets at
            // indices 3 to 5.
            if (split.Length < 6)
            {
                throw new ArgumentOutOfRangeException();
            }

            // double.Parse is given the invariant culture, so a reply such as "1.25" is read as
            // 1.25 whatever the machine's decimal separator is.
            value = double.Parse(split[(int)MessageFields.X1], CultureInfo.InvariantCulture);
            this.Offset.X = Length.FromMetres(value);

            value = double.Parse(split[(int)MessageFields.X2], CultureInfo.InvariantCulture);
            this.Offset.Y = Length.FromMetres(value);

            value = double.Parse(split[(int)MessageFields.X3], CultureInfo.InvariantCulture);
            this.Offset.Z = Length.FromMetres(value);
        }

        /// <summary>
        /// Lever arm message fields.
        /// </summary>
        public enum MessageFields
        {
            /// <summary>
            /// Message header.
            /// </summary>
            Header,

            /// <summary>
            /// Message sub type.
            /// </summary>
            SubType,

            /// <summary>
            /// Message config type.
            /// </summary>
            ConfigType,

            /// <summary>
            /// X1 to X3 are the offset fields and map to the X, Y and Z of Offset, all in metres.
            /// </summary>
            X1,
            X2,
            X3,

            /// <summary>
            /// Expected length of message.
            /// </summary>
            MaxLength
        }

        /// <summary>
        /// Gets or sets the lever arm offset.
        /// </summary>
        public Engineering3D Offset { get; set; }

        /// <summary>
        /// Each value is rounded to two decimals, so 1.234 m is sent as "1.23"; SetAsync therefore
        /// compares the readback through MatchesReadBack rather than exactly.
        /// </summary>
        protected static string GetMessage(string classHeader, Engineering3D offset)
        {
            // The {n:0.00} format uses the invariant culture, so the decimal separator written
            // out does not depend on the machine's settings.
            string unchecksumMessage = string.Format(CultureInfo.InvariantCulture, "$PIXSE,CONFIG,{0},{1:0.00},{2:0.00},{3:0.00}*", classHeader, offset.X.Metres, offset.Y.Metres, offset.Z.Metres);

            string checkSum = NmeaSentence.GetChecksum(unchecksumMessage);

            return $"{unchecksumMessage}{checkSum}\r\n";
        }

        /// <summary>
        /// The read-back is compared per axis within 0.01 m, which absorbs the two-decimal
        /// rounding in GetMessage; e.g. 1.234 sent as "1.23" still matches.
        /// </summary>
        protected static bool MatchesReadBack(Engineering3D offset, Engineering3D readBack)
        {
            return Math.Abs(offset.X.Metres - readBack.X.Metres) <= 0.01
                && Math.Abs(offset.Y.Metres - readBack.Y.Metres) <= 0.01
                && Math.Abs(offset.Z.Metres - readBack.Z.Metres) <= 0.01;
        }
    }
}
