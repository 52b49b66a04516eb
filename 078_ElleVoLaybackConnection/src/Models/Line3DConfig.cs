namespace ElleVo.LaybackConnection.Models
{
    using System;
    using System.Windows.Media;
    using System.Xml.Linq;
    using Common;
    using ElleVo.Common;
    using ElleVo.Common.Extensions;
    using ElleVo.Common.Units;

    /// <summary>
    /// Class Line3DConfig.
    /// </summary>
    internal class Line3DConfig
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Line3DConfig" /> class.
        /// </summary>
        /// <param name="color">The color.</param>
        public Line3DConfig(Color color)
        {
            // Defaults: visible, with a 0.1 m diameter.
            this.IsVisible = true;
            this.Color = color;
            this.Diameter = Length.FromMetres(0.1);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Line3DConfig" /> class.
        /// </summary>
        public Line3DConfig()
            : this(RandomColor.GetColor(ColorScheme.Random, Luminosity.Light))
        {
        }

        /// <summary>
        /// To the XElement.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>XElement.</returns>
        public XElement ToXElement(XName name)
        {
            return new XElement(
                name,
                new XElement("IsVisible", this.IsVisible),
                new XElement("Color", this.Color.ToColorString()),
                this.Diameter.ToXElement("Diameter"));
        }

        /// <summary>
        /// Froms the XElement.
        /// </summary>
        /// <param name="element">The element.</param>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // Each value that is missing keeps its current value instead of being reset.
            this.IsVisible = (bool?)element.Element("IsVisible") ?? this.IsVisible;
            this.Color = element.Element("Color").FromColorString(this.Color);
            this.Diameter = (Length?)element.Element("Diameter") ?? this.Diameter;
        }

        /// <summary>
        /// Occurs when [changed].
        /// </summary>
        public event EventHandler<EventArgs> Changed;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        /// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>The color.</value>
        public Color Color { get; set; }

        /// <summary>
        /// Gets or sets the diameter.
        /// </summary>
        /// <value>The diameter.</value>
        public Length Diameter { get; set; }

        /// <summary>
        /// Notifies the changed.
        /// </summary>
        public void NotifyChanged()
        {
            // The handler is copied to a local to avoid a race with unsubscribe. Unlike the
            // graphics config, it is raised on the calling thread.
            var handler = this.Changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
