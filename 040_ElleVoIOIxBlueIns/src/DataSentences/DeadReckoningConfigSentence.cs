namespace ElleVo.IO.IxBlueIns.DataSentences
{
    using System;
    using System.Threading.Tasks;
    using ElleVo.NavViewCore.Observations;

    /// <summary>
    /// Dead Reckoning Config Sentence.
    /// </summary>
    public class DeadReckoningConfigSentence : ConfigSentence, IEquatable<DeadReckoningConfigSentence>
    {
        /// <summary>
        /// Message header.
        /// </summary>
        public const string Header = "DDRECK";

        /// <summary>
        /// Initializes a new instance of the <see cref="DeadReckoningConfigSentence"/> class.
        /// </summary>
        /// <param name="systemTime">System time.</param>
        /// <param name="split">Comma-split array of values from message.</param>
        public DeadReckoningConfigSentence(TimeSpan systemTime, string[] split)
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

            var index = int.Parse(split[(int)MessageFields.Index]);

            // Only indices 0, 1 and 2 are accepted; anything else throws.
            if (index is < 0 or > 2)
            {
                throw new ArgumentOutOfRangeException("Dead Reckoning config index out of range");
            }

            this.DeadReckoningConfig = (DeadReckoningConfig)index;
        }

        /// <summary>
        /// Dead Reckoning message fields.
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
        /// Gets or sets Dead Reckoning Config.
        /// </summary>
        public DeadReckoningConfig DeadReckoningConfig { get; set; }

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
        /// <param name="usblBeacon">Dead reckoning config to set.</param>
        /// <returns>Output string to be sent to the unit.</returns>
        public static string GetMessage(DeadReckoningConfig usblBeacon)
        {
            // The enum's numeric value is written straight into the message, so its numbering must
            // match the unit's indices.
            int index = (int)usblBeacon;

            string unchecksumMessage = $"$PIXSE,CONFIG,{Header},{index}*";

            string checkSum = NmeaSentence.GetChecksum(unchecksumMessage);

            return $"{unchecksumMessage}{checkSum}\r\n";
        }

        /// <summary>
        /// The command is sent without waiting for a reply or reading the value back, so a rejected
        /// or lost setting goes unnoticed here.
        /// </summary>
        public static async Task SendCommandAsync(IIxBlueRequester requester, DeadReckoningConfig config)
        {
            await requester.SendConfigMessageNoReplyAsync(GetMessage(config));
        }

        /// <summary>
        /// Returns true if instances are equal.
        /// </summary>
        /// <param name="other">Other instance to compare.</param>
        /// <returns>True if the instances are equal.</returns>
        public bool Equals(DeadReckoningConfigSentence? other)
        {
            if (other is null)
            {
                return false;
            }

            // Equality compares only the dead-reckoning setting.
            return other.DeadReckoningConfig == this.DeadReckoningConfig;
        }
    }
}
