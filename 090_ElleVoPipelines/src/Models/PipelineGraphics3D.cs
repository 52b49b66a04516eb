namespace ElleVo.Pipelines.Models
{
    using ElleVo.Common.Extensions;
    using ElleVo.Common.Units;
    using System;
    using System.Windows.Media;
    using System.Xml.Linq;

    /// <summary>
    /// How a pipeline is drawn on the 3D maps: a tube of the given diameter and colour along its
    /// profile.
    /// </summary>
    public class PipelineGraphics3D
    {
        private static readonly Color DefaultColor = Colors.Yellow;
        private static readonly Length DefaultDiameter = Length.FromMetres(0.5);

        public PipelineGraphics3D()
        {
            LineColor = DefaultColor;
            Diameter = DefaultDiameter;
            IsVisible = true;
        }

        public Color LineColor { get; set; }

        public Length Diameter { get; set; }

        public bool IsVisible { get; set; }

        public event EventHandler<EventArgs> Changed;

        public void NotifyChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Copies the values; Changed is not raised.
        /// </summary>
        public void AssignFrom(PipelineGraphics3D other)
        {
            if (other == null) return;
            LineColor = other.LineColor;
            Diameter = other.Diameter;
            IsVisible = other.IsVisible;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("IsVisible", IsVisible),
                Diameter.ToXElement("LineDiameter"),
                new XElement("LineColor", LineColor.ToColorString()));
        }

        /// <summary>
        /// A null element leaves the current settings unchanged; missing values take the defaults.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null) return;
            LineColor = ColorExtensions.FromColorString(element.Element("LineColor"), DefaultColor);
            Diameter = (Length?)element.Element("LineDiameter") ?? DefaultDiameter;
            IsVisible = ((bool?)element.Attribute("IsVisible")).GetValueOrDefault(true);
        }
    }
}
