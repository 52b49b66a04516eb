/*
 * Holds a color map's value range and palette name, with defaults of -3000 to 1000 and "terrain",
 * and moves them to and from XML. The copy constructor clones all three settings. FromXElement
 * overlays only the child elements that are present, so missing ones keep their current values.
 * Equality and hashing compare all three settings by value.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.ConnectionService.MagneticFieldConnection.Models
{
    internal class ColorMapConfig : IEquatable<ColorMapConfig>
    {
        public double Lower
        {
            get;
            set;
        } = -3000;
        public double Upper
        {
            get;
            set;
        } = 1000;
        public string Palette
        {
            get;
            set;
        } = "terrain";

        public ColorMapConfig()
        { }

        public ColorMapConfig(ColorMapConfig other)
        {
            this.Lower = other.Lower;
            this.Upper = other.Upper;
            this.Palette = other.Palette;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Lower", this.Lower),
                new XElement("Upper", this.Upper),
                new XElement("Palette", this.Palette));
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // Casting a missing element to double? yields null, so ?? keeps the existing value. A
            // present but non-numeric element throws FormatException instead.
            this.Lower = (double?)element.Element("Lower") ?? this.Lower;
            this.Upper = (double?)element.Element("Upper") ?? this.Upper;
            this.Palette = (string)element.Element("Palette") ?? this.Palette;
        }

        public bool Equals(ColorMapConfig other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // double.Equals treats two NaN bounds as equal, unlike ==, which keeps Equals
            // consistent with GetHashCode.
            return
                this.Lower.Equals(other.Lower) &&
                this.Upper.Equals(other.Upper) &&
                this.Palette == other.Palette;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact type check means an instance of a derived class never equals a base
            // instance, even with the same settings.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((ColorMapConfig)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiplication by 397 wrap around instead of throwing. A null
            // Palette contributes 0, matching Equals treating two null palettes as equal.
            unchecked
            {
                int hashCode = this.Lower.GetHashCode();
                hashCode = (hashCode * 397) ^ this.Upper.GetHashCode();
                hashCode = (hashCode * 397) ^ (this.Palette != null ? this.Palette.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
