using System;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;

namespace ElleVo.Geodetics.Models
{
    /// <summary>
    /// A named position, kept with the geodesy, used to check the configured horizontal systems.
    /// Two points are equal when their names and coordinates are equal.
    /// </summary>
    public class HorizontalCrsTestPoint : IEquatable<HorizontalCrsTestPoint>
    {
        public HorizontalCrsTestPoint()
        {
            Name = string.Empty;
            Coordinate = new Geographic2D(0.0, 0.0, Geodesy.Instance?.WGS84?.CrsCode ?? GeodeticConstants.WGS84Geo2DCrsCode);
        }

        /// <summary>
        /// Copies the name and the coordinate, so edits to the copy leave the original alone.
        /// </summary>
        public HorizontalCrsTestPoint(HorizontalCrsTestPoint other)
        {
            if (other == null)
            {
                throw new ArgumentNullException(nameof(other));
            }

            Name = other.Name;
            Coordinate = other.Coordinate == null ? null : Coordinate.FromXElement(other.Coordinate.ToXElement(other.Coordinate.GetType().Name));
        }

        /// <summary>
        /// Reads the element that ToXElement writes: a Name attribute and the coordinate as a child
        /// named after its kind.
        /// </summary>
        public HorizontalCrsTestPoint(XElement element)
        {
            Name = (string)element.Attribute("Name") ?? string.Empty;
            Coordinate = Coordinate.FromXElement(element.Elements().FirstOrDefault());
        }

        public string Name { get; set; }

        public Coordinate Coordinate { get; set; }

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name, new XAttribute("Name", Name ?? string.Empty));
            if (Coordinate != null)
            {
                element.Add(Coordinate.ToXElement(Coordinate.GetType().Name));
            }
            return element;
        }

        public bool Equals(HorizontalCrsTestPoint other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Name == other.Name && Equals(Coordinate, other.Coordinate);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as HorizontalCrsTestPoint);
        }

        public override int GetHashCode()
        {
            return (Name ?? string.Empty).GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
