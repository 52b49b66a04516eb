/*
 * Serializable settings for RigidTransformReference: its id, name and description, and the ids of
 * the CRS 1 and CRS 2 Geographic2D sources. The XML constructor requires the Id attribute and
 * falls back to the defaults for missing child elements. ToXElement writes the same layout it
 * reads. Equals compares all five values.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.RelativePosition.Models
{
    internal class RigidTransformReferenceConfig : IEquatable<RigidTransformReferenceConfig>
    {
        public RigidTransformReferenceConfig(Guid id)
        {
            Id = id;
            Name = "Target";
            Description = string.Empty;
            Crs1ReferenceId = Guid.Empty;
            Crs2ReferenceId = Guid.Empty;
        }

        public RigidTransformReferenceConfig(RigidTransformReferenceConfig other)
        {
            Id = other.Id;
            Name = other.Name;
            Description = other.Description;
            Crs1ReferenceId = other.Crs1ReferenceId;
            Crs2ReferenceId = other.Crs2ReferenceId;
        }

        /// <summary>
        /// The Guid cast throws when the Id attribute is absent or cannot be parsed, so reading
        /// fails instead of producing a config with no id.
        /// </summary>
        public RigidTransformReferenceConfig(XElement element) : this((Guid)element.Attribute("Id"))
        {
            // For example, a missing Name element leaves Name as "Target", and a missing
            // Crs1ReferenceId leaves Guid.Empty. A reference element whose text is not a Guid
            // makes its cast throw.
            Name = (string)element.Element("Name") ?? Name;
            Description = (string)element.Element("Description") ?? Description;
            Crs1ReferenceId = (Guid?)element.Element("Crs1ReferenceId") ?? Crs1ReferenceId;
            Crs2ReferenceId = (Guid?)element.Element("Crs2ReferenceId") ?? Crs2ReferenceId;
        }

        public Guid Id { get; }

        public string Name { get; set; }

        public string Description { get; set; }

        public Guid Crs1ReferenceId { get; set; }

        public Guid Crs2ReferenceId { get; set; }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Id", Id),
                new XElement("Name", Name),
                new XElement("Description", Description),
                new XElement("Crs1ReferenceId", Crs1ReferenceId),
                new XElement("Crs2ReferenceId", Crs2ReferenceId));
        }

        /// <summary>
        /// Every field must match, including Id, so configs for different references never compare
        /// equal.
        /// </summary>
        public bool Equals(RigidTransformReferenceConfig other)
        {
            return Id == other.Id
            && Name == other.Name
            && Description == other.Description
            && Crs1ReferenceId == other.Crs1ReferenceId
            && Crs2ReferenceId == other.Crs2ReferenceId;
        }
    }
}
