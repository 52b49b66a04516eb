using System;
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    /// <summary>
    /// This is a special request that allows the transceiver UI's NMEA tab
    /// to request commands not explicitly defined in the codebase. Since these
    /// will be some of the 'not-so-much-tested' ones, we do not guarantee 
    /// a device will retry as we cannot know the results.
    /// </summary>
    public class UserDefinedRequest : G6TransceiverRequest
    {
        private readonly String request;

        public UserDefinedRequest(string request)
        {
            // The text is sent exactly as given, with no prefix, address or line ending added.
            this.request = request;
        }

        #region Overrides of G6TransceiverRequest

        public override string Description => request;

        public override string GetRequestString()
        {
            return request;
        }

        public G6TransceiverResponse Response { get; private set; }

        public override bool SetResponse(G6TransceiverResponse response)
        {
            // Any reply type is accepted and nothing is checked, so this never throws.
            Response = response;
            return true;
        }

        /// <summary>
        /// "UDR" is a local identifier and is never sent to the device.
        /// </summary>
        public override string CommandId { get { return "UDR"; } }

        public override bool RequiresRetry()
        {
            // Never retried, because success cannot be judged for free-form commands.
            return false;
        }
        #endregion
    }
}
