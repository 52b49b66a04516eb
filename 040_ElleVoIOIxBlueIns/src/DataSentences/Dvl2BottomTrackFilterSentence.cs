namespace ElleVo.IO.IxBlueIns.DataSentences
{
    using System;
    using System.Threading.Tasks;
    using ElleVo.IO.IxBlueIns.Models;

    /// <summary>
    /// Message Example
    /// </summary>
    /// <remarks>
    /// $PIXSE,CONFIG,LG2KFM,2
    /// 
    /// Fields are: 
    /// 0: no filtering
    /// 1: slow / very filtered transitions regime, for cruising or sailing
    /// 2: medium / slightly filtered transitions regime, for class A or B vessels
    /// 3: fast / unfiltered transitions regime, for ROV, bottom tracking right away  
    /// </remarks>
    public class Dvl2BottomTrackFilterSentence : FilterSentence, IEquatable<Dvl2BottomTrackFilterSentence>
    {
        #region Constants

        /// <summary>
        /// The header string
        /// </summary>
        public const string Header = "LG2KFM";

        #endregion Constants


        #region Public methods


        /// <summary>
        /// Initializes a new instance of the <see cref="Dvl2BottomTrackFilterSentence" /> class.
        /// </summary>
        /// <param name="systemTime">The System Time.</param>
        /// <param name="split">The split sentence.</param>
        public Dvl2BottomTrackFilterSentence(TimeSpan systemTime, string[  ] split)
            : base(systemTime, split)
        {
        }


        #endregion Public methods


        #region Public Methods


        /// <summary>
        /// Determines whether [is this me] [the specified header].
        /// </summary>
        /// <param name="header">The header.</param>
        /// <returns>
        ///   <c>true</c> if [is this me] [the specified header]; otherwise, <c>false</c>.
        /// </returns>
        public static new bool ThisIsMe(string header)
        {
            // Matches LG2KFM through the shared header test.
            return ThisIsMe(Header, header);
        }

        /// <summary>
        /// Gets the message to send to the IXBlue instrument to query for the Bottom Track Filter
        /// </summary>
        /// <returns>The query message</returns>
        public static new string QueryMessage()
        {
            // The query is built from LG2KFM, which keeps this class apart from the first bottom
            // track filter sentence.
            return QueryMessage(Header);
        }


        /// <summary>
        /// Gets the message to send to the IXBlue instrument to set the Bottom Track Filter
        /// </summary>
        /// <param name="filter">The filter setting for tranistions between Bottom Tracking and Unavailable data regimes.</param>
        /// <returns>The set message</returns>
        public static string GetMessage(Filter filter)
        {
            // The filter is written as its integer code, 0 to 3.
            return FilterSentence.GetMessage(Header, filter);
        }


        /// <summary>
        /// Initiates a configuration set message.
        /// </summary>
        /// <param name="requester">The requester.</param>
        /// <param name="config">The filter setting for tranistions between Bottom Tracking and Unavailable data regimes.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>Dvl2Bottom Track Filter Sentence</returns>
        public static async Task<Dvl2BottomTrackFilterSentence> SetAsync(IIxBlueRequester requester, Filter config, double timeout)
        {
            // The reply is cast to this type; a reply of another type becomes null.
            Dvl2BottomTrackFilterSentence sentence = await requester.SendConfigMessageAndGetReplyAsync(
                GetMessage(config),
                QueryMessage(),
                Header,
                timeout) as Dvl2BottomTrackFilterSentence;

            // The write counts as successful only when the unit echoes back the same filter.
            if (sentence == null || config != sentence.Filter)
            {
                throw new InsCommandFailedException("Failed to set DVL Dvl2Bottom Track Filter");
            }

            return sentence;
        }

        /// <summary>
        /// Initiates a request
        /// </summary>
        /// <param name="requester">The requester.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>Dvl2Bottom Track Filter Sentence</returns>
        public static async Task<Dvl2BottomTrackFilterSentence> GetAsync(IIxBlueRequester requester, double timeout)
        {
            // Returns null rather than throwing when the reply is not a
            // Dvl2BottomTrackFilterSentence.
            return await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout) as Dvl2BottomTrackFilterSentence;
        }


        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other">other</paramref> parameter; otherwise, false.
        /// </returns>
        /// <remarks>Used in testing</remarks>
        public bool Equals(Dvl2BottomTrackFilterSentence other)
        {
            if (other == null)
            {
                return false;
            }

            // Only the filter is compared; the system time is ignored.
            return other.Filter == this.Filter;
        }

        #endregion Public Methods
    }
}
