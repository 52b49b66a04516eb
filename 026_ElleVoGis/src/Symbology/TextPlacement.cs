/*
 * Stores a text label's x and y displacement and its horizontal and vertical alignment. It offers
 * a copy constructor, a round trip through XElement, and equality that compares the four values
 * field by field.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.Gis.Symbology
{
    internal class TextPlacement : IEquatable<TextPlacement>
    {
        #region Properties

        /// <summary>
        /// By default, text is left-aligned and vertically centered with no offset.
        /// </summary>
        private const double DefaultDisplacement = 0d;
        private const HorzAlignment DefaultHorizontalAlignment = HorzAlignment.Left;
        private const VertAlignment DefaultVerticalAlignment = VertAlignment.Center;

        #endregion

        #region Constructors

        public TextPlacement()
        {
            DisplacementX = DefaultDisplacement;
            DisplacementY = DefaultDisplacement;
            HorizontalAlignment = DefaultHorizontalAlignment;
            VerticalAlignment = DefaultVerticalAlignment;
        }

        /// <summary>
        /// Every value is a double or an alignment value, so a copy shares no state with its
        /// source.
        /// </summary>
        public TextPlacement(TextPlacement other)
        {
            DisplacementX = other.DisplacementX;
            DisplacementY = other.DisplacementY;
            HorizontalAlignment = other.HorizontalAlignment;
            VerticalAlignment = other.VerticalAlignment;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Alignments are written as their names through XElement's content conversion.
        /// </summary>
        public virtual XElement ToXElement(XName name)
        {
            return new XElement(name,
                                // Displacement X
                                new XElement("DisplacementX", DisplacementX),
                                // Displacement Y
                                new XElement("DisplacementY", DisplacementY),
                                // Horizontal Alignment
                                new XElement("HorizontalAlignment", HorizontalAlignment),
                                // Vertical Alignment
                                new XElement("VerticalAlignment", VerticalAlignment)
                );
        }

        public virtual void FromXElement(XElement element)
        {
            if (element == null)
                return;

            // A missing displacement element resets the value to 0 rather than keeping the current
            // one, while the alignments pass their current values to GetElementValue; non-numeric
            // text throws FormatException.
            DisplacementX = (double?)element.Element("DisplacementX") ?? 0;
            DisplacementY = (double?)element.Element("DisplacementY") ?? 0;
            HorizontalAlignment = element.GetElementValue("HorizontalAlignment", HorizontalAlignment);
            VerticalAlignment = element.GetElementValue("VerticalAlignment", VerticalAlignment);
        }

        #endregion

        public double DisplacementX { get; set; }
        public double DisplacementY { get; set; }
        public HorzAlignment HorizontalAlignment { get; set; }
        public VertAlignment VerticalAlignment { get; set; }

        #region Implementation of IEquatable<TextPlacement>

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(TextPlacement other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Displacements are compared with ==, so offsets that differ by any amount make two
            // placements unequal.
            return other.DisplacementY == DisplacementY
                   && other.DisplacementX == DisplacementX
                   && other.HorizontalAlignment == HorizontalAlignment
                   && other.VerticalAlignment == VerticalAlignment;
        }

        #endregion
    }
}
