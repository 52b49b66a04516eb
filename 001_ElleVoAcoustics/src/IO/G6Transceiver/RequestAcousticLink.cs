/*
 * Builds an acoustic link request, optionally addressed to a beacon, and keeps the typed reply
 * that the factory creates for "AL". The transceiver calls GetRequestString to send the request,
 * SetResponse with the reply, and RequiresRetry to decide whether to send again.
 * AcousticLinkResponse wraps the decoded link data, stamped with the reply's UTC time.
 */
using System;
using System.Linq;
using System.Text;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Time;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    /// <summary>
    /// Acoustic link status request (SCL AL): the detection and signal quality of the chosen
    /// signal (header, CIS, IIS or HPR), sent as its number in ID.
    /// </summary>
    public class RequestAcousticLink : G6TransceiverRequest
    {
        public RequestAcousticLink(Compatt6 beacon)
        {
            Beacon = beacon;
        }

        public Compatt6 Beacon { get; private set; }

        public LinkStatusOption Option { get; set; }

        public override string Description => "Request acoustic link status";

        public override string CommandId => "AL";

        public AcousticLinkResponse AcousticLinkResponse { get; private set; }

        public override string GetRequestString()
        {
            var stringBuilder = new StringBuilder("AL:");

            // With no beacon the command carries only the ID parameter, with no address or wake-up
            // tone.
            if (Beacon != null)
            {
                stringBuilder.SCLAppendAddress(Beacon);
                stringBuilder.SCLAppend(Beacon.WakeUpTone);
            }

            stringBuilder.SCLAppendParameter("ID", ((int)Option).ToString());

            return stringBuilder.ToString();
        }

        public override bool SetResponse(G6TransceiverResponse response)
        {
            AcousticLinkResponse = response as AcousticLinkResponse;

            if (AcousticLinkResponse == null)
            {
                // A reply of any other type throws rather than returning false, so the first AL
                // reply always completes the request.
                throw new ArgumentException();
            }

            return true;
        }

        public override bool RequiresRetry()
        {
            // A reply with a bad status is stored just like a good one, and only this check acts
            // on it: it causes a resend until the transceiver's retry count runs out.
            return AcousticLinkResponse == null || AcousticLinkResponse.ResponseStatus != ResponseStatus.Good;
        }
    }

    public class AcousticLinkResponse : G6TransceiverResponse
    {
        public AcousticLinkResponse(ParameterList parameterList, TimeSpan systemTime) : base(parameterList, systemTime)
        {
            AcousticLinkData = new AcousticLinkData(TimeController.UtcFromSystem(systemTime), parameterList);
        }

        public AcousticLinkData AcousticLinkData { get; private set; }
    }
}
