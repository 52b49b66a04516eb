/*
 * Holds one modem status snapshot and moves it to and from XML. Create is the tolerant entry
 * point: it hands the element to the private XML constructor and turns a null element or any parse
 * failure into null. ToXElement writes the same child element names that constructor reads back,
 * with each TimeSpan stored as a millisecond number. The copy constructor and Equals work over the
 * properties they list, and the static Default fields hold starting values for the settings.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Time;
using ElleVo.Common.Extensions;

namespace ElleVo.Acoustics.Models
{
    public class ModemStatus6G : IEquatable<ModemStatus6G>
    {
        /// <summary>
        /// Returns null instead of throwing, so callers must check the result. For example, an
        /// element lacking ModemVersion makes the int cast throw inside the constructor, and the
        /// catch turns that into null.
        /// </summary>
        public static ModemStatus6G Create(XElement element)
        {
            if (element == null)
            {
                return null;
            }
            try
            {
                return new ModemStatus6G(element);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Sets only the timestamp, which has a private setter and so can be fixed only through a
        /// constructor. The other properties keep their type defaults until assigned.
        /// </summary>
        public ModemStatus6G(DateTime utcTimeStamp)
        {
            UtcTimeStamp = utcTimeStamp;
        }

        /// <summary>
        /// Copies the listed properties one by one. other must not be null, because the first read
        /// of other.UtcTimeStamp would throw.
        /// </summary>
        public ModemStatus6G(ModemStatus6G other)
        {
            UtcTimeStamp = other.UtcTimeStamp;
            ModemVersion = other.ModemVersion;
            DataDelay = other.DataDelay;
            ModemDelay = other.ModemDelay;
            UplinkDelay = other.UplinkDelay;
            MasterRetries = other.MasterRetries;
            SubframesMisses = other.SubframesMisses;
            Threshold = other.Threshold;
            InterCharacterTime = other.InterCharacterTime;
            ForwardQueue = other.ForwardQueue;
            MultiUser = other.MultiUser;
            MasterMode = other.MasterMode;
            BufferSize = other.BufferSize;
            BufferPercent = other.BufferPercent;
        }

        /// <summary>
        /// Each explicit cast on element.Element(...) throws when the child is absent or its text
        /// does not parse, and Create relies on this to reject incomplete status. Delay values are
        /// read as millisecond counts, the unit ToXElement writes.
        /// </summary>
        private ModemStatus6G(XElement element)
        {
            UtcTimeStamp = (DateTime)element.Element(nameof(UtcTimeStamp));
            ModemVersion = (int)element.Element(nameof(ModemVersion));
            DataDelay = ElleVo.Common.Time.Extensions.TimeSpanFromMilliseconds((double)element.Element(nameof(DataDelay)));
            ModemDelay = ElleVo.Common.Time.Extensions.TimeSpanFromMilliseconds((double)element.Element(nameof(ModemDelay)));
            UplinkDelay = ElleVo.Common.Time.Extensions.TimeSpanFromMilliseconds((double)element.Element(nameof(UplinkDelay)));
            // Unlike the casts around it, TelemetryScheme is read through XLinq.GetElementValue
            // with bps200 supplied as the default argument.
            TelemetryScheme = XLinq.GetElementValue<TelmetryScheme>(element, nameof(TelemetryScheme), TelmetryScheme.bps200);
            Port = XLinq.GetElementValue<Port>(element, nameof(Port));
            MasterRetries = (int)element.Element(nameof(MasterRetries));
            SubframesMisses = (int)element.Element(nameof(SubframesMisses));
            Threshold = (int)element.Element(nameof(Threshold));
            InterCharacterTime = ElleVo.Common.Time.Extensions.TimeSpanFromMilliseconds((double)element.Element(nameof(InterCharacterTime)));
            ForwardQueue = (bool)element.Element(nameof(ForwardQueue));
            MultiUser = (bool)element.Element(nameof(MultiUser));
            MasterMode = (bool)element.Element(nameof(MasterMode));
            BufferSize = (int)element.Element(nameof(BufferSize));
            BufferPercent = (double)element.Element(nameof(BufferPercent));
        }
        /// <summary>
        /// Uses the child names the private constructor reads, so the output of this method can be
        /// passed back to Create.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement(nameof(UtcTimeStamp), UtcTimeStamp),
                new XElement(nameof(ModemVersion), ModemVersion),
                new XElement(nameof(DataDelay), DataDelay.TotalMilliseconds),
                new XElement(nameof(ModemDelay), ModemDelay.TotalMilliseconds),
                new XElement(nameof(UplinkDelay), UplinkDelay.TotalMilliseconds),
                new XElement(nameof(TelemetryScheme), TelemetryScheme),
                new XElement(nameof(Port), Port),
                new XElement(nameof(MasterRetries), MasterRetries),
                new XElement(nameof(SubframesMisses), SubframesMisses),
                new XElement(nameof(Threshold), Threshold),
                new XElement(nameof(InterCharacterTime), InterCharacterTime.TotalMilliseconds),
                new XElement(nameof(ForwardQueue), ForwardQueue),
                new XElement(nameof(MultiUser), MultiUser),
                new XElement(nameof(MasterMode), MasterMode),
                new XElement(nameof(BufferSize), BufferSize),
                new XElement(nameof(BufferPercent), BufferPercent));
        }

        /// <summary>
        /// Settable only inside the class, so a snapshot keeps the timestamp it was constructed
        /// with.
        /// </summary>
        public DateTime UtcTimeStamp { get; private set; }
        public int ModemVersion { get; set; }
        public TimeSpan DataDelay { get; set; }
        public TimeSpan ModemDelay { get; set; }
        public TimeSpan UplinkDelay { get; set; }
        public TelmetryScheme TelemetryScheme { get; set; }
        public Port Port { get; set; }
        public int MasterRetries { get; set; }
        public int SubframesMisses { get; set; }
        public int Threshold { get; set; }
        public TimeSpan InterCharacterTime { get; set; }
        public bool ForwardQueue { get; set; }
        public bool MultiUser { get; set; }
        public bool MasterMode { get; set; }
        public int BufferSize { get; set; }
        public double BufferPercent { get; set; }
        /// <summary>
        /// A null other gives false. BufferPercent is compared within 0.001 to tolerate rounding
        /// from the XML round trip.
        /// </summary>
        public bool Equals(ModemStatus6G other)
        {
            // With the 0.001 tolerance, BufferPercent values 45.0004 and 45.0 compare equal, but
            // 45.0 and 45.002 do not. Every other listed member must match exactly.
            return
                other != null &&
                this.DataDelay == other.DataDelay &&
                this.ModemVersion == other.ModemVersion &&
                this.ModemDelay == other.ModemDelay &&
                this.UplinkDelay == other.UplinkDelay &&
                this.MasterRetries == other.MasterRetries &&
                this.SubframesMisses == other.SubframesMisses &&
                this.Threshold == other.Threshold &&
                this.InterCharacterTime == other.InterCharacterTime &&
                this.ForwardQueue == other.ForwardQueue &&
                this.MultiUser == other.MultiUser &&
                this.MasterMode == other.MasterMode &&
                this.BufferSize == other.BufferSize &&
                Math.Abs(this.BufferPercent - other.BufferPercent) < 0.001;
        }

        /// <summary>
        /// These are public static fields rather than constants, so any code can reassign them and
        /// the new value is seen process-wide.
        /// </summary>
        public static TimeSpan DefaultDataDelay = TimeSpan.FromMilliseconds(1024);
        public static TimeSpan DefaultModemDelay = TimeSpan.FromMilliseconds(512);
        public static TimeSpan DefaultUplinkDelay = TimeSpan.FromMilliseconds(512);
        public static TelmetryScheme DefaultTelemetryScheme = TelmetryScheme.bps200;
        public static Port DefaultPort = Port.DataPort;
        public static int DefaultMasterRetries = 1;
        public static int DefaultSubframesMisses = 1;
        public static int DefaultThreshold = 0;
        public static TimeSpan DefaultInterCharacterTime = TimeSpan.FromMilliseconds(32);
    }
}
