namespace ElleVo.IO.IxBlueIns.DataSentences
{
    using System;
    using System.Threading.Tasks;
    using Models;

    /// <summary>
    /// Message Example
    /// </summary>
    /// <remarks>
    /// $PIXSE,CONFIG,LOGSND,2
    /// 
    /// LOGSND: type of the configuration message : Select the port by which Doppler SVP is provided
    /// 
    /// Fields are:
    /// 0: leverarm obtained by GPSCOLL or GRPCOLL software
    /// 1: serial port number 1
    /// 2: serial port number 2
    /// 3: serial port number 3
    /// 4: serial port number 4
    /// 
    /// The value “0” corresponds to the “World Ocean Model” extended at top and bottom with the sound velocity at the 
    /// closest depth, provided an altitude has been determined using bottom tracking.
    /// </remarks>
    public class DvlSoundVelocityCompensationSentence : PortInterfaceSentence, IEquatable<DvlSoundVelocityCompensationSentence>
    {
        #region Constants

        /// <summary>
        /// The header string
        /// </summary>
        public const string Header = "LOGSND";

        #endregion Constants


        #region Public methods


        /// <summary>
        /// Initializes a new instance of the <see cref="DvlSoundVelocityCompensationSentence" /> class.
        /// </summary>
        /// <param name="systemTime">The System Time.</param>
        /// <param name="split">The split sentence.</param>
        public DvlSoundVelocityCompensationSentence(TimeSpan systemTime, string[  ] split)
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
            // Matches LOGSND through the shared header test.
            return ThisIsMe(Header, header);
        }

        /// <summary>
        /// Gets the message to send to the IXBlue instrument to query for the Doppler SVP Port
        /// </summary>
        /// <returns>The query message</returns>
        public static new string QueryMessage()
        {
            // The query is built from LOGSND, so the reply can be routed back to this class.
            return QueryMessage(Header);
        }


        /// <summary>
        /// Gets the message to send to the IXBlue instrument to set the Doppler SVP Port
        /// </summary>
        /// <param name="port">The serial port on which the Doppler SVP is provided</param>
        /// <returns>The set message</returns>
        public static string GetMessage(Port port)
        {
            // The value 0 selects the model source described above rather than a serial port.
            return PortInterfaceSentence.GetMessage(Header, port);
        }


        /// <summary>
        /// Initiates a configuration set message.
        /// </summary>
        /// <param name="requester">The requester.</param>
        /// <param name="config">The config.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>DVL SVP Compensation Sentence</returns>
        public static async Task<DvlSoundVelocityCompensationSentence> SetAsync(IIxBlueRequester requester, Port config, double timeout)
        {
            // The reply is cast to this type; a reply of another type becomes null.
            DvlSoundVelocityCompensationSentence sentence = await requester.SendConfigMessageAndGetReplyAsync(
                GetMessage(config),
                QueryMessage(),
                Header,
                timeout) as DvlSoundVelocityCompensationSentence;

            // The write counts as successful only when the unit echoes back the same port.
            if (sentence == null || config != sentence.Port)
            {
                throw new InsCommandFailedException("Failed to set DVL SVP Compenstation Port");
            }

            return sentence;
        }


        /// <summary>
        /// Initiates a request
        /// </summary>
        /// <param name="requester">The requester.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>DVL SVP Compensation Sentence</returns>
        public static async Task<DvlSoundVelocityCompensationSentence> GetAsync(IIxBlueRequester requester, double timeout)
        {
            // Returns null rather than throwing when the reply is not a
            // DvlSoundVelocityCompensationSentence.
            return await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout) as DvlSoundVelocityCompensationSentence;
        }


        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other">other</paramref> parameter; otherwise, false.
        /// </returns>
        /// <remarks>Used in testing</remarks>
        public bool Equals(DvlSoundVelocityCompensationSentence other)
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
