namespace ElleVo.IO.IxBlueIns.DataSentences
{
    using System;
    using System.Threading.Tasks;
    using ElleVo.NavViewCore.Observations;
    using ElleVo.IO.IxBlueIns.Models;




    /// <summary>
    /// Sends/Receives Heave Parameter Sentences
    /// </summary>
    /// <remarks>
    /// Message: $PIXSE,CONFIG,HVECNF,0 
    ///          $PIXSE,CONFIG,HVECNF,0,2*37
    /// 
    /// Fields - 
    ///        Field #:  5  
    ///        HVECNF = type of the configuration message: display the Sea-state choice 
    ///        0: rough sea, smallest forbidden zone 
    ///        1: smooth sea, default value, standard forbidden zone 
    ///        2: very smooth sea, large forbidden zone 
    ///        3: calm sea, very large forbidden zone 
    /// </remarks>
    public class HeaveParameterSentence : ConfigSentence, IEquatable<HeaveParameterSentence>
    {
        #region Constants


        /// <summary>
        /// The header string
        /// </summary>
        public const string Header = "HVECNF";


        /// <summary>
        /// Enumeration that contains indexes for the fields in the sentence
        /// </summary>
        public enum MessageFields
        {
            /// <summary>
            /// The field index of the unique identifier for the sentence
            /// </summary>
            Header = 0,


            /// <summary>
            /// The field index of the config sentences subcategory
            /// </summary>
            SubType = 1,


            /// <summary>
            /// The field index of the config sentences type identifier
            /// </summary>
            ConfigType = 2,


            /// <summary>
            /// The field index of the Sea State
            /// </summary>
            Index = 3,


            /// <summary>
            /// The maximum field index
            /// </summary>
            MaxLength = 4
        }

        #endregion Constants


        /// <summary>
        /// Initializes a new instance of the <see cref="HeaveParameterSentence" /> class.
        /// </summary>
        /// <param name="systemTime">The System Time.</param>
        /// <param name="split">The split Heave Sentence.</param>
        public HeaveParameterSentence(TimeSpan systemTime, string[] split)
            : base(systemTime)
        {
            if (split == null)
            {
                throw new ArgumentNullException("Input string is null");
            }

            // MaxLength is 4, so at least four fields are needed for index 3 to exist.
            if (split.Length < (int)MessageFields.MaxLength)
            {
                throw new ArgumentOutOfRangeException();
            }


            // The sea state sits at index 3 because fields 0 to 2 hold the header, the CONFIG
            // subtype and the HVECNF type. int.Parse throws FormatException on an empty or
            // non-numeric field, so a reply with a blank value fails here rather than yielding a
            // default.
            int index = int.Parse(split[(int)MessageFields.Index]);
            // Only 0 to 3 are accepted, matching the four sea states listed above; the cast below
            // would otherwise accept any integer silently.
            if (index < 0 || index > 3)
            {
                throw new ArgumentOutOfRangeException("Invalid Sea State");
            }

            this.SeaState = (SeaState)index;
        }



        /// <summary>
        /// Gets or sets the Sea State.
        /// </summary>
        /// <value>
        /// The Sea State.
        /// </value>
        public SeaState SeaState { get; set; }


        /// <summary>
        /// Determines whether [is this me] [the specified header].
        /// </summary>
        /// <param name="header">The header.</param>
        /// <returns>
        ///   <c>true</c> if [is this me] [the specified header]; otherwise, <c>false</c>.
        /// </returns>
        public static new bool ThisIsMe(string header)
        {
            return ThisIsMe(Header, header);
        }


        /// <summary>
        /// Gets the query message.
        /// </summary>
        /// <returns>The query message</returns>
        public static new string QueryMessage()
        {
            return QueryMessage(Header);
        }


        /// <summary>
        /// Gets a set configuration message.
        /// </summary>
        /// <param name="state">The Sea State.</param>
        /// <returns>The set message</returns>
        public static string GetMessage(SeaState state)
        {
            // For rough sea this gives "$PIXSE,CONFIG,HVECNF,0" before the checksum suffix is
            // added.
            string message = string.Format("$PIXSE,CONFIG,{0},{1}", Header, (int)state);

            // The checksum is computed over the message without its terminator, and the CR LF is
            // appended last so it is not part of the checksummed text.
            return message + NmeaSentence.GetChecksum(message) + "\r\n";
        }


        /// <summary>
        /// Initiates a set request to the remote system
        /// </summary>
        /// <param name="requester">The requester.</param>
        /// <param name="config">The Sea State.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>Heave Parameter Sentence</returns>
        public static async Task<HeaveParameterSentence> SetAsync(IIxBlueRequester requester, SeaState config, double timeout)
        {
            // The requester is given both the set message and the query, and the returned sentence
            // is the unit's reply. The "as" cast yields null when the reply is of another sentence
            // type.
            HeaveParameterSentence sentence = await requester.SendConfigMessageAndGetReplyAsync(
                GetMessage(config),
                QueryMessage(),
                Header,
                timeout) as HeaveParameterSentence;

            // A missing, mistyped or differing reply counts as a failed write, so the caller never
            // receives a sentence the unit did not confirm.
            if (sentence == null || config != sentence.SeaState)
            {
                throw new InsCommandFailedException("Failed to set lever arms");
            }

            return sentence;
        }


        /// <summary>
        /// Initiates a requet to the remote system
        /// </summary>
        /// <param name="requester">The requester.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>Heave Parameter Sentence</returns>
        public static async Task<HeaveParameterSentence> GetAsync(IIxBlueRequester requester, double timeout)
        {
            // Returns null instead of throwing when the reply is not a HeaveParameterSentence.
            return await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout) as HeaveParameterSentence;
        }


        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other">other</paramref> parameter; otherwise, false.
        /// </returns>
        /// <remarks>Used in testing</remarks>
        public bool Equals(HeaveParameterSentence other)
        {
            // Null is never equal; only the sea state is compared, so the system time is ignored.
            if (other == null)
            {
                return false;
            }

            return other.SeaState == this.SeaState;
        }
    }
}
