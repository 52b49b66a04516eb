/*
 * Extends the ellipse entity settings with a text label configuration. The label is copied along
 * with the ellipse settings and is written to XML as a "Text" child element after them.
 */
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common;

namespace ElleVo.Maps
{
    public class AnnotatedEllipseEntityConfig : EllipseEntityConfig
    {
        private readonly TextConfig textConfig;

        /// <summary>
        /// The parameterless constructor picks a dark colour from RandomColor and passes it to the
        /// Color constructor, which gives it to the label's TextConfig.
        /// </summary>
        public AnnotatedEllipseEntityConfig() : this(RandomColor.GetColor(ColorScheme.Random, Luminosity.Dark)) { }

        public AnnotatedEllipseEntityConfig(Color color)
        {
            textConfig = new TextConfig(color);
        }

        /// <summary>
        /// Runs the parameterless constructor first so that the label object exists before
        /// AssignFrom copies into it.
        /// </summary>
        public AnnotatedEllipseEntityConfig(AnnotatedEllipseEntityConfig other) : this()
        {
            AssignFrom(other);
        }

        public AnnotatedEllipseEntityConfig AssignFrom(AnnotatedEllipseEntityConfig other)
        {
            // base.AssignFrom binds to EllipseEntityConfig's override without virtual dispatch, so
            // this call does not loop back through the EntityConfig overload below.
            base.AssignFrom(other);
            textConfig.AssignFrom(other.Text);
            return this;
        }

        /// <summary>
        /// A call through an EntityConfig reference copies the label too when the other is annotated.
        /// </summary>
        public override EntityConfig AssignFrom(EntityConfig other) =>
            other is AnnotatedEllipseEntityConfig annotated ? AssignFrom(annotated) : base.AssignFrom(other);

        /// <inheritdoc />
        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(textConfig.ToXElement("Text"));
            return element;
        }

        public override void FromXElement(XElement element)
        {
            if (element is null) { return; }
            textConfig.FromXElement(element.Element("Text"));
            base.FromXElement(element);
        }

        public TextConfig Text => textConfig;

    }
}
