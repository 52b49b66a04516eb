using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    public class RequestSimultaneousInterrogation : G6TransceiverRequest
    {
        /// <summary>
        /// The beacon, the list of beacons to range with and the cycle count are all fixed at
        /// construction; only the optional settings are set later.
        /// </summary>
        public RequestSimultaneousInterrogation(Compatt6 beacon, IEnumerable<Compatt6> toBeacons, int interrogationCycles, CIS cis)
        {
            Beacon = beacon;
            ToBeacons = toBeacons;
            InterrogationCycles = interrogationCycles;
            CIS = cis;
            // Starts empty; each cycle's reply is appended by SetResponse.
            Responses = new List<SimultaneousInterrogationResponse>();
        }

        /// <summary>
        /// Target beacon
        /// </summary>
        public Compatt6 Beacon { get; private set; }

        /// <summary>
        /// Beacons with which to perform simultaneous interrogation
        /// </summary>
        public IEnumerable<Compatt6> ToBeacons { get; private set; }

        /// <summary>
        /// Number of interrogations to perform
        /// </summary>
        public int InterrogationCycles { get; set; }

        /// <summary>
        /// SI wake up tone to use
        /// </summary>
        public WakeUpTone WakeupTone { get; set; }

        /// <summary>
        /// Common Interrogation Signal to use
        /// </summary>
        public CIS CIS { get; set; }

        /// <summary>
        /// Return only averaged data (no cycle responses)
        /// </summary>
        public bool SendAverage { get; set; }

        /// <summary>
        /// Include diagnostic data with SI response
        /// </summary>
        public bool SendDiagnostics { get; set; }

        /// <summary>
        /// Transmit wait time
        /// </summary>
        public TimeSpan? TransmitWait { get; set; }

        /// <summary>
        /// Receive wait time
        /// </summary>
        public TimeSpan? ReceiveWait { get; set; }

        public override string Description => "Request simultaneous interrogation";

        public List<SimultaneousInterrogationResponse> Responses { get; private set; }

        public override string CommandId => "SI";

        /// <summary>
        /// Get a request string
        /// </summary>
        /// <returns>SI request</returns>
        public override string GetRequestString()
        {
            var requestString = new StringBuilder("SI:");
            if (Beacon != null)
            {
                // Always send source + target
                requestString.SCLAppendAddress(Beacon);
                requestString.SCLAppend(Beacon.WakeUpTone);
                requestString.SCLAppend(Beacon.TelmetryScheme);
            }

            // INT is always sent, even when zero, followed directly by the count, so 3 gives
            // ",INT3".
            requestString.Append(",INT");
            requestString.Append(InterrogationCycles.ToString());

            if (SendDiagnostics)
            {
                requestString.SCLAppendParameter("DIAG", "1");
            }

            // WKT1 and WKT2 are sent separately for each flag set, so W1|W2 gives both; with
            // neither set, no wake-up tone is sent.
            if (WakeupTone.HasFlag(WakeUpTone.W1))
            {
                requestString.Append(",WKT1");
            }
            if (WakeupTone.HasFlag(WakeUpTone.W2))
            {
                requestString.Append(",WKT2");
            }

            if (SendAverage)
            {
                requestString.SCLAppendParameter("AVG", "1");
            }

            if (TransmitWait.HasValue)
            {
                // Waits are sent as whole milliseconds, truncated, so 1.2345 s is sent as "1234".
                requestString.SCLAppendParameter("TXW", ((int) TransmitWait.Value.TotalMilliseconds).ToString());
            }

            if (ReceiveWait.HasValue)
            {
                requestString.SCLAppendParameter("RXW", ((int) ReceiveWait.Value.TotalMilliseconds).ToString());
            }
            
            // The cast sends the enum's numeric value rather than its name.
            requestString.SCLAppendParameter("CI", ((int) CIS).ToString());

            // One IR parameter per beacon, in enumeration order; the sequence is enumerated every
            // time the string is built.
            foreach (var compatt in ToBeacons)
            {
                requestString.SCLAppendParameter("IR", compatt.Address);
            }

            return requestString.ToString();
        }

        public override bool SetResponse(G6TransceiverResponse response)
        {
            var simultaneousInterrogationResponse = response as SimultaneousInterrogationResponse;
            if (simultaneousInterrogationResponse == null)
            {
                // Only SI replies are accepted; any other type throws.
                throw new ArgumentException();
            }

            /* add response and notify view */
            Responses.Add(simultaneousInterrogationResponse);
            // Every reply, including one with an error, is passed on before the completion check.
            NotifyReceived(simultaneousInterrogationResponse);

            /* SI is complete when we get the first cycle's response */
            return Responses.Where(s => s.InterrogationCycle == 1).Count() > 0;
        }

        /// <summary>
        /// Any errored reply triggers a retry; no replies at all gives false, so an empty list
        /// means no retry.
        /// </summary>
        public override bool RequiresRetry()
        {
            /* try again if any response had errors */
            return Responses.Count(i => i.ResponseStatus != ResponseStatus.Good) > 0;
        }
    }
}
