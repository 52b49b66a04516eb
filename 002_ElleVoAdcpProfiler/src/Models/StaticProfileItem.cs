/*
 * Holds one level of a static profile as an elevation and two velocity components, all zero on
 * creation, and gives it copying, an XML form and value equality. UpdateFrom does the copying for
 * the copy constructor, and FromXElement reads back the child elements that ToXElement writes,
 * under the same three names.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;

namespace ElleVo.AdcpProfiler.Models
{
    /// <summary>
    /// One level of a static profile: the current at an elevation, as east (X) and north (Y)
    /// components.
    /// </summary>
    internal class StaticProfileItem : IEquatable<StaticProfileItem>
    {
        public StaticProfileItem()
        {
            Elevation = Length.FromMetres(0);
            VelocityX = Speed.FromMetersPerSecond(0);
            VelocityY = Speed.FromMetersPerSecond(0);
        }

        /// <summary>
        /// Needs a non-null item; this() sets the zero defaults before UpdateFrom overwrites all
        /// three values.
        /// </summary>
        public StaticProfileItem(StaticProfileItem other) : this()
        {
            UpdateFrom(other);
        }

        public Length Elevation { get; set; }

        public Speed VelocityX { get; set; }

        public Speed VelocityY { get; set; }

        public void UpdateFrom(StaticProfileItem other)
        {
            Elevation = other.Elevation;
            VelocityX = other.VelocityX;
            VelocityY = other.VelocityY;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                Elevation.ToXElement("Elevation"),
                VelocityX.ToXElement("VelocityX"),
                VelocityY.ToXElement("VelocityY"));
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;
            // Each value is rebuilt from its child element and its current value; a missing root
            // element returns above and keeps all three.
            Elevation = new Length(element.Element("Elevation"), Elevation);
            VelocityX = new Speed(element.Element("VelocityX"), VelocityX);
            VelocityY = new Speed(element.Element("VelocityY"), VelocityY);
        }

        public bool Equals(StaticProfileItem other)
        {
            return other != null && Elevation.Equals(other.Elevation) && VelocityX.Equals(other.VelocityX) && VelocityY.Equals(other.VelocityY);
        }

        public override bool Equals(object obj)
        {
            // The cast gives null for null or any other type, so the result is false.
            return Equals(obj as StaticProfileItem);
        }

        public override int GetHashCode()
        {
            // The factor 397 keeps the two velocities apart, since plain XOR would hash alike when
            // they are swapped.
            return Elevation.GetHashCode() ^ (VelocityX.GetHashCode() * 397) ^ VelocityY.GetHashCode();
        }
    }
}
