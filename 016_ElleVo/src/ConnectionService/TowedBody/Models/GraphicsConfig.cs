using System;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Maps;

namespace ElleVo.ConnectionService.TowedBody.Models
{
    /// <summary>
    /// The towed body graphics configuration class.
    /// </summary>
    internal class GraphicsConfig : IEquatable<GraphicsConfig>
    {
        /// <summary>
        /// Creates from element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>GraphicsConfig.</returns>
        public static GraphicsConfig Create(XElement element)
        {
            GraphicsConfig config = new GraphicsConfig();
            config.FromXElement(element);

            return config;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphicsConfig"/> class.
        /// </summary>
        public GraphicsConfig()
        {
            TextConfig = new TextGraphicConfig();
            LineConfig = new LineGraphicConfig();
            // Line and text share one random colour, so the label matches its track on the map.
            Color color = RandomColor.GetColor(ColorScheme.Monochrome, Luminosity.Medium);
            LineConfig.Color = color;
            TextConfig.Foreground = color;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphicsConfig"/> class.
        /// </summary>
        /// <param name="other">The other.</param>
        public GraphicsConfig(GraphicsConfig other)
        {
            // Model3DFileName is not copied, saved or compared, so it does not survive a copy or a
            // save.
            LineConfig = new LineGraphicConfig(other.LineConfig);
            TextConfig = new TextGraphicConfig(other.TextConfig);
        }

        /// <summary>
        /// Gets or sets the line configuration.
        /// </summary>
        /// <value>The line configuration.</value>
        public LineGraphicConfig LineConfig { get; set; }

        /// <summary>
        /// Gets or sets the Text configuration.
        /// </summary>
        /// <value>The Text configuration.</value>
        public TextGraphicConfig TextConfig { get; set; }
        public string Model3DFileName { get; set; }

        /// <summary>
        /// Converts to xelement.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>System.Xml.Linq.XElement.</returns>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                LineConfig.ToXElement("LineConfig"),
                TextConfig.ToXElement("TextConfig")
            );
        }

        /// <summary>
        /// Froms the xelement.
        /// </summary>
        /// <param name="element">The element.</param>
        public void FromXElement(XElement element)
        {
            // A null element leaves the current line and text settings unchanged.
            if (element == null)
                return;

            LineConfig.FromXElement(element.Element("LineConfig"));
            TextConfig.FromXElement(element.Element("TextConfig"));
        }

        /// <summary>
        /// Returns a value indicating whether this instance is equal to a specified object.
        /// </summary>
        /// <param name="other">An object to compare with this instance.</param>
        /// <returns>true if obj is an instance of GraphicsConfig and equals the value of this instance; otherwise, false.</returns>
        public bool Equals(GraphicsConfig other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return TextConfig.Equals(other.TextConfig)
                && LineConfig.Equals(other.LineConfig);
        }
    }
}
