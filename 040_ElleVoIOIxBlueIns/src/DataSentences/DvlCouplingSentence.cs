namespace ElleVo.IO.IxBlueIns.DataSentences
{
    using System;
    using System.Threading.Tasks;
    using ElleVo.NavViewCore.Observations;
    using ElleVo.IO.IxBlueIns.Models;

    /// <summary> 
    /// Message: 
    /// $PIXSE,CONFIG,LOGCPL,1
    /// Fileds: LOGCPL = type of the configuration message : display the coupling mode between the DMI and the DVL
    /// 0: unrestricted (acceleration, vibration not taken into account for BT/WT switching decision)
    /// 1: restricted (switch between BT and WT modes is done only when the boat is roughly steady in speed and roll/pitch)
    /// </summary> 
    public class DvlCouplingSentence : ConfigSentence, IEquatable<DvlCouplingSentence>
    {


        #region Constants


        /// <summary>
        /// The header string
        /// </summary>
        public const string Header = "LOGCPL";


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
            /// The field index of the coupling mode.
            /// </summary>
            Index = 3,


            /// <summary>
            /// The maximum field index
            /// </summary>
            MaxLength = 4
        }

        #endregion Constants


        /// <summary>
        /// Initializes a new instance of the <see cref="DvlCouplingSentence" /> class.
        /// </summary>
        /// <param name="systemTime">The System Time.</param>
        /// <param name="split">The split Sentence.</param>
        public DvlCouplingSentence(TimeSpan systemTime, string[] split)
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


            // The mode sits at index 3; int.Parse throws FormatException on an empty or
            // non-numeric field.
            int mode = int.Parse(split[(int)MessageFields.Index]);
            // Only 0, unrestricted, and 1, restricted, are accepted, so no other integer can reach
            // the enum cast.
            if (mode < 0 || mode > 1)
            {
                throw new ArgumentOutOfRangeException("Coupling Mode");
            }

            this.CouplingMode = (CouplingMode)mode;
        }


        /// <summary>
        /// Gets or sets the coupling mode.
        /// </summary>
        /// <value>
        /// The coupling mode.
        /// </value>
        public CouplingMode CouplingMode { get; set; }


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
        /// <param name="state">The Coupling Mode.</param>
        /// <returns>The set message</returns>
        public static string GetMessage(CouplingMode state)
        {
            // For restricted mode this gives "$PIXSE,CONFIG,LOGCPL,1" before the checksum suffix
            // is added.
            string message = string.Format("$PIXSE,CONFIG,{0},{1}", Header, (int)state);

            // The CR LF is appended after the checksum so that it is excluded from it.
            return message + NmeaSentence.GetChecksum(message) + "\r\n";
        }


        /// <summary>
        /// Initiates a set request to the remote system
        /// </summary>
        /// <param name="requester">The requester.</param>
        /// <param name="config">The Coupling Mode.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>Dvl Coupling Sentence</returns>
        public static async Task<DvlCouplingSentence> SetAsync(IIxBlueRequester requester, CouplingMode config, double timeout)
        {
            // The reply is cast to this type; a reply of another type becomes null.
            DvlCouplingSentence sentence = await requester.SendConfigMessageAndGetReplyAsync(
                GetMessage(config),
                QueryMessage(),
                Header,
                timeout) as DvlCouplingSentence;

            // A missing reply or a differing mode is treated as a failed write.
            if (sentence == null || config != sentence.CouplingMode)
            {
                throw new InsCommandFailedException("Failed to set Dvl Coupling Mode");
            }

            return sentence;
        }


        /// <summary>
        /// Initiates a requet to the remote system
        /// </summary>
        /// <param name="requester">The requester.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>Dvl Coupling Sentence</returns>
        public static async Task<DvlCouplingSentence> GetAsync(IIxBlueRequester requester, double timeout)
        {
            // Returns null rather than throwing when the reply is not a DvlCouplingSentence.
            return await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout) as DvlCouplingSentence;
        }


        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other">other</paramref> parameter; otherwise, false.
        /// </returns>
        /// <remarks>Used in testing</remarks>
        public bool Equals(DvlCouplingSentence other)
        {
            if (other == null)
            {
                return false;
            }

            // Only the coupling mode is compared; the system time is ignored.
            return other.CouplingMode == this.CouplingMode;
        }
    }
}
