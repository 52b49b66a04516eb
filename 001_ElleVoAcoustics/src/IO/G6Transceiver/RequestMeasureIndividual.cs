/*
 * Builds the MI command, which asks one beacon to measure ranges to a set of target beacons over a
 * number of interrogation cycles, and collects the replies as they arrive. Optional settings
 * appear in the command only when set. SetResponse keeps every MeasureIndividualResponse and
 * reports completion once a reply with interrogation cycle 1 has been seen. RequiresRetry looks at
 * all the replies kept so far.
 */
using ElleVo.Acoustics.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    public class RequestMeasureIndividual : G6TransceiverRequest
    {
        public RequestMeasureIndividual(Compatt6 beacon, IEnumerable<Compatt6> toBeacons, int interrogationCycles)
        {
            Beacon = beacon;
            ToBeacons = toBeacons;
            InterrogationCycles = interrogationCycles;
            Responses = new List<MeasureIndividualResponse>();
        }

        public int InterrogationCycles { get; set; }
        public WakeUpTone WakeupTone { get; set; }
        public Compatt6 Beacon { get; private set; }
        public IEnumerable<Compatt6> ToBeacons { get; private set; }
        public bool SendAverage { get; set; }
        public bool SendDiagnostics { get; set; }
        public TimeSpan? TransmitWait { get; set; }
        public TimeSpan? ReceiveWait { get; set; }

        public override string Description
        {
            get { return "Request Measure Individual Range"; }
        }

        public List<MeasureIndividualResponse> Responses { get; private set; }

        public override string GetRequestString()
        {
            // The beacon's address, wake-up tone and telemetry scheme are added only when a beacon
            // is set.
            StringBuilder stringBuilder = new StringBuilder("MI:");

            if (Beacon != null)
            {
                stringBuilder.SCLAppendAddress(Beacon);

                stringBuilder.SCLAppend(Beacon.WakeUpTone);

                stringBuilder.SCLAppend(Beacon.TelmetryScheme);
            }

            // Appended directly with its comma, so the cycle count is always present, e.g. 5 gives
            // ",INT5".
            stringBuilder.Append(",INT");
            stringBuilder.Append(InterrogationCycles.ToString());

            if (SendDiagnostics)
            {
                stringBuilder.SCLAppendParameter("DIAG", "1");
            }

            // Both flags may be set, which appends ",WKT1,WKT2"; this uses the request's
            // WakeupTone, not the beacon's.
            if (WakeupTone.HasFlag(WakeUpTone.W1))
            {
                stringBuilder.Append(",WKT1");
            }

            if (WakeupTone.HasFlag(WakeUpTone.W2))
            {
                stringBuilder.Append(",WKT2");
            }

            if (SendAverage)
            {
                stringBuilder.SCLAppendParameter("AVG", "1");
            }

            if (TransmitWait != null)
            {
                // The cast truncates to whole milliseconds, e.g. 1500.7 ms is sent as "1500".
                stringBuilder.SCLAppendParameter("TXW", ((int)TransmitWait.Value.TotalMilliseconds).ToString());
            }

            if (ReceiveWait != null)
            {
                stringBuilder.SCLAppendParameter("RXW", ((int)ReceiveWait.Value.TotalMilliseconds).ToString());
            }

            // Adds one II parameter per target beacon, in enumeration order; an empty sequence
            // adds none.
            foreach(var b in ToBeacons)                    
            {
                stringBuilder.SCLAppendParameter("II", b.Address);
            }

            return stringBuilder.ToString();
        }

        public override string CommandId
        {
            get
            {
                return "MI";
            }
        }

        public override bool SetResponse(G6TransceiverResponse response)
        {
            MeasureIndividualResponse miResponse = response as MeasureIndividualResponse;

            if (miResponse == null)
            {
                throw new ArgumentException();
            }

            Responses.Add(miResponse);

            NotifyReceived(miResponse);

            // Returns false for replies that come before the one reporting cycle 1, and true for
            // that reply and every later one.
            return Responses.Where(s => s.InterrogationCycle == 1).Any();
        }

        public override bool RequiresRetry()
        {
            // True if any reply kept so far is not Good; with no replies yet it returns false.
            return Responses.Any(i => i.ResponseStatus != ResponseStatus.Good);
        }
    }
}
