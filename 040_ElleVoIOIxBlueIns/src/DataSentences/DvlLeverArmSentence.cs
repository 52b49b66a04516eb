namespace ElleVo.IO.IxBlueIns.DataSentences
{
    using System;
    using System.Threading.Tasks;
    using ElleVo.Common.Coordinates;
    using Models;
    using ResourceLibrary;

    /// <summary>
    /// Message:
    /// $PIXSE,CONFIG,LOGLV_,1.22,-0.34,-0.69
    /// LOGLV_: type of the configuration message. Display the DVL Lever Arms in meters
    ///     Field 1: x
    ///     Field 2: y
    ///     Field 3: z
    /// </summary>
    /// <remarks>
    /// Field that contains the value of the offset of the DVL from the primary IMU measured in meters.
    /// </remarks>
    public class DvlLeverArmSentence : LeverArmSentence, IEquatable<DvlLeverArmSentence>
    {
        #region Constants


        /// <summary>
        /// The header specific to this SentenceClass
        /// </summary>
        private static readonly new string Header = "LOGLV_";


        #endregion Constants


        #region Public methods


        /// <summary>
        /// Initializes a new instance of the <see cref="DvlLeverArmSentence"/> class.
        /// </summary>
        /// <param name="systemTime">The system time.</param>
        /// <param name="split">The split.</param>
        public DvlLeverArmSentence(TimeSpan systemTime, string[] split)
            : base(systemTime, split)
        {
        }


        /// <summary>
        /// Determines whether [is this me] [the specified header].
        /// </summary>
        /// <param name="header">The header.</param>
        /// <returns>
        ///   <c>true</c> if [is this me] [the specified header]; otherwise, <c>false</c>.
        /// </returns>
        public static new bool ThisIsMe(string header)
        {
            // The private Header hides the base one, so this matches LOGLV_ only.
            return ThisIsMe(Header, header);
        }


        /// <summary>
        /// Gets the query message.
        /// </summary>
        /// <returns>The query message</returns>
        public static new string QueryMessage()
        {
            // The query is built from LOGLV_, so this class must keep its own header for the reply
            // to route back here.
            return QueryMessage(Header);
        }


        /// <summary>
        /// Gets the set message.
        /// </summary>
        /// <param name="offset">The offset of the DVL relative to the primary (usually the bottom) IMU.</param>
        /// <returns>The set message</returns>
        public static new string GetMessage(Engineering3D offset)
        {
            // Builds the sentence from the lever arm base using this class's header.
            return LeverArmSentence.GetMessage(Header, offset);
        }


        /// <summary>
        /// Initiates a lever arm configuration request
        /// </summary>        
        /// <param name="requester">The requester.</param>
        /// <param name="offset">The offset of the DVL relative to the primary (usually the bottom) IMU.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>DVL Sentence with offset.</returns>
        public static async Task<DvlLeverArmSentence> SetAsync(IIxBlueRequester requester, Engineering3D offset, double timeout)
        {
            // The reply is cast to this type; a reply of another type becomes null.
            DvlLeverArmSentence sentence = await requester.SendConfigMessageAndGetReplyAsync(
                GetMessage(offset),
                QueryMessage(),
                Header,
                timeout) as DvlLeverArmSentence;

            // Offset is compared within the two-decimal rounding of the message sent, so a reply
            // echoing the rounded value counts as a successful write.
            if (sentence == null || !MatchesReadBack(offset, sentence.Offset))
            {
                throw new InsCommandFailedException("Failed to set DVL lever arms");
            }

            return sentence;
        }

        /// <summary>
        /// Initiates a lever arm configuration query
        /// </summary>        
        /// <param name="requester">The requester.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>DvlLeverArm Sentence</returns>
        public static async Task<DvlLeverArmSentence> GetAsync(IIxBlueRequester requester, double timeout)
        {
            // Returns null rather than throwing when the reply is not a DvlLeverArmSentence.
            return await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout) as DvlLeverArmSentence;
        }


        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// True if the current object is equal to the <paramref name="other">other</paramref> parameter; otherwise, false.
        /// </returns>
        /// <remarks>Used in testing</remarks>
        public bool Equals(DvlLeverArmSentence other)
        {
            if (other == null)
            {
                return false;
            }

            // Equality rests on Offset alone.
            return other.Offset == this.Offset;
        }

        #endregion Public methods
    }
}
