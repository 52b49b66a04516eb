/*
 * Adds an EllipseConfig to the base entity settings and copies it only from other ellipse entity
 * configs. In XML it is nested as an "Ellipse" child after the base content.
 */
using System.Xml.Linq;

namespace ElleVo.Maps
{
    public class EllipseEntityConfig : EntityConfig
    {
        private readonly EllipseConfig ellipseConfig;

        public EllipseEntityConfig()
        {
            ellipseConfig = new EllipseConfig();
            // Entities of this kind start at half opacity.
            Opacity = 0.50;
        }

        public override EntityConfig AssignFrom(EntityConfig other)
        {
            base.AssignFrom(other);
            // For any other EntityConfig only the base settings are copied.
            if (other is EllipseEntityConfig otherEllipse)
                ellipseConfig.AssignFrom(otherEllipse.ellipseConfig);
            return this;
        }

        /// <inheritdoc />
        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(ellipseConfig.ToXElement("Ellipse"));
            return element;
        }

        /// <inheritdoc />
        public override void FromXElement(XElement element)
        {
            // A null element leaves both the base settings and the ellipse settings untouched.
            if (element is null) { return; }
            base.FromXElement(element);
            ellipseConfig.FromXElement(element.Element("Ellipse"));
        }

        public EllipseConfig Ellipse => ellipseConfig;
    }
}
