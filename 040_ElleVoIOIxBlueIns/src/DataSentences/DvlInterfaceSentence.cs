namespace ElleVo.IO.IxBlueIns.DataSentences
{
    using System;
    using System.Threading.Tasks;
    using Models;


    /// <summary>
    /// Message Example
    /// </summary>
    /// <remarks>
    ///  LOGINT: type of the configuration message : display the serial port at which the DVL or water profiler is connected
    /// $PIXSE,CONFIG,LOGINT,0
    /// Fields are:
    /// 
    /// 0: serial port number 0
    /// 1: serial port number 1
    /// 2: serial port number 2
    /// 3: serial port number 3
    /// 4: serial port number 4
    /// 5: Ethernet port for Teledyne Rowtech Navigator data format. 
    /// </remarks>
    public class DvlInterfaceSentence : PortInterfaceSentence, IEquatable<DvlInterfaceSentence>
    {
        #region Constants

        /// <summary>
        /// The header string
        /// </summary>
        public const string Header = "LOGINT";

        #endregion Constants


        #region Public methods


        /// <summary>
        /// Initializes a new instance of the <see cref="DvlInterfaceSentence" /> class.
        /// </summary>
        /// <param name="systemTime">The System Time.</param>
        /// <param name="split">The split sentence.</param>
        public DvlInterfaceSentence(TimeSpan systemTime, string[  ] split)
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
            // Matches LOGINT through the shared header test.
            return ThisIsMe(Header, header);
        }

        /// <summary>
        /// Gets the message to send to the IXBlue instrument to query for Dvl Port
        /// </summary>
        /// <returns>The query message</returns>
        public static new string QueryMessage()
        {
            // The query is built from LOGINT, so the reply can be routed back to this class.
            return QueryMessage(Header);
        }


        /// <summary>
        /// Gets the message to send to the IXBlue instrument to set the Dvl Port
        /// </summary>
        /// <param name="port">The serial port on which the DVL or water profiler is connected.</param>
        /// <returns>The set message</returns>
        public static string GetMessage(Port port)
        {
            // The port value is written as its integer code; 5 selects the Ethernet port.
            return PortInterfaceSentence.GetMessage(Header, port);
        }


        /// <summary>
        /// Initiates a configuration set message.
        /// </summary>
        /// <param name="requester">The requester.</param>
        /// <param name="config">The DVL Port.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>DvlInterface Sentence</returns>
        public static async Task<DvlInterfaceSentence> SetAsync(IIxBlueRequester requester, Port config, double timeout)
        {
            // The reply is cast to this type; a reply of another type becomes null.
            DvlInterfaceSentence sentence = await requester.SendConfigMessageAndGetReplyAsync(
                GetMessage(config),
                QueryMessage(),
                Header,
                timeout) as DvlInterfaceSentence;

            // The write counts as successful only when the unit echoes back the same port.
            if (sentence == null || config != sentence.Port)
            {
                throw new InsCommandFailedException("Failed to set DVL Port");
            }

            return sentence;
        }

        /// <summary>
        /// Initiates a request
        /// </summary>
        /// <param name="requester">The requester.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>DvlInterface Sentence</returns>
        public static async Task<DvlInterfaceSentence> GetAsync(IIxBlueRequester requester, double timeout)
        {
            // Returns null rather than throwing when the reply is not a DvlInterfaceSentence.
            return await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout) as DvlInterfaceSentence;
        }


        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other">other</paramref> parameter; otherwise, false.
        /// </returns>
        /// <remarks>Used in testing</remarks>
        public bool Equals(DvlInterfaceSentence other)
        {
            if (other == null)
            {
                return false;
            }

            // Only the port is compared; the system time is ignored.
            return other.Port == this.Port;
        }

        #endregion Public Methods
    }
}
