/*
 * Serializable settings for RigidTransformLocalReference: its id, name and description, the id of
 * the CRS 1 lever-arm source and the id of the CRS 2 guidance point. The XML constructor requires
 * the Id attribute and keeps the defaults for any missing child element. ToXElement writes the
 * same layout, so output reads back unchanged. Equals compares all five values.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.RelativePosition.Models
{
    internal class RigidTransformLocalReferenceConfig : IEquatable<RigidTransformLocalReferenceConfig>
    {
        public RigidTransformLocalReferenceConfig(Guid id)
        {
            Id = id;
            Name = "Target";
            Description = string.Empty;
            Crs1ReferenceId = Guid.Empty;
            Crs2ReferenceId = Guid.Empty;
        }

        public RigidTransformLocalReferenceConfig(RigidTransformLocalReferenceConfig other)
        {
            Id = other.Id;
            Name = other.Name;
            Description = other.Description;
            Crs1ReferenceId = other.Crs1ReferenceId;
            Crs2ReferenceId = other.Crs2ReferenceId;
        }

        /// <summary>
        /// The explicit Guid cast throws when the Id attribute is missing or malformed, so a config
        /// is never built without an id.
        /// </summary>
        public RigidTransformLocalReferenceConfig(XElement element) : this((Guid)element.Attribute("Id"))
        {
            // Each ?? keeps the default set by the id constructor. For example, XML without a Name
            // element still yields Name "Target".
            Name = (string)element.Element("Name") ?? Name;
            Description = (string)element.Element("Description") ?? Description;
            // A missing element keeps Guid.Empty, but Guid text that cannot be parsed makes the
            // cast throw.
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
        /// Checks every field, so two configs with the same Id but a different description are
        /// unequal.
        /// </summary>
        public bool Equals(RigidTransformLocalReferenceConfig other)
        {
            return Id == other.Id
             && Name == other.Name
             && Description == other.Description
             && Crs2ReferenceId == other.Crs2ReferenceId
             && Crs1ReferenceId == other.Crs1ReferenceId;
        }
    }
}
