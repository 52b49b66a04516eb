using System;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Time;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    /// <summary>
    /// Unit Version request command (SCL FV)
    /// This is a transceiver only request
    /// </summary>
    public class RequestVersion : G6TransceiverRequest
    {
        /// <summary>
        /// Construct a empty FV request
        /// </summary>
        public RequestVersion()
        {
        }

        #region Overrides of G6TransceiverRequest

        public override string Description => "Request version";


        /// <summary>
        /// Get a request string
        /// </summary>
        /// <returns>FV request</returns>
        public override string GetRequestString()
        {
            // No address can be added, so this always goes to the transceiver.
            return "FV:";
        }

        public override string CommandId => "FV";

        public VersionResponse VersionResponse { get; private set; }

        public override bool SetResponse(G6TransceiverResponse response)
        {
            // Throws unless the reply is a VersionResponse.
            VersionResponse = response as VersionResponse;
            if (VersionResponse == null)
            {
                throw new ArgumentException();
            }
            return true;
        }

        public override bool RequiresRetry()
        {
            // Retries when no reply has arrived or the reply carries a transceiver error.
            return VersionResponse == null || VersionResponse.ResponseStatus != ResponseStatus.Good;
        }
        #endregion

    }
}
