using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using ElleVo.IO.IxmebexPSONALL.DataSentences;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxmebexPSONALL.Models
{
    /// <summary>
    /// Decodes PSONALL messages and publishes each one through the report configured for its
    /// vehicle name and offset; messages of vehicles without a report are not decoded.
    /// </summary>
    public class IxmebexPSONALLDecodeStrategy : IDisposable
    {
        private readonly List<PsonAllReport> reports = new List<PsonAllReport>();

        public IxmebexPSONALLDecodeStrategy(IUniqueName parent, string category)
        {
            DataSource = DataSourceFactory.Create(new UniqueCategory(category, GuidUtility.Create(parent.Id, category)));
        }

        public event EventHandler<EventArgs> ConfigChanged;

        public DataSource DataSource { get; }

        public TimeSpan Latency { get; set; }

        /// <summary>
        /// When set, the latency of each message is taken from its time stamp.
        /// </summary>
        public bool UseSentenceTime { get; set; }

        /// <summary>
        /// The UTM zone that the eastings and northings are in.
        /// </summary>
        public IProjectedCrs ProjectedCrs { get; set; }

        /// <summary>
        /// A copy, so callers can iterate while reports are added or removed.
        /// </summary>
        public IEnumerable<PsonAllReport> Reports => reports.ToList();

        public void AddReport(Guid id, string name, string offset)
        {
            var report = new PsonAllReport(id, name, offset);
            reports.Add(report);
            DataSource.AddChild(report.DataSource);
            // Raised after the data source child is in place.
            NotifyConfigChanged();
        }

        public void RemoveReport(PsonAllReport report)
        {
            // A report not in the list returns false and nothing is raised.
            if (reports.Remove(report))
            {
                DataSource.RemoveChild(report.DataSource);
                NotifyConfigChanged();
            }
        }

        /// <summary>
        /// A renamed report keeps its id and data source, so subscribers stay connected.
        /// </summary>
        public void UpdateReport(PsonAllReport report, string name, string offset)
        {
            var index = reports.IndexOf(report);
            // Unknown reports and unchanged name and offset return without raising ConfigChanged.
            if (index < 0 || (report.VehicleName == name && report.VehicleOffset == offset))
            {
                return;
            }

            // The entry is replaced by a new object, so the old report reference no longer matches
            // IndexOf or RemoveReport. The data source is reused, so no child is removed or added.
            reports[index] = new PsonAllReport(report.Id, name, offset, report.DataSource);
            NotifyConfigChanged();
        }

        private void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Latency", Latency),
                new XElement("UseSentenceTime", UseSentenceTime),
                new XElement("ProjectedCrsCode", ProjectedCrs?.CrsCode ?? 0),
                new XElement("Reports", reports.Select(r => r.ToXElement("Report"))));
        }

        /// <summary>
        /// A missing element keeps the current value; the reports are replaced by those stored.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            Latency = (TimeSpan?)element.Element("Latency") ?? Latency;
            UseSentenceTime = (bool?)element.Element("UseSentenceTime") ?? UseSentenceTime;
            var crsCode = (int?)element.Element("ProjectedCrsCode");
            if (crsCode.HasValue)
            {
                // A code with no matching projected system sets ProjectedCrs to null rather than
                // keeping the old one.
                ProjectedCrs = Geodesy.Instance.ProjectedSystems.FirstOrDefault(i => i.CrsCode == crsCode.Value);
            }

            var reportsElement = element.Element("Reports");
            if (reportsElement != null)
            {
                // ToList because RemoveReport changes the list; each removal and each add raises
                // ConfigChanged.
                foreach (var report in reports.ToList())
                {
                    RemoveReport(report);
                }

                foreach (var reportElement in reportsElement.Elements("Report"))
                {
                    var report = new PsonAllReport(reportElement);
                    // The stored id is kept for the re-added report.
                    AddReport(report.Id, report.VehicleName, report.VehicleOffset);
                }
            }
        }

        public bool Decode(TimeSpan systemTime, byte[] data, string message)
        {
            // Parsed before the lookup, since the report key comes from the sentence's vehicle
            // name and offset.
            var sentence = new IxmebexPSONALLDataSentence(systemTime, message, ProjectedCrs) { Latency = Latency, Data = data };
            var report = reports.FirstOrDefault(r => r.Key == PsonAllReport.CreateUniqueName(sentence.VehicleName, sentence.VehicleOffset));
            // A message with no matching report is not published and returns false.
            if (report == null)
            {
                return false;
            }

            // A time of day of zero or less counts as no time stamp, so the configured Latency
            // stays.
            if (UseSentenceTime && sentence.UtcTimeOfDay > TimeSpan.Zero)
            {
                sentence.Latency = NmeaSentence.LatencyFromMessageTime(systemTime, sentence.UtcTimeOfDay);
            }

            report.Publish(sentence);
            return true;
        }

        public void Dispose()
        {
            // Drops all subscribers so the strategy no longer holds references to them.
            ConfigChanged = null;
        }
    }
}
