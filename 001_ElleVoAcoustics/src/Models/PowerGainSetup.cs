/*
 * Holds the acoustic power and gain settings together with the two maximum lengths they are
 * derived from. Both constructors ask PowerGainService for values computed from those lengths. The
 * XML constructor then lets each attribute present in the element override its computed value.
 * ToXElement writes the lengths as child elements and the other settings as attributes.
 * GetPowerGain packs the current settings into a PowerGain, and NotifyChanged raises Changed for
 * subscribers.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;

namespace ElleVo.Acoustics.Models
{
    public class PowerGainSetup
    {
        readonly Length DefaultMaxBaselineLength = Length.FromMetres(50);
        readonly Length DefaultMaxTransceiverTransponderLength = Length.FromMetres(50);

        /// <summary>
        /// The lengths are assigned first because PowerGainService computes the levels, gain,
        /// receive wait and blocking period from them. Every setting below then comes from that
        /// result.
        /// </summary>
        public PowerGainSetup()
        {
            MaxBaselineLength = DefaultMaxBaselineLength;
            MaxTransceiverTransponderLength = DefaultMaxBaselineLength;
            var param = PowerGainService.PowerGainFromMaxDistances6GOmni(MaxBaselineLength, MaxTransceiverTransponderLength);
            NavigationPowerLevel = param.NavigationPowerLevel;
            TelemetryStartPowerLevel = param.TelemetryStartPowerLevel;
            TelemetryDataPowerLevel = param.TelemetryDataPowerLevel;
            LinearGain = param.LinearGain;
            ReceiverWait = param.ReceiveWaitTime;
            BlockingPeriod = param.BlockingPeriod;
        }
        public PowerGainSetup(XElement element)
        {
            // A missing length element falls back to the 50 m default. The lengths must be settled
            // before the service call below, because every absent attribute takes its value from
            // that result.
            var maxblElement = element.Element(nameof(MaxBaselineLength));
            MaxBaselineLength = maxblElement != null ? new Length(maxblElement) : DefaultMaxBaselineLength;
            var mttElement = element.Element(nameof(MaxTransceiverTransponderLength));
            MaxTransceiverTransponderLength = mttElement != null ? new Length(mttElement) : DefaultMaxTransceiverTransponderLength;
            var param = PowerGainService.PowerGainFromMaxDistances6GOmni(MaxBaselineLength, MaxTransceiverTransponderLength);

            // The attribute is named ReceiveWait rather than after the property, matching the name
            // ToXElement writes.
            var rxw = element.Attribute("ReceiveWait");
            if (rxw != null)
            {
                // Stored in milliseconds; read with the same invariant format that ToXElement
                // writes, whatever the current culture.
                ReceiverWait = TimeSpan.FromMilliseconds((double)rxw);
            }
            else
            {
                ReceiverWait = param.ReceiveWaitTime;
            }

            var blk = element.Attribute(nameof(BlockingPeriod));
            if (blk != null)
            {
                BlockingPeriod = TimeSpan.FromMilliseconds((double)blk);
            }
            else
            {
                BlockingPeriod = param.BlockingPeriod;
            }

            // The integer attributes are read with int.Parse, which throws on text that is not an
            // integer. This constructor has no catch, so such an element makes construction fail
            // instead of falling back to the computed value.
            var lg = element.Attribute(nameof(LinearGain));
            if (lg != null)
            {
                LinearGain = int.Parse(lg.Value);
            }
            else
            {
                LinearGain = param.LinearGain;
            }

            var npl = element.Attribute(nameof(NavigationPowerLevel));
            if (npl != null)
            {
                NavigationPowerLevel = int.Parse(npl.Value);
            }
            else
            {
                NavigationPowerLevel = param.NavigationPowerLevel;
            }

            var tspl = element.Attribute(nameof(TelemetryStartPowerLevel));
            if (tspl != null)
            {
                TelemetryStartPowerLevel = int.Parse(tspl.Value);
            }
            else
            {
                TelemetryStartPowerLevel = param.TelemetryStartPowerLevel;
            }

            var tdpl = element.Attribute(nameof(TelemetryDataPowerLevel));
            if (tdpl != null)
            {
                TelemetryDataPowerLevel = int.Parse(tdpl.Value);
            }
            else
            {
                TelemetryDataPowerLevel = param.TelemetryDataPowerLevel;
            }
        }

        /// <summary>
        /// ReceiveWait and BlockingPeriod are written as millisecond numbers, which the XML
        /// constructor reads back as milliseconds.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement(MaxBaselineLength.ToXElement(nameof(MaxBaselineLength))),
                new XElement(MaxTransceiverTransponderLength.ToXElement(nameof(MaxTransceiverTransponderLength))),
                new XAttribute("ReceiveWait", ReceiverWait.TotalMilliseconds),
                new XAttribute(nameof(BlockingPeriod), BlockingPeriod.TotalMilliseconds),
                new XAttribute(nameof(LinearGain), LinearGain),
                new XAttribute(nameof(NavigationPowerLevel), NavigationPowerLevel),
                new XAttribute(nameof(TelemetryStartPowerLevel), TelemetryStartPowerLevel),
                new XAttribute(nameof(TelemetryDataPowerLevel), TelemetryDataPowerLevel));
        }

        public Length MaxBaselineLength { get; set; }
        public Length MaxTransceiverTransponderLength { get; set; }
        public TimeSpan ReceiverWait { get; set; }
        public TimeSpan BlockingPeriod { get; set; }
        public int NavigationPowerLevel { get; set; }
        public int TelemetryStartPowerLevel { get; set; }
        public int TelemetryDataPowerLevel { get; set; }
        public int LinearGain { get; set; }

        /// <summary>
        /// Builds a new PowerGain from the current property values. Because it holds only ints and
        /// TimeSpans, later changes to this setup do not reach an object already returned.
        /// </summary>
        public PowerGain GetPowerGain()
        {
            return new PowerGain(NavigationPowerLevel, TelemetryStartPowerLevel, TelemetryDataPowerLevel, LinearGain, BlockingPeriod, ReceiverWait);
        }

        public event EventHandler<EventArgs> Changed;

        /// <summary>
        /// The delegate is copied to a local first, so an unsubscribe between the null check and
        /// the call cannot leave it null. Handler exceptions are swallowed, and since a multicast
        /// delegate stops at the first throwing handler, later subscribers are not called in that
        /// case.
        /// </summary>
        public void NotifyChanged()
        {
            var changed = Changed;
            if (changed != null)
            {
                try
                {
                    changed(this, EventArgs.Empty);
                }
                catch { }
            }
        }
    }
    public class PowerGain
    {
        /// <summary>
        /// Takes the blocking period and receive wait as whole milliseconds, so blk 250 gives a 250
        /// ms BlockingPeriod. The second constructor takes them as TimeSpans directly.
        /// </summary>
        public PowerGain(int npl, int spl, int tpl, int lg, int blk, int rxw)
        {
            NavigationPowerLevel = npl;
            TelemetryStartPowerLevel = spl;
            TelemetryDataPowerLevel = tpl;
            LinearGain = lg;
            BlockingPeriod = TimeSpan.FromMilliseconds(blk);
            ReceiveWaitTime = TimeSpan.FromMilliseconds(rxw);
        }
        public PowerGain(int npl, int spl, int tpl, int lg, TimeSpan blk, TimeSpan rxw)
        {
            NavigationPowerLevel = npl;
            TelemetryStartPowerLevel = spl;
            TelemetryDataPowerLevel = tpl;
            LinearGain = lg;
            BlockingPeriod = blk;
            ReceiveWaitTime = rxw;
        }

        public int NavigationPowerLevel { get; set; }
        public int TelemetryStartPowerLevel { get; set; }
        public int TelemetryDataPowerLevel { get; set; }
        public int LinearGain { get; set; }
        public TimeSpan BlockingPeriod { get; set; }
        public TimeSpan ReceiveWaitTime { get; set; }
    }
}
