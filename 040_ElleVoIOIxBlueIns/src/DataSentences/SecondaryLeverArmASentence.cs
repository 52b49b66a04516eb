namespace ElleVo.IO.IxBlueIns.DataSentences
{
    using System;
    using System.Threading.Tasks;
    using ElleVo.Common.Coordinates;
    using ElleVo.IO.IxBlueIns.Models;

    /// <summary>
    /// Secondary Lever Arm A Sentence.
    /// </summary>
    public class SecondaryLeverArmASentence : LeverArmSentence, IEquatable<SecondaryLeverArmASentence>
    {
        /// <summary>
        /// Message header.
        /// </summary>
        public const string Header = "SECLVA";

        /// <summary>
        /// Initializes a new instance of the <see cref="SecondaryLeverArmASentence"/> class.
        /// </summary>
        /// <param name="systemTime">System time.</param>
        /// <param name="split">Comma-split array of values from message.</param>
        public SecondaryLeverArmASentence(TimeSpan systemTime, string[] split)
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
            // Matches replies whose header is "SECLVA".
            return ConfigSentence.ThisIsMe(Header, header);
        }

        /// <summary>
        /// Builds a query message.
        /// </summary>
        /// <returns>Output string to be sent to the unit.</returns>
        public new static string QueryMessage()
        {
            // The query has an empty value field and asks the unit for its current secondary lever
            // arm A.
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
        /// Sends secondary lever arm A and confirms it by reading it back, throwing on a missing or
        /// different reply.
        /// </summary>
        public static async Task<SecondaryLeverArmASentence?> SetAsync(IIxBlueRequester requester, Engineering3D offset, double timeout)
        {
            var sentence = (SecondaryLeverArmASentence?)await requester.SendConfigMessageAndGetReplyAsync(GetMessage(offset), QueryMessage(), Header, timeout);

            // If the message failed or returned a different lever arm the operation failed.
            if (sentence == null || !MatchesReadBack(offset, sentence.Offset))
            {
                throw new InsCommandFailedException("Failed to set lever arms");
            }

            return sentence;
        }

        public static async Task<SecondaryLeverArmASentence?> GetAsync(IIxBlueRequester requester, double timeout)
        {
            // Returns null when no reply arrives; the cast assumes a reply with this header parses
            // as this type.
            return (SecondaryLeverArmASentence?)await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout);
        }

        /// <summary>
        /// Returns true if instances are equal.
        /// </summary>
        /// <param name="other">Other instance to compare.</param>
        /// <returns>True if the instances are equal.</returns>
        public bool Equals(SecondaryLeverArmASentence? other)
        {
            if (other is null)
            {
                return false;
            }

            // Equality compares only the offsets, using Engineering3D's == operator.
            return other.Offset == this.Offset;
        }
    }
}
