namespace ElleVo.LaybackConnection.Models
{
    using System.Xml.Linq;
    using ElleVo.Common.Extensions;

    using ElleVo.Common.Units;

    internal class LaybackGraphics3DConfig
    {
        /// Initializes a new instance of the <see cref="LaybackGraphics3DConfig"/> class.
        public LaybackGraphics3DConfig()
        {
          // The 3D layback line starts hidden. Its colour comes from Line3DConfig's random light
          // colour unless it is loaded from XML.
          this.LaybackLine = new Line3DConfig() { IsVisible = false };
        }

        /// <summary>
        /// To the <see cref="XElement"/>.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>
        /// XElement.
        /// </returns>
        public XElement ToXElement(XName name)
        {
            // The element names written here must match the names read back in FromXElement.
            return new XElement(
                name,
                this.LaybackLine.ToXElement("LaybackLine"),
                new XElement("TouchdownModelFile", this.TouchdownModelFile));
        }

        /// <summary>
        /// Froms the XElement.
        /// </summary>
        /// <param name="element">The element.</param>
        public void FromXElement(XElement element)
        {
            // A missing element leaves all defaults in place.
            if (element == null)
            {
                return;
            }

            this.LaybackLine.FromXElement(element.Element("LaybackLine"));
            // A missing TouchdownModelFile element gives an empty string, never null.
            this.TouchdownModelFile = (string)element.Element("TouchdownModelFile") ?? string.Empty;
        }

        /// <summary>
        /// Gets or sets the layback line.
        /// </summary>
        /// <value>The layback line.</value>
        public Line3DConfig LaybackLine { get; set; }

        /// <summary>
        /// Gets or sets the touchdown model file.
        /// </summary>
        /// <value>The touchdown model file.</value>
        public string TouchdownModelFile { get; set; }
    }
}
