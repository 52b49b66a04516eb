namespace ElleVo.IO.IxBlueIns.DataSentences
{
    using System;
    using System.Threading.Tasks;
    using ElleVo.IO.IxBlueIns.Models;


    /// <summary>
    /// Message Example
    /// </summary>
    /// <remarks>
    /// $PIXSE,CONFIG,UTCINT,0
    /// UTCINT = type of the configuration message : display the serial port at which UTC must be synchronized
    /// 0: serial port number 0
    /// 1: serial port number 1
    /// 2: serial port number 2
    /// 3: serial port number 3
    /// 4: serial port number 4
    /// 5: synchronization via 1PPS signal on connector
    /// 
    /// $PIXSE,CONFIG,UTCINT,5
    /// </remarks>
    public class UtcInterfaceSentence : PortInterfaceSentence, IEquatable<UtcInterfaceSentence>
    {
        #region Constants

        /// <summary>
        /// The header string
        /// </summary>
        public const string Header = "UTCINT";

        #endregion Constants


        #region Public methods


        /// <summary>
        /// Initializes a new instance of the <see cref="UtcInterfaceSentence" /> class.
        /// </summary>
        /// <param name="systemTime">The current system time.</param>
        /// <param name="split">The split sentence.</param>
        public UtcInterfaceSentence(TimeSpan systemTime, string[  ] split)
            : base(systemTime, split)
        {
        }
        #endregion Public methods


        /// <summary>
        /// Determines whether [is this me] [the specified header].
        /// </summary>
        /// <param name="header">The header.</param>
        /// <returns>
        ///   <c>true</c> if [is this me] [the specified header]; otherwise, <c>false</c>.
        /// </returns>
        public static new bool ThisIsMe(string header)
        {
            // Compares against UTCINT through the shared header test in the base class.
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
        /// <param name="port">The port.</param>
        /// <returns>The set message</returns>
        public static string GetMessage(Port port)
        {
            // The port value is written as its integer code; 5 selects the 1PPS signal rather than
            // a serial port.
            return PortInterfaceSentence.GetMessage(Header, port);
        }


        /// <summary>
        /// Initiates a set request to the remote system
        /// </summary>
        /// <param name="requester">The requester.</param>
        /// <param name="config">The Port UTC should be synchronized.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>UTC Sentence</returns>
        public static async Task<UtcInterfaceSentence> SetAsync(IIxBlueRequester requester, Port config, double timeout)
        {
            // The reply is cast to this type; a reply of another type becomes null.
            UtcInterfaceSentence sentence = await requester.SendConfigMessageAndGetReplyAsync(
                GetMessage(config),
                QueryMessage(),
                Header,
                timeout) as UtcInterfaceSentence;

            // The write counts as successful only when the unit echoes back the same port.
            if (sentence == null || config != sentence.Port)
            {
                throw new InsCommandFailedException("Failed to set UTC Port");
            }

            return sentence;
        }


        /// <summary>
        /// Initiates a requet to the remote system
        /// </summary>
        /// <param name="requester">The requester.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>UTC Identifies port the PPS should be synchronzed on.</returns>
        public static async Task<UtcInterfaceSentence> GetAsync(IIxBlueRequester requester, double timeout)
        {
            // Returns null rather than throwing when the reply is not a UtcInterfaceSentence.
            return await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout) as UtcInterfaceSentence;
        }


        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other">other</paramref> parameter; otherwise, false.
        /// </returns>
        /// <remarks>Used in testing</remarks>
        public bool Equals(UtcInterfaceSentence other)
        {
            if (other == null)
            {
                return false;
            }

            // Only the port is compared; the system time plays no part in equality.
            return other.Port == this.Port;
        }
    }
}
