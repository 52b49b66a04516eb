using System;
using System.Text;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Time;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    /// <summary>
    /// Volatile status request command (SCL VS)
    /// </summary>
    public class RequestVolatileStatus : G6TransceiverRequest
    {
        /// <summary>
        /// Default VS request with transceiver as target
        /// </summary>
        public RequestVolatileStatus()
        {
            // With no beacon set, the request goes to the transceiver.
            Beacon = null;
        }

        public override string CommandId
        {
            get
            {
                return "VS";
            }
        }

        /// <summary>
        /// Construct a VS request with this beacon as destintion
        /// </summary>
        /// <param name="beacon">Beacon to request</param>
        public RequestVolatileStatus(Compatt6 beacon)
        {
            Beacon = beacon;
        }

        #region Overrides of G6TransceiverRequest

        public override string Description => "Request volatile status";

        /// <summary>
        /// Target beacon
        /// </summary>
        public Compatt6 Beacon { get; private set; }

        /// <summary>
        /// Get a request string
        /// </summary>
        /// <returns>VS request</returns>
        public override string GetRequestString()
        {
            var requestString = new StringBuilder("VS:");
            if (Beacon != null)
            {
                // Always send source + target
                requestString.SCLAppendAddress(Beacon);
                // Wake-up tone and telemetry scheme follow the address, as in the other
                // beacon-targeted requests.
                requestString.SCLAppend(Beacon.WakeUpTone);
                requestString.SCLAppend(Beacon.TelmetryScheme);
            }

            return requestString.ToString();
        }

        public VolatileStatusResponse VolatileStatusResponse { get; private set; }

        public override bool SetResponse(G6TransceiverResponse response)
        {
            // Throws unless the reply is a VolatileStatusResponse.
            VolatileStatusResponse = response as VolatileStatusResponse;
            if (VolatileStatusResponse == null)
            {
                throw new ArgumentException();
            }
            return true;
        }

        public override bool RequiresRetry()
        {
            // Retries when no reply has arrived or the reply carries a transceiver error.
            return VolatileStatusResponse == null ? true : VolatileStatusResponse.ResponseStatus != ResponseStatus.Good;
        }

        #endregion

    }
}
