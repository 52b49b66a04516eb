using System;
using System.Xml.Linq;

namespace ElleVo.IO.Schilling
{
    /// <summary>
    /// Settings of AutoTrack: whether it runs, the point-to-route guidance calculation it follows,
    /// how often it sends, whether the steering is reversed, and the source number sent in the
    /// $NAVIPAC sentence.
    /// </summary>
    public class AutoTrackConfig
    {
        public AutoTrackConfig()
        {
            IsEnabled = false;
            GuidanceCalculationId = Guid.Empty;
            UpdateInterval = TimeSpan.FromSeconds(1);
            Inverse = false;
            Source = 0;
        }

        public AutoTrackConfig(AutoTrackConfig other)
        {
            IsEnabled = other.IsEnabled;
            GuidanceCalculationId = other.GuidanceCalculationId;
            UpdateInterval = other.UpdateInterval;
            Inverse = other.Inverse;
            Source = other.Source;
        }

        /// <summary>
        /// Reads the element that ToXElement writes; a missing child keeps its default.
        /// </summary>
        public AutoTrackConfig(XElement element) : this()
        {
            IsEnabled = (bool?)element.Element("IsEnabled") ?? IsEnabled;
            GuidanceCalculationId = (Guid?)element.Element("GuidanceCalculationId") ?? GuidanceCalculationId;
            UpdateInterval = (TimeSpan?)element.Element("UpdateInterval") ?? UpdateInterval;
            Inverse = (bool?)element.Element("Inverse") ?? Inverse;
            Source = (int?)element.Element("Source") ?? Source;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("IsEnabled", IsEnabled),
                new XElement("GuidanceCalculationId", GuidanceCalculationId),
                new XElement("UpdateInterval", UpdateInterval),
                new XElement("Inverse", Inverse),
                new XElement("Source", Source));
        }

        public bool IsEnabled { get; set; }

        public Guid GuidanceCalculationId { get; set; }

        public TimeSpan UpdateInterval { get; set; }

        public bool Inverse { get; set; }

        public int Source { get; set; }
    }
}
