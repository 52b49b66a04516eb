namespace ElleVo.IO.IxBlueIns.DataSentences
{
    using System;
    using System.Threading.Tasks;
    using ElleVo.IO.IxBlueIns.Models;
    using ElleVo.NavViewCore.Observations;

    /// <summary>
    /// Start Config Sentence.
    /// </summary>
    public class StartConfigSentence : ConfigSentence, IEquatable<StartConfigSentence>
    {
        /// <summary>
        /// Message header.
        /// </summary>
        public const string Header = "START_";

        /// <summary>
        /// Initializes a new instance of the <see cref="StartConfigSentence"/> class.
        /// </summary>
        /// <param name="systemTime">System time.</param>
        /// <param name="split">Comma-split array of values from message.</param>
        public StartConfigSentence(TimeSpan systemTime, string[] split)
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

            int index = int.Parse(split[(int)MessageFields.Index]);

            // Indices 0 to 4 are accepted; anything outside that range throws.
            if (index is < 0 or > 4)
            {
                throw new ArgumentOutOfRangeException("Start config index out of range");
            }

            this.StartConfig = (StartConfig)index;
        }

        /// <summary>
        /// Start Config message fields.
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
        /// Gets or sets Start Config.
        /// </summary>
        public StartConfig StartConfig { get; set; }

        /// <summary>
        /// Returns true if the message header matches this sentence.
        /// </summary>
        /// <param name="header">Header text to compare.</param>
        /// <returns>True if the header text matches the message header.</returns>
        public static bool ThisIsMe(string header)
        {
            return ConfigSentence.ThisIsMe(Header, header);
        }

        /// <summary>
        /// Builds a set message.
        /// </summary>
        /// <param name="usblBeacon">StartConfig to set.</param>
        /// <returns>Output string to be sent to the unit.</returns>
        public static string GetMessage(StartConfig usblBeacon)
        {
            // The enum's numeric value is sent as-is, so StartConfig numbering must match the
            // unit's indices.
            int index = (int)usblBeacon;

            string unchecksumMessage = $"$PIXSE,CONFIG,{Header},{index}*";

            string checkSum = NmeaSentence.GetChecksum(unchecksumMessage);

            return $"{unchecksumMessage}{checkSum}\r\n";
        }

        public static string QueryMessage()
        {
            // The query has an empty value field, and its checksum is computed at run time.
            string unchecksumMessage = string.Format("$PIXSE,CONFIG,{0},,*", Header);
            string checkSum = NmeaSentence.GetChecksum(unchecksumMessage);
            return $"{unchecksumMessage}{checkSum}\r\n";
        }

        /// <summary>
        /// Sends the start mode and confirms it by reading it back, throwing when the reply is
        /// missing or reports a different mode.
        /// </summary>
        public static async Task<StartConfigSentence?> SetAsync(IIxBlueRequester requester, StartConfig config, double timeout)
        {
            var sentence = (StartConfigSentence?)(await requester.SendConfigMessageAndGetReplyAsync(GetMessage(config), QueryMessage(), Header, timeout));

            // If the message failed or returned a different start config the operation failed.
            if (sentence is null || config != sentence.StartConfig)
            {
                throw new InsCommandFailedException("Failed to set lever arms");
            }

            return sentence;
        }

        public static async Task<StartConfigSentence?> GetAsync(IIxBlueRequester requester, double timeout)
        {
            // Returns null when no reply arrives within the timeout.
            return (StartConfigSentence?)await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout);
        }

        /// <summary>
        /// Returns true if instances are equal.
        /// </summary>
        /// <param name="other">Other instance to compare.</param>
        /// <returns>True if the instances are equal.</returns>
        public bool Equals(StartConfigSentence? other)
        {
            if (other is null)
            {
                return false;
            }

            // Equality compares only the start setting.
            return other.StartConfig == this.StartConfig;
        }
    }
}
