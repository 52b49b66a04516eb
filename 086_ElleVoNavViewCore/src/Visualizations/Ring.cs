/*
 * Holds one range ring's radius and colour, copies it, compares it by value and round-trips it
 * through XML, using the property names as element names.
 */
using System;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Visualizations
{
    /// <summary>
    /// A range ring drawn around an object: its radius and line colour.
    /// </summary>
    public class Ring : IEquatable<Ring>
    {
        /// <summary>
        /// The ring editors stop adding rings at this count.
        /// </summary>
        public const int MaxRings = 10;

        public Ring()
        {
            // A new ring is 100 m and yellow; these are also the values an element is read over.
            Radius = Length.FromMetres(100);
            Color = Colors.Yellow;
        }

        /// <summary>
        /// Reads other directly, so a null other throws.
        /// </summary>
        public Ring(Ring other)
        {
            Radius = other.Radius;
            Color = other.Color;
        }

        public Ring(XElement element) : this()
        {
            FromXElement(element);
        }

        public Length Radius { get; set; }
        public Color Color { get; set; }

        public XElement ToXElement(XName name)
        {
            // The colour is stored as the string from ToColorString, the form FromXElement reads
            // back with FromColorString.
            return new XElement(name,
                Radius.ToXElement(nameof(Radius)),
                new XElement(nameof(Color), Color.ToColorString()));
        }

        /// <summary>
        /// Missing values keep the current ones.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            Radius = (Length?)element.Element(nameof(Radius)) ?? Radius;
            Color = element.Element(nameof(Color)).FromColorString(Color);
        }

        public bool Equals(Ring other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return Radius.Equals(other.Radius) && Color.Equals(other.Color);
        }

        public override bool Equals(object obj) => Equals(obj as Ring);

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets the multiply by 397 wrap on overflow instead of throwing under
                // checked arithmetic; radius and colour both feed the hash, as in Equals.
                return (Radius.GetHashCode() * 397) ^ Color.GetHashCode();
            }
        }
    }
}
