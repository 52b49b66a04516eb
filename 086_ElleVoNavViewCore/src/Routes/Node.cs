/*
 * Represents a route node stored in geographic coordinates, with optional elevation, radius and
 * scaled station. An invalid Length marks each of these as absent. ToXElement writes only the
 * values that are present, and the XML constructor sets missing ones back to Invalid, so a round
 * trip keeps absence intact. The copy constructor keeps Id, while UniqueNewCopy assigns a new one.
 * Equality compares every stored field, including Id.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;
using System;
using System.Xml.Linq;

namespace ElleVo.NavViewCore.Routes
{
    public class Node : IUniqueName, IEquatable<Node>
    {
        static public Node SOL()
        {
            return new Node() { Name = "SOL" };
        }
        /// <summary>
        /// Offsets SOL's longitude by 1/3600 so that the two default end nodes do not coincide.
        /// </summary>
        static public Node EOL()
        {
            Node sol = SOL();
            return new Node()
            {
                Name = "EOL",
                Geographic2D = new Geographic2D(sol.Geographic2D.Lat, sol.Geographic2D.Lon + 1.0 / 3600.0)
            };
        }
        /// <summary>
        /// A new node gets a fresh Guid, and all optional values start invalid.
        /// </summary>
        public Node()
        {
            Id = Guid.NewGuid();
            Name = string.Empty;
            Geographic2D = Geographic2D.Default;
            Elevation = Length.Invalid;
            Radius = Length.Invalid;
            ScaledStation = Length.Invalid;
        }
        /// <summary>
        /// Keeps the same Id, so the copy compares equal to its source under Equals.
        /// </summary>
        public Node(Node other)
        {
            Id = other.Id;
            Name = other.Name;
            Description = other.Description;
            Geographic2D = other.Geographic2D;
            Elevation = other.Elevation;
            Radius = other.Radius;
            ScaledStation = other.ScaledStation;
        }
        /// <summary>
        /// Id is mandatory: the non-nullable Guid cast throws when the attribute is missing. Every
        /// other value falls back to empty or Invalid.
        /// </summary>
        public Node(XElement element)
        {
            Id = (Guid)element.Attribute(nameof(Id));
            Name = (string)element.Attribute(nameof(Name)) ?? string.Empty;
            Description = (string)element.Element(nameof(Description)) ?? string.Empty;
            Geographic2D = (Geographic2D)element.Element(nameof(Geographic2D)) ?? Geographic2D.Invalid; // Gets Lat/Long and Altitude
            Elevation = (Length?)element.Element(nameof(Elevation)) ?? Length.Invalid;
            Radius = (Length?)element.Element(nameof(Radius)) ?? Length.Invalid;
            ScaledStation = (Length?)element.Element(nameof(ScaledStation)) ?? Length.Invalid;
        }
        /// <summary>
        /// Builds a fresh Geographic2D from the source while giving the copy a new identity.
        /// </summary>
        static public Node UniqueNewCopy(Guid newGuid, Node other)
        {
            return new Node()
            {
                Id = newGuid,
                Name = other.Name,
                Description = other.Description,
                Geographic2D = new Geographic2D(other.Geographic2D),
                Elevation = other.Elevation,
                Radius = other.Radius,
                ScaledStation = other.ScaledStation
            };
        }
        /// <summary>
        /// Virtual so that derived types can add their own content to the element.
        /// </summary>
        public virtual XElement ToXElement(XName name)
        {
            XElement element = new XElement(name, new XAttribute(nameof(Id), Id));
            element.AddStringAttribute(nameof(Name), Name);
            element.AddStringElement(nameof(Description), Description);
            if (Geographic2D.IsValid)
                element.Add(Geographic2D.ToXElement(nameof(Geographic2D)));
            if (HasElevation)
                element.Add(Elevation.ToXElement(nameof(Elevation)));
            if (HasRadius)
                element.Add(Radius.ToXElement(nameof(Radius)));
            if (HasScaledStation)
                element.Add(ScaledStation.ToXElement(nameof(ScaledStation)));
            return element;
        }

        public Guid Id { get; set; }
        private string name;
        /// <summary>
        /// Null is stored as an empty string, so Name is never null.
        /// </summary>
        public string Name { get => name; set => name = value ?? string.Empty; }
        public string Description { get; set; }
        public Geographic2D Geographic2D { get; set; }
        public bool HasElevation => Elevation.IsValid;
        public Length Elevation { get; set; }
        public Length Depth { get => Elevation.Inverse(); set => Elevation = value.Inverse(); }
        /// <summary>
        /// Zero or negative radii count as no radius, not only invalid ones.
        /// </summary>
        public bool HasRadius => Radius.IsValid && Radius > Length.Empty;
        public Length Radius { get; set; }
        public bool HasScaledStation => ScaledStation.IsValid;
        public Length ScaledStation { get; set; }
        /// <summary>
        /// Nodes that carry a scaled station are reported as read-only.
        /// </summary>
        public bool IsReadOnly => HasScaledStation;
        public string ToDebugString()
        {
            return string.Format($"{Geographic2D.ToProjected2D()}");
        }

        /// <summary>
        /// Compares the backing name field directly, and both values are normalised to non-null by
        /// the setter.
        /// </summary>
        public bool Equals(Node other)
        {
            if (other is null)
                return false;

            // Optimization for a common success case.
            if (ReferenceEquals(this, other))
                return true;

            // Check properties that this class declares.
            if (Id == other.Id &&
                name == other.name &&
                Description == other.Description &&
                Geographic2D.Equals(other.Geographic2D))
            {
                return Elevation.Equals(other.Elevation) &&
                       Radius.Equals(other.Radius) &&
                       ScaledStation.Equals(other.ScaledStation);
            }

            return false;
        }
    }
}
