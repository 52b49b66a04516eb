/*
 * Builds the MR command for a single beacon, holds the one MeasureRangeResponse it gets back and
 * reports whether it has to be sent again.
 */
using ElleVo.Acoustics.Models;
using System;
using System.Text;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    public class RequestMeasureRange : G6TransceiverRequest
    {
        public RequestMeasureRange(Compatt6 beacon)
        {
            Beacon = beacon;
        }

        public Compatt6 Beacon { get; private set; }

        public override string Description
        {
            get { return "Request measure range"; }
        }

        public MeasureRangeResponse Response { get; private set; }

        public override string GetRequestString()
        {
            // Only the address is added; no wake-up tone, telemetry scheme or other parameters are
            // sent.
            StringBuilder stringBuilder = new StringBuilder("MR:");

            stringBuilder.SCLAppendAddress(Beacon);

            return stringBuilder.ToString();
        }

        public override string CommandId
        {
            get
            {
                return "MR";
            }
        }

        public override bool SetResponse(G6TransceiverResponse response)
        {
            MeasureRangeResponse mrResponse = response as MeasureRangeResponse;

            if (mrResponse == null)
            {
                throw new ArgumentException();
            }

            // A later reply replaces the stored one, and SetResponse always reports completion
            // after one reply.
            Response = mrResponse;

            NotifyReceived(mrResponse);

            return true;
        }

        public override bool RequiresRetry()
        {
            // True until a reply has been stored, and afterwards whenever its status is not Good.
            return Response == null || Response.ResponseStatus != ResponseStatus.Good;
        }
    }
}
