namespace ElleVo.IO.IxBlueIns.DataSentences
{
    using System;

    /// <summary>
    /// Altitude Calculation Mode Sentence.
    /// </summary>
    public class AltitudeCalculationModeSentence : ConfigSentence
    {
        /// <summary>
        /// Message header.
        /// </summary>
        protected const string Header = "ALTMDE";

        /// <summary>
        /// Initializes a new instance of the <see cref="AltitudeCalculationModeSentence"/> class.
        /// </summary>
        /// <param name="systemTime">System time.</param>
        protected AltitudeCalculationModeSentence(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        /// <summary>
        /// Altitude Calculation Mode message fields.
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
            /// Index/status of config.
            /// </summary>
            Index,

            /// <summary>
            /// Expected length of message.
            /// </summary>
            MaxLength
        }

        /// <summary>
        /// Gets or sets Altitude Mode.
        /// </summary>
        public AltitudeMode AltitudeMode { get; set; }

        /// <summary>
        /// Returns true if the message header matches this sentence.
        /// </summary>
        /// <param name="header">Header text to compare.</param>
        /// <returns>True if the header text matches the message header.</returns>
        public static bool ThisIsMe(string header)
        {
            // All altitude-mode variants share "ALTMDE", so the header alone does not tell which
            // product a reply comes from.
            return ConfigSentence.ThisIsMe(Header, header);
        }

        /// <summary>
        /// Builds a query message.
        /// </summary>
        /// <returns>Output string to be sent to the unit.</returns>
        public new static string QueryMessage()
        {
            // Subclasses call this shared query explicitly, since they do not declare their own.
            return ConfigSentence.QueryMessage(Header);
        }
    }
}
