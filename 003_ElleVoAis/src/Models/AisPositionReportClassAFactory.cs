/*
 * Decodes the body of an AIS class A position report from a six-bit bit reader into an
 * AisPositionReportClassA, and keeps a list of ranges per MMSI sorted nearest first. The factory
 * reads each field in turn from the shared SixBit cursor and maps the standard's "not available"
 * codes to NaN. RangeRefList holds at most one entry per MMSI and keeps its order through
 * AddOrUpdateOrdered.
 */
using System;
using ElleVo.Common.Ais;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.DataSentences;
using System.Linq;
using ElleVo.Common.Time;

namespace ElleVo.Ais.Models
{
    internal static class AisPositionReportClassAFactory
    {
        /// <summary>
        /// Each Get call consumes bits from state, so these reads must keep exactly this order and
        /// these widths; the message type field is not read here and arrives as messageType.
        /// </summary>
        public static AisPositionReportClassA FromSixBit(TimeSpan timeStamp, SixBit state, uint messageType)
        {
            var o = new AisPositionReportClassA
            {
                UtcTime = TimeController.UtcFromSystem(timeStamp),
                MessageType = messageType,
                RepeatIndicator = state.GetUInt(2),
                Mmsi = state.GetUInt(30),
                NavigationStatus = (AisNavigationStatus)state.GetUInt(4)
            };
            o.DecodeRateOfTurn(state.GetSInt(8));
            var rSog = state.GetUInt(10);
            // Raw speed is in tenths of a knot and 1023 means unavailable; for example, 123 gives
            // 12.3.
            o.Sog = rSog == 1023 ? float.NaN : rSog * 0.1;
            o.Accuracy = state.GetBool();
            // Longitude then latitude, as 28 and 27 bits, passed a scale of 600000, which matches
            // AIS units of 1/10000 minute.
            o.Longitude = state.GetDouble(28, 600000);
            o.Latitude = state.GetDouble(27, 600000);
            var rCog = state.GetUInt(12);
            // Course is in tenths of a degree and 3600 is the unavailable code; for example, 1800
            // gives 180.0.
            o.Cog = rCog == 3600 ? double.NaN : rCog * 0.1;
            var rHdg = state.GetUInt(9);
            // Heading is in whole degrees and 511 means not available.
            o.Hdg = rHdg == 511 ? double.NaN : rHdg;
            o.TimeStamp = state.GetUInt(6);
            o.ManeuverIndicator = (ManeuverIndicator)state.GetUInt(2);
            // Read and discarded only to move the cursor to the RAIM flag.
            state.GetUInt(3); // spare bits
            o.Raim = state.GetBool();
            o.RadioStatus = state.GetUInt(19);
            return o;
        }
    }

    internal class RangeRef
    {
        public RangeRef(uint mmsi, Length range)
        { Mmsi = mmsi; Range = range; }
        public uint Mmsi { get; }
        /// <summary>
        /// Setting Range in place does not reorder a RangeRefList; the list stays sorted only when
        /// changes go through AddOrUpdateOrdered.
        /// </summary>
        public Length Range { get; set; }
    }

    internal class RangeRefList : System.Collections.Generic.List<RangeRef>
    {
        /// <summary>
        /// Any existing entry for the MMSI is removed first, so there is one entry per MMSI. The
        /// new entry goes before the first strictly larger range, so ties land after existing equal
        /// ranges. For example, ranges 1, 3, 5 plus a new 3 give 1, 3, new 3, 5.
        /// </summary>
        public void AddOrUpdateOrdered(RangeRef newRef)
        {
            var rem = this.FirstOrDefault(s => s.Mmsi == newRef.Mmsi);
            if (rem != null)
            {
                this.Remove(rem);
            }

            if (Count == 0)
            {
                Add(newRef);
                return;
            }
            for (int i = 0; i < Count; i++)
            {
                if (newRef.Range < this[i].Range)
                {
                    Insert(i, newRef);
                    return;
                }
            }
            Add(newRef);
        }

        public override string ToString()
        {
            var s = new System.Text.StringBuilder();
            foreach (var r in this)
            {
                s.Append(string.Format("  {0}:{1}", r.Mmsi, r.Range));
            }
            return s.ToString();
        }
    }
}
