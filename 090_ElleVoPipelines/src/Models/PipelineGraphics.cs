namespace ElleVo.Pipelines.Models
{
    using ElleVo.Common;
    using ElleVo.Maps;
    using System;
    using System.Linq;
    using System.Windows.Media;
    using System.Xml.Linq;

    /// <summary>
    /// How a pipeline (or its overage line) is drawn on the 2D maps: the line and the labelled
    /// nodes. Listeners are told through Changed once an editor has saved.
    /// </summary>
    public class PipelineGraphics
    {
        public PipelineGraphics() : this(RandomColor.GetColor(ColorScheme.Random, Luminosity.Bright)) { }

        /// <summary>
        /// The line and the node symbols start in the same colour; both are visible.
        /// </summary>
        public PipelineGraphics(Color color)
        {
            LineConfig = new PolylineEntityConfig(color)
            {
                IsVisible = true,
                Line =
                {
                    Thickness = 2.0,
                    DashArray = DashStyles.Solid.Dashes.ToArray()
                }
            };
            SymbolConfig = new SymbolTextEntityConfig(color)
            {
                IsVisible = true,
                Symbol =
                {
                    Symbol = EntitySymbolType.Circle
                }
            };
        }

        public PolylineEntityConfig LineConfig { get; private set; }

        public SymbolTextEntityConfig SymbolConfig { get; private set; }

        public event EventHandler<EventArgs> Changed;

        public void NotifyChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Copies the settings into this instance's own configs; Changed is not raised.
        /// </summary>
        public void AssignFrom(PipelineGraphics other)
        {
            if (other == null) return;
            LineConfig.AssignFrom(other.LineConfig);
            SymbolConfig.AssignFrom(other.SymbolConfig);
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                LineConfig.ToXElement("LineEntity"),
                SymbolConfig.ToXElement("SymbolEntity"));
        }

        /// <summary>
        /// A null element leaves the current settings unchanged.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null) return;
            LineConfig.FromXElement(element.Element("LineEntity"));
            SymbolConfig.FromXElement(element.Element("SymbolEntity"));
        }
    }
}
