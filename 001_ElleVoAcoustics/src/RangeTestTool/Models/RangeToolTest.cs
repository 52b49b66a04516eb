/*
 * Runs one range-test request against a transceiver and turns the replies into display rows. The
 * public RunTest picks an overload by the request's runtime type; each overload sends the request
 * through the progress view model, waits for it, then reads the responses stored on the request
 * object and builds one ResultItem per received signal. Range comes from the shared Range helper,
 * which removes the turnaround delay from the two-way travel time and halves the rest before
 * multiplying by sound velocity. Diagnostic values absent from a response are shown as -1.
 */
using ElleVo.Acoustics.IO.G6Transceiver;
using ElleVo.Acoustics.IO.G6Transceiver.ViewModels;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ElleVo.Acoustics.RangeTestTool.Models
{
    static class RangeToolTest
    {
        /// <summary>
        /// Example: a 1320 ms two-way time with a 320 ms turnaround at 1500 m/s gives (1.0 s / 2) *
        /// 1500 = 750 m. A travel time shorter than the turnaround yields a negative length.
        /// </summary>
        private static Length Range(TimeSpan twoWayTravelTime, TimeSpan turnAroundTime, Speed soundVelocity)
        {
            return Length.FromMetres((twoWayTravelTime - turnAroundTime).TotalSeconds / 2 * soundVelocity.MetresPerSecond);
        }

        /// <summary>
        /// The type checks run in this order and the first match wins; any other request type
        /// throws NotSupportedException, so a new request kind needs both a branch here and its own
        /// overload.
        /// </summary>
        public static async Task<IEnumerable<ResultItem>> RunTest(IG6TransceiverControl transceiver, G6RequestProgressViewModel requestProgressVM, G6TransceiverRequest request, Speed soundVelocity)
        {
            if (request is RequestMeasureRange)
            {
                return await RunTest(transceiver, requestProgressVM, request as RequestMeasureRange, soundVelocity);
            }
            if (request is RequestMeasureIndividual)
            {
                return await RunTest(transceiver, requestProgressVM, request as RequestMeasureIndividual, soundVelocity);
            }
            if (request is RequestSimultaneousInterrogation)
            {
                return await RunTest(transceiver, requestProgressVM, request as RequestSimultaneousInterrogation, soundVelocity);
            }

            throw new NotSupportedException();
        }

        private static async Task<IEnumerable<ResultItem>> RunTest(IG6TransceiverControl transceiver, G6RequestProgressViewModel requestProgressVM, RequestMeasureRange request, Speed soundVelocity)
        {
            List<ResultItem> results = new List<ResultItem>();


            // The response is read from the request object after this await, so the send must
            // complete before its status is checked.
            await requestProgressVM.SendRequestAsync(transceiver, request, true);
            if (request.Response.ResponseStatus == ResponseStatus.Good)
            {
                ReceiveSignals headerPulse = request.Response.ReceiveSignal;
                MeasureRangeResponse response = request.Response;

                TimeSpan travelTime = headerPulse.TravelTime;
                // Unlike the simultaneous-interrogation overload, this turnaround is not looked up
                // from the beacon's configuration.
                TimeSpan turnAroundTime = TimeSpan.FromMilliseconds(320); // MR requests always Value = 320 milliseconds

                Length range = Range(travelTime, turnAroundTime, soundVelocity);
                string rangeString = range.ToDistanceString();

                string travelTimeString = $"{travelTime.TotalMilliseconds.ToString("0.000")} ms";
                // This format keeps one decimal ("320.0 ms"), while the other overloads print
                // whole milliseconds ("320 ms").
                string turnAroundTimeString = $"{turnAroundTime.TotalMilliseconds.ToString("0.0")} ms"; // MR requests always Value = 320 milliseconds
                // Exactly one row is produced in either branch, with the interrogation count fixed
                // at 1; each diagnostic value becomes -1 when the response carries no Diagnostics.
                results.Add(new ResultItem()
                {
                    TimeStamp = TimeController.UtcNow,
                    From = $"Tcvr: {transceiver.Name}",
                    To = $"{request.Beacon.Name} ({request.Beacon.Address})",
                    Type = RangeTestOption.MR,
                    Int = 1.ToString(),
                    TravelTime = travelTimeString,
                    TurnaroundTime = turnAroundTimeString,
                    SoundVelocity = soundVelocity.ToSoundVelocityDisplayString(),
                    RangeLength = range,
                    Range = rangeString,
                    CrossCorrelation = (response.Diagnostics != null) ? response.Diagnostics.CrossCorrelation : -1,
                    Amplitude = (response.Diagnostics != null) ? response.Diagnostics.Amplitude : -1,
                    InterferenceLevel = (response.Diagnostics != null) ? response.Diagnostics.InterferenceLevel : -1,
                    SignalToNoise = (response.Diagnostics != null) ? response.Diagnostics.SignalToNoise : -1
                });
            }
            else
            {
                // A response that is not Good still yields a row, with "--" in the timing and
                // range columns; RangeLength and the diagnostic fields keep the ResultItem
                // defaults.
                results.Add(new ResultItem()
                {
                    TimeStamp = TimeController.UtcNow,
                    From = $"Tcvr: {transceiver.Name}",
                    To = $"{request.Beacon.Name} ({request.Beacon.Address})",
                    Type = RangeTestOption.MR,
                    Int = 1.ToString(),
                    TravelTime = "--",
                    TurnaroundTime = "--",
                    SoundVelocity = soundVelocity.ToSoundVelocityDisplayString(),
                    Range = "--"
                });
            }
            return results;
        }

        /// <summary>
        /// Unlike measure-range, a response whose status is not Good adds no row here, so the
        /// result can be empty. Each Good response adds one row per receive signal, tagged with its
        /// interrogation cycle.
        /// </summary>
        private static async Task<IEnumerable<ResultItem>> RunTest(IG6TransceiverControl transceiver, G6RequestProgressViewModel requestProgressVM, RequestMeasureIndividual request, Speed soundVelocity)
        {
            List<ResultItem> results = new List<ResultItem>();

            await requestProgressVM.SendRequestAsync(transceiver, request, true);
            foreach (var response in request.Responses)
            {
                // A response from another address is labelled with that address; one from the
                // transceiver's own address shows the transceiver's name.
                string whoFrom = transceiver.Address != response.Address ? response.Address : $"Tcvr: {transceiver.Name}";
                if (response.ResponseStatus == ResponseStatus.Good)
                {
                    foreach (var rs in response.ReceiveSignalsList)
                    {
                        // Measure-individual uses the same fixed 320 ms turnaround for every
                        // signal.
                        TimeSpan turnAroundTime = TimeSpan.FromMilliseconds(320);
                        TimeSpan travelTime = rs.TravelTime;

                        Length range = Range(travelTime, turnAroundTime, soundVelocity);
                        string rangeString = range.ToDistanceString();

                        string travelTimeString = $"{travelTime.TotalMilliseconds.ToString("0.000")} ms";
                        string turnAroundTimeString = $"{turnAroundTime.TotalMilliseconds.ToString("0")} ms";
                        // Cross-correlation and amplitude come from the individual signal, while
                        // interference and signal-to-noise come from the response diagnostics and
                        // are shared by all signals of that response.
                        results.Add(new ResultItem()
                        {
                            TimeStamp = TimeController.UtcNow,
                            From = whoFrom,
                            To = rs.Address,
                            Type = RangeTestOption.MI,
                            Int = response.InterrogationCycle.ToString(),
                            TravelTime = travelTimeString,
                            TurnaroundTime = turnAroundTimeString,
                            SoundVelocity = soundVelocity.ToSoundVelocityDisplayString(),
                            Range = rangeString,
                            RangeLength = range,
                            CrossCorrelation = rs.CrossCorrelation,
                            Amplitude = rs.Amplitude,
                            InterferenceLevel = (response.Diagnostics != null) ? response.Diagnostics.InterferenceLevel : -1,
                            SignalToNoise = (response.Diagnostics != null) ? response.Diagnostics.SignalToNoise : -1
                        });
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Builds rows the same way as measure-individual, except that the turnaround for each
        /// signal comes from the configuration of its target beacon.
        /// </summary>
        private static async Task<IEnumerable<ResultItem>> RunTest(IG6TransceiverControl transceiver, G6RequestProgressViewModel requestProgressVM, RequestSimultaneousInterrogation request, Speed soundVelocity)
        {
            List<ResultItem> results = new List<ResultItem>();

            await requestProgressVM.SendRequestAsync(transceiver, request, true);
            foreach (var response in request.Responses)
            {
                string whoFrom = transceiver.Address != response.Address ? response.Address : $"Tcvr: {transceiver.Name}";
                if (response.ResponseStatus == ResponseStatus.Good)
                {
                    foreach (var rs in response.ReceiveSignalsList)
                    {
                        // The beacon is found by matching the signal's address against the
                        // request's target list; if several beacons share an address, the first
                        // one is used.
                        var beacon = request.ToBeacons.FirstOrDefault(s => s.Address == rs.Address);

                        TimeSpan turnAroundTime = beacon.ConfigurationStatus.TurnAroundTime;
                        TimeSpan travelTime = rs.TravelTime;
                        Length range = Range(travelTime, turnAroundTime, soundVelocity);
                        string rangeString = range.ToDistanceString();

                        string travelTimeString = $"{travelTime.TotalMilliseconds.ToString("0.000")} ms";
                        string turnAroundTimeString = $"{turnAroundTime.TotalMilliseconds.ToString("0")} ms";
                        results.Add(new ResultItem()
                        {
                            TimeStamp = TimeController.UtcNow,
                            From = whoFrom,
                            To = rs.Address,
                            Type = RangeTestOption.SI,
                            Int = response.InterrogationCycle.ToString(),
                            TravelTime = travelTimeString,
                            TurnaroundTime = turnAroundTimeString,
                            SoundVelocity = soundVelocity.ToSoundVelocityDisplayString(),
                            Range = rangeString,
                            RangeLength = range,
                            CrossCorrelation = rs.CrossCorrelation,
                            Amplitude = rs.Amplitude,
                            InterferenceLevel = (response.Diagnostics != null) ? response.Diagnostics.InterferenceLevel : -1,
                            SignalToNoise = (response.Diagnostics != null) ? response.Diagnostics.SignalToNoise : -1
                        });
                    }
                }
            }
            return results;
        }
    }
}
