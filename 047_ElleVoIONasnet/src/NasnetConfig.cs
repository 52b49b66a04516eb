/*
 * Holds a NASNet receiver's settings and its POS and CRD report lists. New instances start on the
 * WGS84 2D geographic CRS with auto-detection on and empty report lists. The copy constructor
 * copies reports one by one. ToXElement and FromXElement round-trip the settings, with absent
 * elements leaving current values in place. Equality compares every setting and the reports in
 * order, while the hash uses only the CRS code and latency.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.IO.Nasnet.Models;

namespace ElleVo.IO.Nasnet
{
    /// <summary>
    /// Settings of a NASNet receiver: sentence time or arrival time, latency, the geographic CRS of
    /// the reported positions, whether unknown stations and tracked objects are added on arrival,
    /// and the configured CRD and POS reports.
    /// </summary>
    public class NasnetConfig : IEquatable<NasnetConfig>
    {
        public NasnetConfig()
        {
            // UseSentenceTime starts false, Latency at zero and ExpectedUpdateInterval at null.
            GeographicCrsCode = Geodetics.GeodeticConstants.WGS84Geo2DCrsCode;
            AutoDetectMessages = true;
            PosReports = new List<ReceiveReportConfig>();
            CrdReports = new List<ReceiveReportConfig>();
        }

        /// <summary>
        /// A deep copy: the reports are copied too, so editing the copy leaves the original alone.
        /// </summary>
        public NasnetConfig(NasnetConfig other)
        {
            UseSentenceTime = other.UseSentenceTime;
            Latency = other.Latency;
            GeographicCrsCode = other.GeographicCrsCode;
            AutoDetectMessages = other.AutoDetectMessages;
            ExpectedUpdateInterval = other.ExpectedUpdateInterval;
            PosReports = other.PosReports.Select(r => new ReceiveReportConfig(r)).ToList();
            CrdReports = other.CrdReports.Select(r => new ReceiveReportConfig(r)).ToList();
        }

        public bool UseSentenceTime { get; set; }

        public TimeSpan Latency { get; set; }

        public int GeographicCrsCode { get; set; }

        public bool AutoDetectMessages { get; set; }

        public TimeSpan? ExpectedUpdateInterval { get; set; }

        public IList<ReceiveReportConfig> PosReports { get; set; }

        public IList<ReceiveReportConfig> CrdReports { get; set; }

        public XElement ToXElement(XName name)
        {
            // Each report list is written inside its wrapper as Report children. An empty list
            // writes an empty wrapper, which reads back as an empty list.
            var element = new XElement(name,
                new XElement("UseSentenceTime", UseSentenceTime),
                new XElement("Latency", Latency),
                new XElement("GeographicCrsCode", GeographicCrsCode),
                new XElement("AutoDetectMessages", AutoDetectMessages),
                new XElement("PosReports", PosReports.Select(r => r.ToXElement("Report"))),
                new XElement("CrdReports", CrdReports.Select(r => r.ToXElement("Report"))));
            // Written only when set. Loading XML saved with no interval therefore keeps whatever
            // the target already holds. For example, a config holding 5 s stays at 5 s instead of
            // returning to null.
            if (ExpectedUpdateInterval.HasValue)
                element.Add(new XElement("ExpectedUpdateInterval", ExpectedUpdateInterval.Value));
            return element;
        }

        /// <summary>
        /// Reads what ToXElement writes; absent settings keep their current values.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            UseSentenceTime = (bool?)element.Element("UseSentenceTime") ?? UseSentenceTime;
            // Reads the XML duration form that ToXElement writes, for example PT2S for two
            // seconds.
            Latency = (TimeSpan?)element.Element("Latency") ?? Latency;
            GeographicCrsCode = (int?)element.Element("GeographicCrsCode") ?? GeographicCrsCode;
            AutoDetectMessages = (bool?)element.Element("AutoDetectMessages") ?? AutoDetectMessages;
            ExpectedUpdateInterval = (TimeSpan?)element.Element("ExpectedUpdateInterval") ?? ExpectedUpdateInterval;

            var pos = element.Element("PosReports");
            // When the wrapper is present, the list is replaced outright rather than merged.
            // Without the wrapper, the current list instance is kept.
            if (pos != null)
                PosReports = pos.Elements("Report").Select(ReceiveReportConfig.Create).ToList();

            var crd = element.Element("CrdReports");
            if (crd != null)
                CrdReports = crd.Elements("Report").Select(ReceiveReportConfig.Create).ToList();
        }

        /// <summary>
        /// Value equality: the same settings and equal reports in the same order.
        /// </summary>
        public bool Equals(NasnetConfig other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Reports are compared pairwise with their default equality, so the same reports in a
            // different order make the configs unequal.
            return UseSentenceTime == other.UseSentenceTime
                && Latency == other.Latency
                && GeographicCrsCode == other.GeographicCrsCode
                && AutoDetectMessages == other.AutoDetectMessages
                && ExpectedUpdateInterval == other.ExpectedUpdateInterval
                && PosReports.SequenceEqual(other.PosReports)
                && CrdReports.SequenceEqual(other.CrdReports);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as NasnetConfig);
        }

        public override int GetHashCode()
        {
            // Both hashed fields are compared in Equals, so equal configs always hash alike.
            return GeographicCrsCode.GetHashCode() ^ Latency.GetHashCode();
        }
    }
}
