namespace ElleVo.IO.IxBlueIns.DataSentences
{
    using System;
    using System.Threading.Tasks;
    using ElleVo.IO.IxBlueIns.Models;
    using ElleVo.NavViewCore.Observations;

    /// <summary>
    /// Land Ins Zero Velocity Update Sentence.
    /// </summary>
    public class LandInsZeroVelocityUpdateSentence : ConfigSentence, IEquatable<LandInsZeroVelocityUpdateSentence>
    {
        /// <summary>
        /// Message header.
        /// </summary>
        public const string Header = "ZUP___";

        /// <summary>
        /// Initializes a new instance of the <see cref="LandInsZeroVelocityUpdateSentence"/> class.
        /// </summary>
        /// <param name="systemTime">System time.</param>
        /// <param name="split">Comma-split array of values from message.</param>
        public LandInsZeroVelocityUpdateSentence(TimeSpan systemTime, string[] split)
            : base(systemTime)
        {
            // Null is checked before the length so that a missing array gives
            // ArgumentNullException rather than a NullReferenceException.
            if (split is null)
            {
                throw new ArgumentNullException();
            }

            // At least four fields are needed so that the index field at position 3 exists.
            if (split.Length < 4)
            {
                throw new ArgumentOutOfRangeException();
            }

            // An empty or non-numeric index field throws a FormatException from int.Parse.
            var index = int.Parse(split[(int)MessageFields.Index]);

            // Indices 0 to 6 are accepted here, one more than the PHINS variant allows.
            if (index is < 0 or > 6)
            {
                throw new ArgumentOutOfRangeException("LandInsZupt index out of range");
            }

            // The cast does not check that the index is a defined LandInsZuptMode member; only the
            // range check above limits it.
            this.LandInsZuptMode = (LandInsZuptMode)index;
        }

        /// <summary>
        /// Zero Velocity Update Sentence message fields.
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
        /// Gets or sets Land Ins Zero Velocity Update.
        /// </summary>
        public LandInsZuptMode LandInsZuptMode { get; set; }

        /// <summary>
        /// Returns true if the message header matches this sentence.
        /// </summary>
        /// <param name="header">Header text to compare.</param>
        /// <returns>True if the header text matches the message header.</returns>
        public static bool ThisIsMe(string header)
        {
            // This shares the "ZUP___" header with PhinsZeroVelocityUpdateSentence, so the header
            // alone cannot tell the two apart.
            return ConfigSentence.ThisIsMe(Header, header);
        }

        /// <summary>
        /// Builds a query message.
        /// </summary>
        /// <returns>Output string to be sent to the unit.</returns>
        public static string QueryMessage()
        {
            // The query has an empty value field, and its checksum is computed at run time.
            string unchecksumMessage = string.Format("$PIXSE,CONFIG,{0},,*", Header);
            string checkSum = NmeaSentence.GetChecksum(unchecksumMessage);
            return $"{unchecksumMessage}{checkSum}\r\n";
        }

        /// <summary>
        /// Builds a set message.
        /// </summary>
        /// <param name="usblBeacon">Zero velocity update mode to set.</param>
        /// <returns>Output string to be sent to the unit.</returns>
        public static string GetMessage(LandInsZuptMode usblBeacon)
        {
            // The enum's numeric value is sent as-is, so renumbering LandInsZuptMode changes what
            // the unit receives.
            int index = (int)usblBeacon;

            string unchecksumMessage = $"$PIXSE,CONFIG,{Header},{index}*";

            string checkSum = NmeaSentence.GetChecksum(unchecksumMessage);

            return $"{unchecksumMessage}{checkSum}\r\n";
        }

        /// <summary>
        /// Sends the mode and reads it back, throwing when the reply is missing or reports a
        /// different mode.
        /// </summary>
        public static async Task<LandInsZeroVelocityUpdateSentence?> SetAsync(IIxBlueRequester requester, LandInsZuptMode config, double timeout)
        {
            var sentence =
                (LandInsZeroVelocityUpdateSentence?)await requester.SendConfigMessageAndGetReplyAsync(GetMessage(config), QueryMessage(), Header, timeout);
            if (sentence is null || config != sentence.LandInsZuptMode)
            {
                throw new InsCommandFailedException("Failed to set lever arms");
            }

            return sentence;
        }

        public static async Task<LandInsZeroVelocityUpdateSentence?> GetAsync(IIxBlueRequester requester, double timeout)
        {
            // Returns null when no reply arrives; the cast assumes the reply parses as this type
            // even though the header is shared.
            return (LandInsZeroVelocityUpdateSentence?)await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout);
        }

        /// <summary>
        /// Returns true if instances are equal.
        /// </summary>
        /// <param name="other">Other instance to compare.</param>
        /// <returns>True if the instances are equal.</returns>
        public bool Equals(LandInsZeroVelocityUpdateSentence? other)
        {
            if (other is null)
            {
                return false;
            }

            // Equality compares only the mode.
            return other.LandInsZuptMode == this.LandInsZuptMode;
        }
    }
}
