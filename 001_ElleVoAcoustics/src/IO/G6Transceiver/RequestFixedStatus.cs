/*
 * Builds a fixed status request for one beacon, or just "FS:" when there is no beacon, and keeps
 * the FixedStatusResponse that the factory creates for "FS".
 */
using System;
using System.Text;
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    /// <summary>
    /// Fixed status request command (SCL FS): the beacon's identity, versions, transducer and
    /// sensors.
    /// </summary>
    public class RequestFixedStatus : G6TransceiverRequest
    {
        public RequestFixedStatus(Compatt6 beacon)
        {
            Beacon = beacon;
        }

        public Compatt6 Beacon { get; private set; }

        public override string Description => "Request fixed status";

        public override string CommandId => "FS";

        public FixedStatusResponse FixedStatusResponse { get; private set; }

        public override string GetRequestString()
        {
            var stringBuilder = new StringBuilder("FS:");

            // The address comes first and then the wake-up tone, the same order as the other
            // beacon commands.
            if (Beacon != null)
            {
                stringBuilder.SCLAppendAddress(Beacon);
                stringBuilder.SCLAppend(Beacon.WakeUpTone);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// The first FS reply completes the request; a reply of any other type throws
        /// ArgumentException instead.
        /// </summary>
        public override bool SetResponse(G6TransceiverResponse response)
        {
            FixedStatusResponse = response as FixedStatusResponse;

            if (FixedStatusResponse == null)
            {
                throw new ArgumentException();
            }

            return true;
        }

        /// <summary>
        /// The request is sent again while no reply is held or its status is not Good, up to the
        /// retry count.
        /// </summary>
        public override bool RequiresRetry()
        {
            return FixedStatusResponse == null || FixedStatusResponse.ResponseStatus != ResponseStatus.Good;
        }
    }
}
