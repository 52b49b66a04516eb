namespace ElleVo.IO.IxBlueIns.DataSentences
{
    using System;
    using System.Threading.Tasks;
    using ElleVo.Common.Coordinates;
    using ElleVo.IO.IxBlueIns.Models;

    /// <summary>
    /// Main Lever Arm Sentence.
    /// </summary>
    public class MainLeverArmSentence : LeverArmSentence, IEquatable<MainLeverArmSentence>
    {
        /// <summary>
        /// Message header.
        /// </summary>
        public const string Header = "LEVARM";

        /// <summary>
        /// Initializes a new instance of the <see cref="MainLeverArmSentence"/> class.
        /// </summary>
        /// <param name="systemTime">System time.</param>
        /// <param name="split">Comma-split array of values from message.</param>
        public MainLeverArmSentence(TimeSpan systemTime, string[] split)
            : base(systemTime, split)
        {
        }

        /// <summary>
        /// Returns true if the message header matches this sentence.
        /// </summary>
        /// <param name="header">Header text to compare.</param>
        /// <returns>True if the header text matches the message header.</returns>
        public static bool ThisIsMe(string header)
        {
            // Matches replies whose header is "LEVARM".
            return ConfigSentence.ThisIsMe(Header, header);
        }

        /// <summary>
        /// Builds a query message.
        /// </summary>
        /// <returns>Output string to be sent to the unit.</returns>
        public new static string QueryMessage()
        {
            // The query has an empty value field and asks the unit for its current main lever arm.
            return ConfigSentence.QueryMessage(Header);
        }

        /// <summary>
        /// Builds a set message.
        /// </summary>
        /// <param name="offset">ChannelOffset to set.</param>
        /// <returns>Output string to be sent to the unit.</returns>
        public static string GetMessage(Engineering3D offset)
        {
            return LeverArmSentence.GetMessage(Header, offset);
        }

        /// <summary>
        /// Sends the new lever arm and reads it back; the call succeeds only when the unit reports
        /// the requested offset to the two decimals sent.
        /// </summary>
        public static async Task<MainLeverArmSentence?> SetAsync(IIxBlueRequester requester, Engineering3D offset, double timeout)
        {
            var sentence = (MainLeverArmSentence?)(await requester.SendConfigMessageAndGetReplyAsync(GetMessage(offset), QueryMessage(), Header, timeout));

            // If the message failed or returned a different lever arm the operation failed.
            if (sentence == null || !MatchesReadBack(offset, sentence.Offset))
            {
                throw new InsCommandFailedException("Failed to set main lever arms");
            }

            return sentence;
        }

        public static async Task<MainLeverArmSentence?> GetAsync(IIxBlueRequester requester, double timeout)
        {
            // Returns null when no reply arrives within the timeout.
            return (MainLeverArmSentence?)await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout);
        }

        /// <summary>
        /// Returns true if instances are equal.
        /// </summary>
        /// <param name="other">Other instance to compare.</param>
        /// <returns>True if the instances are equal.</returns>
        public bool Equals(MainLeverArmSentence? other)
        {
            if (other is null)
            {
                return false;
            }

            // Two sentences are equal when their offsets are equal under Engineering3D's ==
            // operator.
            return other.Offset == this.Offset;
        }
    }
}
