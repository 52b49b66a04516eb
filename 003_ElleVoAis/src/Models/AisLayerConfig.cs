using System;
using System.Xml.Linq;
using ElleVo.Maps;

namespace ElleVo.Ais.Models
{
    /// <summary>
    /// Default look of the AIS targets on the 2D map: the vessel outline (line) and its label
    /// (text), saved with the service configuration.
    /// </summary>
    internal class AisLayerConfig : IEquatable<AisLayerConfig>
    {
        public AisLayerConfig()
        {
            LineConfig = new LineGraphicConfig();
            TextConfig = new TextGraphicConfig();
        }

        public AisLayerConfig(AisLayerConfig other)
        {
            LineConfig = new LineGraphicConfig(other.LineConfig);
            TextConfig = new TextGraphicConfig(other.TextConfig);
        }

        public LineGraphicConfig LineConfig { get; set; }

        public TextGraphicConfig TextConfig { get; set; }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                LineConfig.ToXElement("LineConfig"),
                TextConfig.ToXElement("TextConfig"));
        }

        /// <summary>
        /// A missing element keeps the current settings.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null) return;
            LineConfig.FromXElement(element.Element("LineConfig"));
            TextConfig.FromXElement(element.Element("TextConfig"));
        }

        public bool Equals(AisLayerConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            return LineConfig.Equals(other.LineConfig) && TextConfig.Equals(other.TextConfig);
        }
    }
}
