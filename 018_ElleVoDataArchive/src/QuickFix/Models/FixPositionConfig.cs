/*
 * Holds the settings for one fix position: a name, three source ids and a waypoint flag. It can
 * copy them from another instance, write them to XML and read them back from XML, and compare two
 * instances by value. ToXElement and FromXElement use the same fixed child names, so output
 * written by one can be read by the other.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.DataArchive.QuickFix.Models
{
    internal class FixPositionConfig : IEquatable<FixPositionConfig>
    {
        /// <summary>
        /// The defaults are an empty name, Guid.Empty for all three source ids, and no automatic
        /// waypoint.
        /// </summary>
        public FixPositionConfig()
        {
            this.Name = string.Empty;
            this.Geographic2DSourceId = Guid.Empty;
            this.ElevationSourceId = Guid.Empty;
            this.HeadingSourceId = Guid.Empty;
            this.AutoCreateWaypoint = false;
        }

        /// <summary>
        /// Copies field by field. The Guids and the bool are value types and the string cannot be
        /// changed in place, so later edits to either instance do not affect the other. A null
        /// argument throws NullReferenceException.
        /// </summary>
        public FixPositionConfig(FixPositionConfig other)
        {
            this.Name = other.Name;
            this.Geographic2DSourceId = other.Geographic2DSourceId;
            this.ElevationSourceId = other.ElevationSourceId;
            this.HeadingSourceId = other.HeadingSourceId;
            this.AutoCreateWaypoint = other.AutoCreateWaypoint;
        }

        /// <summary>
        /// The caller chooses the outer element name, but the child names are fixed and must match
        /// the ones FromXElement reads. Guids are written in their standard string form and the
        /// bool as "true" or "false".
        /// </summary>
        public XElement ToXElement(XName name)
        {
            XElement e = new XElement(name,
                                new XElement("Name", this.Name),
                                new XElement("Geographic2DSourceId", this.Geographic2DSourceId),
                                new XElement("ElevationSourceId", this.ElevationSourceId),
                                new XElement("HeadingSourceId", this.HeadingSourceId),
                                new XElement("AutoCreateWaypoint", this.AutoCreateWaypoint));
            return e;
        }

        public void FromXElement(XElement element)
        {
            // A null element leaves every property as it was.
            if (element == null)
            {
                return;
            }

            // Each nullable cast gives null when that child is missing, so the ?? keeps the
            // current value. Partial XML therefore only overrides the children it contains. For
            // example, an element with only a Name child of "A" changes Name and nothing else.
            // Guid text that cannot be parsed throws FormatException.
            this.Name = (string)element.Element("Name") ?? this.Name;
            this.Geographic2DSourceId = (Guid?)element.Element("Geographic2DSourceId") ?? this.Geographic2DSourceId;
            this.ElevationSourceId = (Guid?)element.Element("ElevationSourceId") ?? this.ElevationSourceId;
            this.HeadingSourceId = (Guid?)element.Element("HeadingSourceId") ?? this.HeadingSourceId;

            // The bool conversion accepts "true"/"false" or "1"/"0", in any letter case.
            this.AutoCreateWaypoint = (bool?)element.Element("AutoCreateWaypoint") ?? this.AutoCreateWaypoint;
        }

        public string Name { get; set; }

        public Guid Geographic2DSourceId { get; set; }

        public Guid ElevationSourceId { get; set; }

        public Guid HeadingSourceId { get; set; }

        public bool AutoCreateWaypoint { get; set; }

        /// <summary>
        /// Compares this <see cref="FixPositionConfig"/> instance to another <see cref="FixPositionConfig"/>
        /// instance for value equality and returns a value indicating if they are equal.
        /// </summary>
        /// <param name="other">The <see cref="FixPositionConfig"/> instance to be compared.</param>
        /// <returns><c>true</c> if the two <see cref="FixPositionConfig"/> instances are value equal,
        /// <c>false</c> otherwise.</returns>
        public bool Equals(FixPositionConfig other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Names are compared with ordinal string equality, so "A" and "a" differ.
            return this.Name == other.Name &&
                    this.Geographic2DSourceId.Equals(other.Geographic2DSourceId) &&
                    this.ElevationSourceId.Equals(other.ElevationSourceId) &&
                    this.HeadingSourceId.Equals(other.HeadingSourceId) &&
                    this.AutoCreateWaypoint.Equals(other.AutoCreateWaypoint);
        }
    }
}
