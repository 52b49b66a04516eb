/*
 * Builds the RLY command, which routes another request through a relay beacon to a target beacon,
 * and stores the RequestRelayResponse it gets back. The command is made of a route part and, after
 * a pipe, the relayed command. RequestRelayResponse splits the reply at that pipe, and
 * HasGoodResponse checks the inner reply it parsed from the part after the pipe.
 */
using ElleVo.Acoustics.Models;
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    public class RequestRelay : G6TransceiverRequest
    {
        public RequestRelay(Compatt6 relayBeacon, Compatt6 targetBeacon, G6TransceiverRequest relayedRequest)
        {
            RelayBeacon = relayBeacon;
            TargetBeacon = targetBeacon;
            RelayedRequest = relayedRequest;
        }

        public Compatt6 RelayBeacon { get; private set; }
        public Compatt6 TargetBeacon { get; private set; }
        public G6TransceiverRequest RelayedRequest { get; private set; }
        public TimeSpan? ReceiverWait { get; set; }

        public override string CommandId
        {
            get
            {
                return "RLY";
            }
        }

        public RequestRelayResponse RelayResponse { get; set; }

        public override string Description
        {
            get { return "Relay a command through compatt"; }
        }

        public override string GetRequestString()
        {
            // The prefix comes from CommandId, so it gives "RLY:".
            var stringBuilder = new StringBuilder(CommandId + ":");

            // Added directly before the relay beacon's address parameter.
            stringBuilder.Append("RTE");
            if (RelayBeacon != null)
            {
                stringBuilder.SCLAppendAddress(RelayBeacon);
                stringBuilder.SCLAppend(RelayBeacon.WakeUpTone);
            }
            if (TargetBeacon != null)
            {
                stringBuilder.SCLAppendParameter("RTE", TargetBeacon.Address);
                stringBuilder.SCLAppend(TargetBeacon.WakeUpTone);

                // Unlike the other requests, the milliseconds are not truncated but written with
                // the invariant culture, e.g. 1500.5 ms gives "1500.5".
                if (ReceiverWait.HasValue)
                {
                    stringBuilder.SCLAppendParameter("RXW", (ReceiverWait.Value.TotalMilliseconds.ToString(CultureInfo.InvariantCulture))); 
                }

                //Append the Piggyback relay data after the pipe
                stringBuilder.Append("|");
                stringBuilder.Append(RelayedRequest.CommandId);
            }

            return stringBuilder.ToString();
        }

        

        public override bool SetResponse(G6TransceiverResponse response)
        {
            // Assigned before the type check, so a reply of the wrong type clears any earlier one
            // and then throws.
            RelayResponse = response as RequestRelayResponse;

            if (RelayResponse == null)
            {
                throw new ArgumentException();
            }

            return true;

        }

        public override bool RequiresRetry()
        {
            return RelayResponse == null || RelayResponse.ResponseStatus != ResponseStatus.Good;
        }

        public bool HasGoodResponse(Type expectedResponseType)
        {
            // Compares exact runtime types, so a subclass of expectedResponseType does not count;
            // the outer status must also be Good and an inner response must exist.
            return RelayResponse != null && RelayResponse.ResponseStatus == ResponseStatus.Good && RelayResponse.Response != null && RelayResponse.Response.GetType() == expectedResponseType;
        }
    }
}
