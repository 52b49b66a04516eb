/*
 * Turns worst-case acoustic distances into a transceiver power and gain profile, checks a device's
 * reported configuration against that profile, and builds the request that applies it. Both public
 * distance methods clamp their inputs to 25–6000 m before calling the shared table lookup, so the
 * lookup's rounding-up search always finds a key. The status check compares each field of a
 * ConfigurationStatus6G with the profile. It lets a power level pass when it equals the nearest
 * level the fitted transducer offers. SettingsOk and the request builder reuse the same profile
 * fields. The class holds no state, and each lookup rebuilds its table.
 */
namespace ElleVo.Acoustics.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ElleVo.Acoustics.IO.G6Transceiver;
    using ElleVo.Common.Units;

    public static class PowerGainService
    {
        /// <summary>
        /// Adds the acoustic round trip to the turnaround time, because the signal covers the range
        /// out and back. For example, 2000 m at 1500 m/s gives 2 × 2000 / 1500 ≈ 2.67 s, plus tat.
        /// A zero sound velocity makes the quotient infinite, which TimeSpan.FromSeconds rejects
        /// with an exception.
        /// </summary>
        public static TimeSpan TimeoutFromRange(TimeSpan tat, Length range, Speed soundVelocity)
        {
            return TimeSpan.FromSeconds(2 * range.Metres / soundVelocity.MetresPerSecond) + tat;
        }

        /// <summary>
        /// The row is keyed by the transceiver-to-transponder distance first and the baseline
        /// second. A 300 m transponder distance with a 1500 m baseline therefore reads row (500,
        /// 2000).
        /// </summary>
        public static PowerGain PowerGainFromMaxDistances6GOmni(Length maxBaselineLength, Length maxDistanceTransceiverToTranponder)
        {
            // Clamping guarantees that the value falls inside the table's span. The lookup then
            // rounds up to the next of the grid values 25, 50, 100, 500, 1000, 2000, 3000, 4000,
            // 5000 or 6000.
            if (maxBaselineLength.IsGreaterThan(Length.FromMetres(6000)))
                maxBaselineLength = Length.FromMetres(6000);
            else if (maxBaselineLength.IsLessThan(Length.FromMetres(25)))
                maxBaselineLength = Length.FromMetres(25);

            // Same clamp for the transceiver distance. Without it, a value above 6000 m would
            // leave no key to round up to, and the lookup's Min would throw on an empty sequence.
            if (maxDistanceTransceiverToTranponder.IsGreaterThan(Length.FromMetres(6000)))
                maxDistanceTransceiverToTranponder = Length.FromMetres(6000);
            else if (maxDistanceTransceiverToTranponder.IsLessThan(Length.FromMetres(25)))
                maxDistanceTransceiverToTranponder = Length.FromMetres(25);

            // The lookup takes the transceiver distance first, the reverse of this method's
            // parameter order.
            return LookupPowerFromRanges(maxDistanceTransceiverToTranponder, maxBaselineLength);
        }

        /// <summary>
        /// Combines the normal lookup with one that has the two distances swapped. The result keeps
        /// every field of the normal row except ReceiveWaitTime, which becomes the sum of both
        /// rows' values. For a 300 m transceiver distance and a 1000 m baseline, the result is row
        /// (500, 1000) with its receive wait increased by that of row (1000, 500).
        /// </summary>
        public static PowerGain PowerGainFromMaxDistancesTransceiver(Length maxBaselineLength, Length maxDistanceTransceiverToTranponder)
        {
            // Clamped as in PowerGainFromMaxDistances6GOmni, so both lookups, including the
            // swapped one, stay inside the 25–6000 m grid.
            if (maxBaselineLength.IsGreaterThan(Length.FromMetres(6000)))
                maxBaselineLength = Length.FromMetres(6000);
            else if (maxBaselineLength.IsLessThan(Length.FromMetres(25)))
                maxBaselineLength = Length.FromMetres(25);

            if (maxDistanceTransceiverToTranponder.IsGreaterThan(Length.FromMetres(6000)))
                maxDistanceTransceiverToTranponder = Length.FromMetres(6000);
            else if (maxDistanceTransceiverToTranponder.IsLessThan(Length.FromMetres(25)))
                maxDistanceTransceiverToTranponder = Length.FromMetres(25);

            PowerGain pg = LookupPowerFromRanges(maxDistanceTransceiverToTranponder, maxBaselineLength);
            // Arguments swapped: the baseline is the first key and the transceiver distance the
            // second.
            PowerGain pg2 = LookupPowerFromRanges(maxBaselineLength, maxDistanceTransceiverToTranponder);
            // This assumes both lookups found a row. An off-grid distance uses the next grid row
            // here.
            pg.ReceiveWaitTime += pg2.ReceiveWaitTime;

            // Each lookup builds its table afresh, so changing pg here cannot alter the values
            // later lookups return.
            return pg;
        }

        /// <summary>
        /// Looks up the table row whose keys are the smallest grid values not below the two distances
        /// truncated to whole metres. The
        /// first key is the transceiver distance and the second is the baseline.
        /// </summary>
        private static PowerGain LookupPowerFromRanges(Length transceiver, Length baseline)
        {
            //Compatt 6 G Acoustic Data Transceiver Product Manual
            //search for profile per range pairs
            var query = new List<Tuple<int, int, PowerGain>>()
            { 
                #region Array Init
                new Tuple<int, int, PowerGain>(25, 25, new PowerGain(166, 166, 166, 6, 100, 800)),
                new Tuple<int, int, PowerGain>(25, 50, new PowerGain(166, 166, 166, 14, 100, 800)),
                new Tuple<int, int, PowerGain>(25, 100, new PowerGain(187, 166, 166, 6, 100, 800)),
                new Tuple<int, int, PowerGain>(25, 500, new PowerGain(187, 166, 166, 14, 100, 1600)),
                new Tuple<int, int, PowerGain>(25, 1000, new PowerGain(187, 166, 166, 14, 100, 2000)),
                new Tuple<int, int, PowerGain>(25, 2000, new PowerGain(190, 166, 166, 14, 100, 3600)),
                new Tuple<int, int, PowerGain>(25, 3000, new PowerGain(193, 166, 166, 20, 500, 4800)),
                new Tuple<int, int, PowerGain>(25, 4000, new PowerGain(196, 166, 166, 26, 500, 6000)),
                new Tuple<int, int, PowerGain>(25, 5000, new PowerGain(196, 166, 166, 26, 500, 7600)),
                new Tuple<int, int, PowerGain>(25, 6000, new PowerGain(196, 166, 166, 26, 500, 8800)),
                new Tuple<int, int, PowerGain>(50, 25, new PowerGain(166, 166, 166, 14, 100, 800)),
                new Tuple<int, int, PowerGain>(50, 50, new PowerGain(166, 166, 166, 14, 100, 800)),
                new Tuple<int, int, PowerGain>(50, 100, new PowerGain(187, 166, 166, 14, 100, 800)),
                new Tuple<int, int, PowerGain>(50, 500, new PowerGain(187, 166, 166, 14, 100, 1600)),
                new Tuple<int, int, PowerGain>(50, 1000, new PowerGain(187, 166, 166, 20, 100, 2000)),
                new Tuple<int, int, PowerGain>(50, 2000, new PowerGain(190, 166, 166, 20, 100, 3600)),
                new Tuple<int, int, PowerGain>(50, 3000, new PowerGain(193, 166, 166, 26, 500, 4800)),
                new Tuple<int, int, PowerGain>(50, 4000, new PowerGain(196, 166, 166, 26, 500, 6000)),
                new Tuple<int, int, PowerGain>(50, 5000, new PowerGain(196, 166, 166, 26, 500, 7600)),
                new Tuple<int, int, PowerGain>(50, 6000, new PowerGain(196, 166, 166, 26, 500, 8800)),
                new Tuple<int, int, PowerGain>(100, 25, new PowerGain(166, 187, 187, 6, 100, 800)),
                new Tuple<int, int, PowerGain>(100, 50, new PowerGain(166, 187, 187, 14, 100, 800)),
                new Tuple<int, int, PowerGain>(100, 100, new PowerGain(187, 187, 187, 6, 100, 800)),
                new Tuple<int, int, PowerGain>(100, 500, new PowerGain(187, 187, 187, 14, 100, 1600)),
                new Tuple<int, int, PowerGain>(100, 1000, new PowerGain(187, 187, 187, 14, 100, 2000)),
                new Tuple<int, int, PowerGain>(100, 2000, new PowerGain(190, 187, 187, 14, 100, 3600)),
                new Tuple<int, int, PowerGain>(100, 3000, new PowerGain(193, 187, 187, 20, 500, 4800)),
                new Tuple<int, int, PowerGain>(100, 4000, new PowerGain(196, 187, 187, 26, 500, 6000)),
                new Tuple<int, int, PowerGain>(100, 5000, new PowerGain(196, 187, 187, 26, 500, 7600)),
                new Tuple<int, int, PowerGain>(100, 6000, new PowerGain(196, 187, 187, 26, 500, 8800)),
                new Tuple<int, int, PowerGain>(500, 25, new PowerGain(166, 187, 187, 14, 100, 800)),
                new Tuple<int, int, PowerGain>(500, 50, new PowerGain(166, 187, 187, 14, 100, 800)),
                new Tuple<int, int, PowerGain>(500, 100, new PowerGain(187, 187, 187, 14, 100, 800)),
                new Tuple<int, int, PowerGain>(500, 500, new PowerGain(187, 187, 187, 14, 100, 1600)),
                new Tuple<int, int, PowerGain>(500, 1000, new PowerGain(187, 187, 187, 20, 100, 2000)),
                new Tuple<int, int, PowerGain>(500, 2000, new PowerGain(190, 187, 187, 20, 100, 3600)),
                new Tuple<int, int, PowerGain>(500, 3000, new PowerGain(193, 187, 187, 26, 500, 4800)),
                new Tuple<int, int, PowerGain>(500, 4000, new PowerGain(196, 187, 187, 26, 500, 6000)),
                new Tuple<int, int, PowerGain>(500, 5000, new PowerGain(196, 187, 187, 26, 500, 7600)),
                new Tuple<int, int, PowerGain>(500, 6000, new PowerGain(196, 187, 187, 26, 500, 8800)),
                new Tuple<int, int, PowerGain>(1000, 25, new PowerGain(166, 187, 187, 14, 100, 800)),
                new Tuple<int, int, PowerGain>(1000, 50, new PowerGain(166, 187, 187, 20, 100, 800)),
                new Tuple<int, int, PowerGain>(1000, 100, new PowerGain(187, 187, 187, 14, 100, 800)),
                new Tuple<int, int, PowerGain>(1000, 500, new PowerGain(187, 187, 187, 20, 100, 1600)),
                new Tuple<int, int, PowerGain>(1000, 1000, new PowerGain(187, 187, 187, 20, 100, 2000)),
                new Tuple<int, int, PowerGain>(1000, 2000, new PowerGain(190, 187, 187, 26, 100, 3600)),
                new Tuple<int, int, PowerGain>(1000, 3000, new PowerGain(193, 187, 187, 26, 500, 4800)),
                new Tuple<int, int, PowerGain>(1000, 4000, new PowerGain(196, 187, 187, 34, 500, 6000)),
                new Tuple<int, int, PowerGain>(1000, 5000, new PowerGain(196, 187, 187, 34, 500, 7600)),
                new Tuple<int, int, PowerGain>(1000, 6000, new PowerGain(196, 187, 187, 34, 500, 8800)),
                new Tuple<int, int, PowerGain>(2000, 25, new PowerGain(166, 190, 190, 14, 100, 800)),
                new Tuple<int, int, PowerGain>(2000, 50, new PowerGain(166, 190, 190, 20, 100, 800)),
                new Tuple<int, int, PowerGain>(2000, 100, new PowerGain(187, 190, 190, 14, 100, 800)),
                new Tuple<int, int, PowerGain>(2000, 500, new PowerGain(187, 190, 190, 20, 100, 1600)),
                new Tuple<int, int, PowerGain>(2000, 1000, new PowerGain(187, 190, 190, 26, 100, 2000)),
                new Tuple<int, int, PowerGain>(2000, 2000, new PowerGain(190, 190, 190, 26, 100, 3600)),
                new Tuple<int, int, PowerGain>(2000, 3000, new PowerGain(193, 190, 190, 34, 500, 4800)),
                new Tuple<int, int, PowerGain>(2000, 4000, new PowerGain(196, 190, 190, 34, 500, 6000)),
                new Tuple<int, int, PowerGain>(2000, 5000, new PowerGain(196, 190, 190, 34, 500, 7600)),
                new Tuple<int, int, PowerGain>(2000, 6000, new PowerGain(196, 190, 190, 34, 500, 8800)),
                new Tuple<int, int, PowerGain>(3000, 25, new PowerGain(166, 193, 190, 20, 100, 800)),
                new Tuple<int, int, PowerGain>(3000, 50, new PowerGain(166, 193, 190, 26, 100, 800)),
                new Tuple<int, int, PowerGain>(3000, 100, new PowerGain(187, 193, 190, 20, 100, 800)),
                new Tuple<int, int, PowerGain>(3000, 500, new PowerGain(187, 193, 190, 26, 100, 1600)),
                new Tuple<int, int, PowerGain>(3000, 1000, new PowerGain(187, 193, 190, 26, 100, 2000)),
                new Tuple<int, int, PowerGain>(3000, 2000, new PowerGain(190, 193, 190, 34, 100, 3600)),
                new Tuple<int, int, PowerGain>(3000, 3000, new PowerGain(193, 193, 190, 34, 500, 4800)),
                new Tuple<int, int, PowerGain>(3000, 4000, new PowerGain(196, 193, 190, 40, 500, 6000)),
                new Tuple<int, int, PowerGain>(3000, 5000, new PowerGain(196, 193, 190, 40, 500, 7600)),
                new Tuple<int, int, PowerGain>(3000, 6000, new PowerGain(196, 193, 190, 40, 500, 8800)),
                new Tuple<int, int, PowerGain>(4000, 25, new PowerGain(166, 196, 190, 26, 100, 800)),
                new Tuple<int, int, PowerGain>(4000, 50, new PowerGain(166, 196, 190, 26, 100, 800)),
                new Tuple<int, int, PowerGain>(4000, 100, new PowerGain(187, 196, 190, 26, 100, 800)),
                new Tuple<int, int, PowerGain>(4000, 500, new PowerGain(187, 196, 190, 26, 100, 1600)),
                new Tuple<int, int, PowerGain>(4000, 1000, new PowerGain(187, 196, 190, 34, 100, 2000)),
                new Tuple<int, int, PowerGain>(4000, 2000, new PowerGain(190, 196, 190, 34, 100, 3600)),
                new Tuple<int, int, PowerGain>(4000, 3000, new PowerGain(193, 196, 190, 40, 500, 4800)),
                new Tuple<int, int, PowerGain>(4000, 4000, new PowerGain(196, 196, 190, 40, 500, 6000)),
                new Tuple<int, int, PowerGain>(4000, 5000, new PowerGain(196, 196, 190, 40, 500, 7600)),
                new Tuple<int, int, PowerGain>(4000, 6000, new PowerGain(196, 196, 190, 40, 500, 8800)),
                new Tuple<int, int, PowerGain>(5000, 25, new PowerGain(166, 196, 190, 26, 100, 800)),
                new Tuple<int, int, PowerGain>(5000, 50, new PowerGain(166, 196, 190, 26, 100, 800)),
                new Tuple<int, int, PowerGain>(5000, 100, new PowerGain(187, 196, 190, 26, 100, 800)),
                new Tuple<int, int, PowerGain>(5000, 500, new PowerGain(187, 196, 190, 26, 100, 1600)),
                new Tuple<int, int, PowerGain>(5000, 1000, new PowerGain(187, 196, 190, 34, 100, 2000)),
                new Tuple<int, int, PowerGain>(5000, 2000, new PowerGain(190, 196, 190, 34, 100, 3600)),
                new Tuple<int, int, PowerGain>(5000, 3000, new PowerGain(193, 196, 190, 40, 500, 4800)),
                new Tuple<int, int, PowerGain>(5000, 4000, new PowerGain(196, 196, 190, 40, 500, 6000)),
                new Tuple<int, int, PowerGain>(5000, 5000, new PowerGain(196, 196, 190, 40, 500, 7600)),
                new Tuple<int, int, PowerGain>(5000, 6000, new PowerGain(196, 196, 190, 40, 500, 8800)),
                new Tuple<int, int, PowerGain>(6000, 25, new PowerGain(166, 196, 190, 26, 100, 800)),
                new Tuple<int, int, PowerGain>(6000, 50, new PowerGain(166, 196, 190, 26, 100, 800)),
                new Tuple<int, int, PowerGain>(6000, 100, new PowerGain(187, 196, 190, 26, 100, 800)),
                new Tuple<int, int, PowerGain>(6000, 500, new PowerGain(187, 196, 190, 26, 100, 1600)),
                new Tuple<int, int, PowerGain>(6000, 1000, new PowerGain(187, 196, 190, 34, 100, 2000)),
                new Tuple<int, int, PowerGain>(6000, 2000, new PowerGain(190, 196, 190, 34, 100, 3600)),
                new Tuple<int, int, PowerGain>(6000, 3000, new PowerGain(193, 196, 190, 40, 500, 4800)),
                new Tuple<int, int, PowerGain>(6000, 4000, new PowerGain(196, 196, 190, 40, 500, 6000)),
                new Tuple<int, int, PowerGain>(6000, 5000, new PowerGain(196, 196, 190, 40, 500, 7600)),
                new Tuple<int, int, PowerGain>(6000, 6000, new PowerGain(196, 196, 190, 40, 500, 8800)),
                #endregion
            };

            // Each truncated distance is rounded up to the next grid key. For example, 300 m uses
            // the 500 row and 1999.9 m uses the 2000 row.
            var transceiverKey = query.Where(s => s.Item1 >= (int)transceiver.Metres).Min(s => s.Item1);
            // Rounding up is done per axis, and the table holds every pairing of the ten first
            // keys with the ten second keys, so the chosen pair always exists. The (int) cast
            // truncates toward zero, so 25.9 m becomes 25 and uses the 25 row rather than the 50
            // row.
            var baselineKey = query.Where(s => s.Item2 >= (int)baseline.Metres).Min(s => s.Item2);
            var results = from s in query
                          where s.Item1 == transceiverKey &&
                                s.Item2 == baselineKey
                          select s.Item3;

            // FirstOrDefault gives the type's default only when no row matches, which cannot
            // happen once both keys were taken from the table itself.
            return results.FirstOrDefault();
        }

        /// <summary>
        /// Scans linearly for the available level with the smallest absolute difference from the
        /// request. For {166, 187, 196} and 190, the differences 24, 3 and 6 select 187. The strict
        /// &lt; keeps the earliest of equally close levels, so for {186, 194} and 190 it returns
        /// 186. An empty list makes First throw InvalidOperationException.
        /// </summary>
        public static int ClosestPower(IList<int> availPower, int requestedPower)
        {
            var closest = availPower.First();
            foreach (var iPow in availPower)
            {
                // Recomputed on each pass because closest may have changed on the previous one.
                var newDiff = Math.Abs(closest - requestedPower);
                if (Math.Abs(iPow - requestedPower) < newDiff)
                    closest = iPow;
            }
            return closest;
        }

        /// <summary>
        /// Compares the device's reported settings with the wanted profile and turnaround time,
        /// adding one short code to messages for each mismatch. The codes are RXW for receiver
        /// wait, LG for linear gain, BLK for blocking delay, NPL, TPL and SPL for the three power
        /// levels, and TAT for turnaround. Returns true with the single message "Status Ok" only
        /// when nothing differs. Returns false with "No Configuration Status" when the status, the
        /// fixed status or its transducer is missing.
        /// </summary>
        public static bool CompattPowerStatusMessage(
            ConfigurationStatus6G cs, 
            FixedStatus fs, 
            PowerGain powerGain,
            TimeSpan requiredTat,
            out List<string> messages)
        {
            messages = new List<string>();
            if (cs != null && fs != null && fs.Transducer != null)
            {
                bool setsOk = true;
                // ClosestPower is reached only when a power level differs from the profile, and
                // then it needs this list to be non-empty.
                var availPower = fs.Transducer.Power;
                if (cs.ReceiverWait != powerGain.ReceiveWaitTime)
                {
                    messages.Add("RXW");
                    setsOk = false;
                }

                if (powerGain.LinearGain != cs.LinearGain)
                {
                    messages.Add("LG");
                    setsOk = false;
                }

                if (powerGain.BlockingPeriod != cs.BlockingDelay)
                {
                    messages.Add("BLK");
                    setsOk = false;
                }

                // A power level passes if it equals the profile value or the nearest available
                // level to it. With profile 190, available {166, 187, 196} and a device at 187,
                // ClosestPower returns 187, the second test is false, and no NPL is added.
                if (powerGain.NavigationPowerLevel != cs.NavigationPowerLevel && 
                    cs.NavigationPowerLevel != ClosestPower(availPower, powerGain.NavigationPowerLevel))
                {
                    messages.Add("NPL");
                    setsOk = false;
                }

                if (powerGain.TelemetryDataPowerLevel != cs.TelemetryDataPowerLevel && 
                    cs.TelemetryDataPowerLevel != ClosestPower(availPower, powerGain.TelemetryDataPowerLevel))
                {
                    messages.Add("TPL");
                    setsOk = false;
                }

                if (powerGain.TelemetryStartPowerLevel != cs.TelemetryStartPowerLevel && 
                    cs.TelemetryStartPowerLevel != ClosestPower(availPower, powerGain.TelemetryStartPowerLevel))
                {
                    messages.Add("SPL");
                    setsOk = false;
                }

                // Uses exact TimeSpan equality, so a turnaround that differs by one tick is
                // reported.
                if (cs.TurnAroundTime != requiredTat)
                {
                    messages.Add("TAT");
                    setsOk = false;
                }

                if (setsOk)
                {
                    messages.Add("Status Ok");
                }

                return setsOk;
            }
            else
            {
                messages.Add("No Configuration Status");
            }

            return false;
        }

        /// <summary>
        /// Requires the device's CIS channel to match, then runs the full status check and discards
        /// its messages. Passing the device's own TurnAroundTime as the required value means the
        /// TAT comparison always passes here. A channel mismatch skips the status check entirely.
        /// cs must be non-null because CISChannel is read before the null guard inside
        /// CompattPowerStatusMessage.
        /// </summary>
        public static bool SettingsOk(ConfigurationStatus6G cs, FixedStatus fs, PowerGain powerGain, CIS cis)
        {
            List<string> messages;
            return cs.CISChannel == cis && CompattPowerStatusMessage(cs, fs, powerGain, cs.TurnAroundTime, out messages);
        }

        /// <summary>
        /// Copies the profile into a configuration request for the given device. Power levels are
        /// sent as the table gives them, not snapped with ClosestPower, and the turnaround time is
        /// not set here.
        /// </summary>
        public static RequestConfigurationStatus GetRequestForPowerAndCis(Compatt6 compatt, PowerGain powerGain, CIS cis)
        {
            return new RequestConfigurationStatus(compatt)
            {
                BlockingDelay = powerGain.BlockingPeriod,
                ReceiverWait = powerGain.ReceiveWaitTime,
                CIS = cis,
                LinearGain = powerGain.LinearGain,
                NavigationPowerLevel = powerGain.NavigationPowerLevel,
                TelemetryDataPowerLevel = powerGain.TelemetryDataPowerLevel,
                TelemetryStartPowerLevel = powerGain.TelemetryStartPowerLevel
            };
        }
    }
}
