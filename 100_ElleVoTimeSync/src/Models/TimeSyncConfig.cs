/*
 * Holds the time-sync settings: the method used to align the clock with UTC, the 1 PPS and
 * message-time data sources, the message latency, per-constellation leap-second counts, SNTP
 * server settings, a PC-clock flag and a recording type. Static members list the selectable
 * methods with display labels and look up data sources through RealTimeObservationService.
 * Instances are duplicated with the copy constructor, compared with Equals, and saved and restored
 * as XML through ToXElement and FromXElement. FromXElement reads either a "1.0" layout or the
 * current one, and for most settings it keeps the current value when an element is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations;
using ElleVo.TimeSync.Models.SntpServer;
using ElleVo.NavViewCore;
using System.Xml.Linq;

namespace ElleVo.TimeSync.Models
{
    internal class TimeSyncConfig : IEquatable<TimeSyncConfig>
    {
        /// <summary>
        /// Yields the method/label pairs in a fixed order, and builds a new sequence on each read
        /// of the property.
        /// </summary>
        public static IEnumerable<Tuple<UtcSyncMethod, string>> TimeSyncMethods
        {
            get
            {
                yield return Tuple.Create(UtcSyncMethod.None, "Disabled");
                yield return Tuple.Create(UtcSyncMethod.Local, "Local PC Time");
                yield return Tuple.Create(UtcSyncMethod.OnePps, "1 PPS");
                yield return Tuple.Create(UtcSyncMethod.Message, "Message Time");
                yield return Tuple.Create(UtcSyncMethod.Network, "Network");
            }
        }

        public static IEnumerable<DataSource<OnePpsObservation>> AvailableOnePpsDataSources
        {
            get { return RealTimeObservationService.Instance.AllDataSourcesOfType<OnePpsObservation>(); }
        }

        public static DataSource<OnePpsObservation> FindOnePpsDataSource(Guid id)
        {
            return RealTimeObservationService.FindDataSource<OnePpsObservation>(id);
        }

        public static IEnumerable<DataSource> AvailableMessageTimeDataSources
        {
            // A source counts as message-time when its DataSentenceType implements IMessageUtc.
            // The filter runs again each time the result is enumerated.
            get { return RealTimeObservationService.Instance.Where(d => typeof (IMessageUtc).IsAssignableFrom(d.DataSentenceType)); }
        }

        public static DataSource FindMessageTimeDataSource(Guid id)
        {
            // Falls back to a placeholder named "None" with Guid.Empty when no source matches, so
            // this method never returns null.
            return AvailableMessageTimeDataSources.FirstOrDefault(i => i.Id == id) ?? new DataSource(new UniqueName("None", Guid.Empty), null, null);
        }

        /// <summary>
        /// These initializer values stay in effect unless the copy constructor or FromXElement
        /// overwrites them.
        /// </summary>
        public int GpsLeapSeconds { get; set; } = 18;
        public int GalileoLeapSeconds { get; set; } = 18;
        public int BeiDouLeapSeconds { get; set; } = 4;

        /// <summary>
        /// The leap-second counts keep their initializer values and SyncPcTime stays false.
        /// </summary>
        public TimeSyncConfig()
        {
            Method = UtcSyncMethod.None;
            OnePpsDataSourceId = Guid.Empty;
            MessageDataSourceId = Guid.Empty;
            MessageLatency = TimeSpan.Zero;
            SntpServerConfig = new SntpServerConfig();
            RecordingType = RecordingType.None;
        }

        /// <summary>
        /// Copies every setting from other. SntpServerConfig is rebuilt from other's instance
        /// rather than shared. A null other throws NullReferenceException.
        /// </summary>
        public TimeSyncConfig(TimeSyncConfig other)
        {
            Method = other.Method;
            OnePpsDataSourceId = other.OnePpsDataSourceId;
            MessageDataSourceId = other.MessageDataSourceId;
            MessageLatency = other.MessageLatency;
            GpsLeapSeconds = other.GpsLeapSeconds;
            GalileoLeapSeconds = other.GalileoLeapSeconds;
            BeiDouLeapSeconds = other.BeiDouLeapSeconds;
            SntpServerConfig = new SntpServerConfig(other.SntpServerConfig);
            SyncPcTime = other.SyncPcTime;
            RecordingType = other.RecordingType;
        }

        /// <summary>
        /// Writes Version "2.0". FromXElement treats any version other than "1.0", including a
        /// missing attribute, as this layout, and its casts read back the strings XElement produces
        /// here.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Version", "2.0"),
                new XElement("Method", Method),
                new XElement("OnePpsDataSourceId", OnePpsDataSourceId),
                new XElement("MessageDataSourceId", MessageDataSourceId),
                new XElement("MessageLatency", MessageLatency),
                new XElement("GpsLeapSeconds", GpsLeapSeconds),
                new XElement("GalileoLeapSeconds", GalileoLeapSeconds),
                new XElement("BeiDouLeapSeconds", BeiDouLeapSeconds),
                SntpServerConfig.ToXElement("SntpServerConfig"),
                new XElement("SyncPcTime", SyncPcTime),
                new XElement("RecordingType", RecordingType));
        }

        public void FromXElement(XElement element)
        {
            // A null element leaves all settings unchanged.
            if (element == null) return;

            // In the "1.0" layout the method, latency and data source sat under a Strategy
            // element.
            if ((string)element.Attribute("Version") == "1.0")
            {
                Method = element.Element("Strategy")?.GetAttributeValue("Type", Method) ?? Method;
                MessageLatency = (TimeSpan?)element.Element("Strategy")?.Element("MessageLatency") ?? MessageLatency;

                // Only the id belonging to the chosen method is read. For example, OnePps reads
                // Strategy/PPSDataSource/Item/@Id and falls back to Guid.Empty rather than the
                // previous id. Any other method leaves both ids unchanged.
                switch (Method)
                {
                    case UtcSyncMethod.OnePps:
                        OnePpsDataSourceId =
                            (Guid?)element.Element("Strategy")?.Element("PPSDataSource")?.Element("Item")?.Attribute("Id") ??
                            Guid.Empty;
                        break;
                    case UtcSyncMethod.Message:
                        MessageDataSourceId =
                            (Guid?)element.Element("Strategy")?.Element("DataSource")?.Element("Item")?.Attribute("Id") ??
                            Guid.Empty;
                        break;
                }

                RecordingType = element.GetElementValue<RecordingType>("RecordingType", RecordingType.None);
                // This layout had a single LeapSeconds value, which maps to GPS. The Galileo,
                // BeiDou, SNTP and SyncPcTime settings keep their current values.
                GpsLeapSeconds = (int?)element.Element("LeapSeconds") ?? GpsLeapSeconds;
            }
            else
            {
                Method = element.GetElementValue("Method", Method);
                OnePpsDataSourceId = (Guid?)element.Element("OnePpsDataSourceId") ?? OnePpsDataSourceId;
                MessageDataSourceId = (Guid?)element.Element("MessageDataSourceId") ?? MessageDataSourceId;
                MessageLatency = (TimeSpan?)element.Element("MessageLatency") ?? MessageLatency;
                GpsLeapSeconds = (int?)element.Element("GpsLeapSeconds") ?? GpsLeapSeconds;
                GalileoLeapSeconds = (int?)element.Element("GalileoLeapSeconds") ?? GalileoLeapSeconds;
                BeiDouLeapSeconds = (int?)element.Element("BeiDouLeapSeconds") ?? BeiDouLeapSeconds;
                SntpServerConfig.FromXElement(element.Element("SntpServerConfig"));
                SyncPcTime = (bool?)element.Element("SyncPcTime") ?? SyncPcTime;
                // Unlike most fields, RecordingType falls back to None rather than to its current
                // value.
                RecordingType = element.GetElementValue("RecordingType", RecordingType.None);
            }
        }

        public UtcSyncMethod Method { get; set; }
        public Guid OnePpsDataSourceId { get; set; }
        public Guid MessageDataSourceId { get; set; }
        public TimeSpan MessageLatency { get; set; }
        public SntpServerConfig SntpServerConfig { get; set; }
        public bool SyncPcTime { get; set; }
        public RecordingType RecordingType { get; set; }

        /// <summary>
        /// Compares the settings field by field, and uses SntpServerConfig's own Equals for that
        /// member.
        /// </summary>
        public bool Equals(TimeSyncConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            return Method == other.Method
                   && OnePpsDataSourceId == other.OnePpsDataSourceId
                   && MessageDataSourceId == other.MessageDataSourceId
                   && GpsLeapSeconds == other.GpsLeapSeconds
                   && GalileoLeapSeconds == other.GalileoLeapSeconds
                   && BeiDouLeapSeconds == other.BeiDouLeapSeconds
                   && SntpServerConfig.Equals(other.SntpServerConfig)
                   && SyncPcTime == other.SyncPcTime
                   && RecordingType == other.RecordingType;
        }
    }
}
