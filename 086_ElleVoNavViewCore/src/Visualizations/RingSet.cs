using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.NavViewCore.Visualizations
{
    /// <summary>
    /// The range rings drawn around one object.
    /// </summary>
    public class RingSet : IEquatable<RingSet>
    {
        public RingSet()
        {
            Rings = new List<Ring>();
        }

        /// <summary>
        /// Deep copy: each ring is copied.
        /// </summary>
        public RingSet(RingSet other) : this()
        {
            UpdateFrom(other);
        }

        public IList<Ring> Rings { get; private set; }

        public void UpdateFrom(RingSet other)
        {
            Rings = other.Rings.Select(i => new Ring(i)).ToList();
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name, Rings.Select(i => i.ToXElement(nameof(Ring))));
        }

        /// <summary>
        /// Replaces the rings with those in the element; a null element leaves them unchanged.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            Rings = element.Elements(nameof(Ring)).Select(i => new Ring(i)).ToList();
        }

        public bool Equals(RingSet other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return Rings.SequenceEqual(other.Rings);
        }

        public override bool Equals(object obj) => Equals(obj as RingSet);

        public override int GetHashCode() => Rings.Count;
    }
}
