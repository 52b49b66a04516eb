namespace ElleVo.IO.IxBlueIns.DataSentences
{
    using System;
    using System.Threading.Tasks;
    using ElleVo.IO.IxBlueIns.Models;
    using ElleVo.NavViewCore.Observations;

    /// <summary>
    /// Axis Orientation Sentence.
    /// </summary>
    public class AxisOrientationSentence : ConfigSentence, IEquatable<AxisOrientationSentence>
    {
        /// <summary>
        /// Message header.
        /// </summary>
        public const string Header = "AXISOR";

        /// <summary>
        /// Initializes a new instance of the <see cref="AxisOrientationSentence"/> class.
        /// </summary>
        /// <param name="systemTime">System Time.</param>
        private AxisOrientationSentence(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AxisOrientationSentence"/> class.
        /// </summary>
        /// <param name="systemTime">System Time.</param>
        /// <param name="split">Comma-split array of values from message.</param>
        public AxisOrientationSentence(TimeSpan systemTime, string[] split)
            : this(systemTime)
        {
            // A reply needs at least four fields, header through index; anything shorter cannot
            // hold an orientation index.
            if (split.Length < 4)
            {
                throw new ArgumentOutOfRangeException();
            }

            int fieldIndex = (int)MessageFields.Index;
            // The index field is parsed with int.Parse, so an empty or non-numeric field throws a
            // FormatException before any range check runs.
            var index = int.Parse(split[fieldIndex]);

            // There are 24 orientations values. These correspond to the possible orientations of any
            // box that you could have the same PHINS in.
            const int maxIndex = 23;
            // The range 0 to 23 is inclusive, so 24 distinct orientation indices are accepted;
            // anything outside it is rejected rather than clamped.
            if (index is < 0 or > maxIndex)
            {
                throw new ArgumentOutOfRangeException(string.Format("Valid axis orientations are between 0 and 23. Value of {0} is outside of that range.", index));
            }

            this.Index = index;
        }

        /// <summary>
        /// Axis orientation message fields.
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
        /// Gets or sets the axis orientation index.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Returns true if the message header matches this sentence.
        /// </summary>
        /// <param name="header">Header text to compare.</param>
        /// <returns>True if the header text matches the message header.</returns>
        public static bool ThisIsMe(string header)
        {
            // This is an exact, case-sensitive comparison against "AXISOR", unlike the other
            // sentences, which go through ConfigSentence.ThisIsMe.
            return header.Equals(Header);
        }

        /// <summary>
        /// Builds a query message.
        /// </summary>
        /// <returns>Output string to be sent to the unit.</returns>
        public static string QueryMessage()
        {
            // The query is a fixed string with its checksum already appended, so changing the
            // header or field layout means recomputing that checksum by hand.
            return "$PIXSE,CONFIG,AXISOR,,*43\r\n";
        }

        /// <summary>
        /// Builds a set message.
        /// </summary>
        /// <param name="axisOrientation">AxisOrientation to set.</param>
        /// <returns>Output string to be sent to the unit.</returns>
        public static string GetMessage(int axisOrientation)
        {
            if (axisOrientation < 0 && axisOrientation > 23)
            {
                throw new ArgumentOutOfRangeException(string.Format("Valid axis orientations are between 0 and 23. Value of {0} is outside of that range.", axisOrientation));
            }

            // The trailing '*' is part of the text passed to GetChecksum, and the checksum is
            // appended straight after it.
            string unchecksumMessage = $"$PIXSE,CONFIG,{Header},{axisOrientation}*";

            string checkSum = NmeaSentence.GetChecksum(unchecksumMessage);

            return $"{unchecksumMessage}{checkSum}\r\n";
        }

        /// <summary>
        /// Sends the set message, then the query, and treats the reply as applied only if the
        /// returned index equals the requested one.
        /// </summary>
        public static async Task<AxisOrientationSentence?> SetAsync(IIxBlueRequester requester, int config, double timeout)
        {
            var sentence = (AxisOrientationSentence?)await requester.SendConfigMessageAndGetReplyAsync(GetMessage(config), QueryMessage(), Header, timeout);
            // A null reply makes this comparison true, because a null int? never equals an int, so
            // a missing reply also throws.
            if (sentence?.Index != config)
            {
                throw new InsCommandFailedException("Failed to set lever arms");
            }

            return sentence;
        }

        public static async Task<AxisOrientationSentence?> GetAsync(IIxBlueRequester requester, double timeout)
        {
            // Returns null when the requester yields no reply; the cast assumes any reply carrying
            // this header is an AxisOrientationSentence.
            return (AxisOrientationSentence?)await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout);
        }

        /// <summary>
        /// Returns true if instances are equal.
        /// </summary>
        /// <param name="other">Other instance to compare.</param>
        /// <returns>True if the instances are equal.</returns>
        public bool Equals(AxisOrientationSentence? other)
        {
            if (other is null)
            {
                return false;
            }

            // Equality looks only at Index; the system time carried by the base class is ignored.
            return other.Index == this.Index;
        }
    }
}
