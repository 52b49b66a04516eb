namespace ElleVo.IO.IxBlueIns.DataSentences
{
    using System;
    using System.Threading.Tasks;
    using ElleVo.Common.Coordinates;
    using ElleVo.IO.IxBlueIns.Models;

    /// <summary>
    /// Center of Gravity Position Sentence.
    /// </summary>
    public class CenterOfGravityPositionSentence : LeverArmSentence, IEquatable<CenterOfGravityPositionSentence>
    {
        /// <summary>
        /// Message header.
        /// </summary>
        public const string Header = "COG___";

        /// <summary>
        /// Initializes a new instance of the <see cref="CenterOfGravityPositionSentence"/> class.
        /// </summary>
        /// <param name="systemTime">System time.</param>
        /// <param name="split">Comma-split array of values from message.</param>
        public CenterOfGravityPositionSentence(TimeSpan systemTime, string[] split)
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
            // Matches replies whose header is "COG___"; the underscores are part of the
            // six-character header.
            return ConfigSentence.ThisIsMe(Header, header);
        }

        /// <summary>
        /// Builds a query message.
        /// </summary>
        /// <returns>Output string to be sent to the unit.</returns>
        public new static string QueryMessage()
        {
            // The query has an empty value field and asks the unit for its current
            // centre-of-gravity position.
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
        /// Sends the centre-of-gravity position through the shared lever-arm format and confirms it
        /// by reading it back.
        /// </summary>
        public static async Task<CenterOfGravityPositionSentence?> SetAsync(IIxBlueRequester requester, Engineering3D offset, double timeout)
        {
            var sentence = (CenterOfGravityPositionSentence?)await requester.SendConfigMessageAndGetReplyAsync(GetMessage(offset), QueryMessage(), Header, timeout);

            // If the message failed or returned a different lever arm the operation failed.
            if (sentence == null || !MatchesReadBack(offset, sentence.Offset))
            {
                throw new InsCommandFailedException("Failed to set lever arms");
            }

            return sentence;
        }

        public static async Task<CenterOfGravityPositionSentence?> GetAsync(IIxBlueRequester requester, double timeout)
        {
            // Returns null when no reply arrives; the cast assumes a reply with this header parses
            // as this type.
            return (CenterOfGravityPositionSentence?)await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout);
        }

        /// <summary>
        /// Returns true if instances are equal.
        /// </summary>
        /// <param name="other">Other instance to compare.</param>
        /// <returns>True if the instances are equal.</returns>
        public bool Equals(CenterOfGravityPositionSentence? other)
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
