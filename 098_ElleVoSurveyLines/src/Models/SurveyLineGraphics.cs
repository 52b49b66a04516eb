using System;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Maps;

namespace ElleVo.SurveyLines.Models
{
    /// <summary>
    /// How a survey line is drawn on the maps: the line itself with its name, and the node labels.
    /// </summary>
    public class SurveyLineGraphics
    {
        /// <summary>
        /// Line and node labels share the one colour.
        /// </summary>
        public SurveyLineGraphics(Color color)
        {
            LineConfig = new PolylineEntityConfig(color);
            SymbolConfig = new SymbolTextEntityConfig(color);
        }

        /// <summary>
        /// Each new line gets a random bright colour, so lines next to each other can be told apart.
        /// </summary>
        public SurveyLineGraphics()
            : this(RandomColor.GetColor(ColorScheme.Random, Luminosity.Bright))
        {
        }

        public PolylineEntityConfig LineConfig { get; }

        public SymbolTextEntityConfig SymbolConfig { get; }

        public event EventHandler<EventArgs> Changed;

        /// <summary>
        /// Copies the settings into this instance's configs, so views bound to them stay attached.
        /// Changed is not raised; callers call NotifyChanged when done.
        /// </summary>
        public void AssignFrom(SurveyLineGraphics other)
        {
            if (other == null)
            {
                return;
            }

            LineConfig.AssignFrom(other.LineConfig);
            SymbolConfig.AssignFrom(other.SymbolConfig);
        }

        public void NotifyChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                LineConfig.ToXElement("LineConfig"),
                SymbolConfig.ToXElement("SymbolConfig"));
        }

        /// <summary>
        /// A null element, or a missing part, leaves the current settings in place.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            LineConfig.FromXElement(element.Element("LineConfig"));
            SymbolConfig.FromXElement(element.Element("SymbolConfig"));
        }
    }
}
