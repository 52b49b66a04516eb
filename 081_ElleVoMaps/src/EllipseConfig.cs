/*
 * Holds the drawing settings of an ellipse: outline and fill colour, line thickness, confidence
 * level and a map scale display. The settings can be copied and round-tripped through XML. Setting
 * ConfidenceLevel also replaces Description, so the description follows the level whenever it is
 * assigned, loaded or copied.
 */
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Extensions;

namespace ElleVo.Maps
{
    public class EllipseConfig
    {
        private ConfidenceLevel confidenceLevel;

        public EllipseConfig(Color color)
        {
            Color = color;
            Fill = Colors.Transparent;
            Thickness = 1;
            ConfidenceLevel = ConfidenceLevels.Create(ConfidenceLevelOptions.TwoD98);
            MapScaleDisplay = new MapScaleDisplay();
        }

        public EllipseConfig() : this(Colors.Aqua) { }

        public EllipseConfig AssignFrom(EllipseConfig other)
        {
            Color = other.Color;
            Fill = other.Fill;
            Thickness = other.Thickness;
            ConfidenceLevel = other.ConfidenceLevel;
            // MapScaleDisplay is copied into a new instance, so the two configs do not share one
            // object.
            MapScaleDisplay = new MapScaleDisplay(other.MapScaleDisplay);
            return this;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Color", Color.ToColorString()),
                new XElement("Fill", Fill.ToColorString()),
                new XElement("Thickness", Thickness),
                ConfidenceLevel.ToXElement("ConfidenceLevel"),
                MapScaleDisplay.ToXElement("Scale")
                );
        }

        public void FromXElement(XElement element)
        {
            if (element is null) { return; }
            Color = element.Element("Color").FromColorString(Color);
            Fill = element.Element("Fill").FromColorString(Fill);
            // A missing Thickness element casts to a null double?, so the current thickness is
            // kept.
            Thickness = (double?)element.Element("Thickness") ?? Thickness;
            // Unlike the other settings, the fallback passed here is the TwoD98 option and not the
            // current level.
            ConfidenceLevel = ConfidenceLevels.Create(element.Element("ConfidenceLevel"), ConfidenceLevelOptions.TwoD98);
            MapScaleDisplay.FromXElement(element.Element("Scale"));
        }

        public Color Color { get; set; }

        public Color Fill { get; set; }

        public double Thickness { get; set; }

        public ConfidenceLevel ConfidenceLevel
        {
            get => confidenceLevel;
            set
            {
                confidenceLevel = value;
                Description = confidenceLevel.Description;
            }
        }

        /// <summary>
        /// Description is not written to XML. It is restored from the confidence level when that
        /// level is loaded.
        /// </summary>
        public string Description { get; set; }
        public MapScaleDisplay MapScaleDisplay { get; set; }
    }
}
