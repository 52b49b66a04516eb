/*
 * Builds the ARND command, whose text is a fixed string with no address or parameters, and stores
 * the RandomNumberResponse it gets back.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Common;
using System;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    public class RequestRandomNumber : G6TransceiverRequest
    {
        public RequestRandomNumber()
        { }

        public override string Description
        {
            get { return "Request Random Number"; }
        }

        public override string GetRequestString()
        {
            return "ARND:IDK2";
        }

        public override string CommandId
        {
            get
            {
                return "ARND";
            }
        }

        public RandomNumberResponse RandomNumberResponse { get; private set; }

        public override bool SetResponse(G6TransceiverResponse response)
        {
            // Assigned before the type check, so a reply of the wrong type leaves the property
            // null and then throws ArgumentException; a reply of the right type always completes
            // the request.
            RandomNumberResponse = response as RandomNumberResponse;

            if (RandomNumberResponse== null)
            {
                throw new ArgumentException();
            }

            return true;
        }

        public override bool RequiresRetry()
        {
            // True until a reply has been stored, or when its status is not Good.
            return RandomNumberResponse == null || RandomNumberResponse.ResponseStatus != ResponseStatus.Good;
        }
    }
}
