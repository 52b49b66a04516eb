/*
 * Describes one selectable USBL data source: its id, name, raw data id, lever arm and system
 * offsets. ToXElement and FromXElement use the same child element names, so writing and reading
 * round-trips. UpdateFrom copies everything except Id, and value equality covers all five
 * properties.
 */
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.ViewModel;
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;


namespace ElleVo.UsblCal.Models
{
    public class UsblDataSourceReference : BindableObject, IEquatable<UsblDataSourceReference>
    {
        /// <summary>
        /// Gives a placeholder entry whose id is Guid.Empty and whose name is "None".
        /// </summary>
        public static UsblDataSourceReference CreateNone()
        {
            return new UsblDataSourceReference(Guid.Empty) { Name = "None" };
        }

        /// <summary>
        /// The lever arm and offsets start at Engineering3D.Zero and RawDataId at Guid.Empty; Name
        /// is left unset.
        /// </summary>
        public UsblDataSourceReference(Guid id)
        {
            Id = id;
            LeverArm = Engineering3D.Zero;
            SystemOffsets = Engineering3D.Zero;
            RawDataId = Guid.Empty;
        }
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Id", Id),
                new XElement("Name", Name),
                new XElement("RawDataId", RawDataId),
                LeverArm.ToXElement("LeverArm"),
                SystemOffsets.ToXElement("SystemOffsets")
            );
        }
        public UsblDataSourceReference(Guid id, XElement element)
            : this(id)
        {
            FromXElement(element);
        }

        public void FromXElement(XElement element)
        {
            // Id is taken from the element, replacing the id passed to the constructor. A missing
            // Name becomes null, and a missing RawDataId becomes Guid.Empty.
            Id = (Guid)element.Element("Id");
            Name = (string)element.Element("Name");
            RawDataId = (Guid?)element.Element("RawDataId") ?? Guid.Empty;
            LeverArm = new Engineering3D(element.Element("LeverArm"));
            SystemOffsets = new Engineering3D(element.Element("SystemOffsets"));
        }


        public UsblDataSourceReference(UsblDataSourceReference other)
            : this(other.Id)
        {
            UpdateFrom(other);
        }

        /// <summary>
        /// Id is not copied, so this instance keeps its own identity. The lever arm and offsets are
        /// new Engineering3D copies, not shared with other.
        /// </summary>
        public void UpdateFrom(UsblDataSourceReference other)
        {
            Name = other.Name;
            RawDataId = other.RawDataId;
            LeverArm = new Engineering3D(other.LeverArm);
            SystemOffsets = new Engineering3D(other.SystemOffsets);
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public Guid RawDataId { get; set; }
        public Engineering3D LeverArm { get; set; }
        public Engineering3D SystemOffsets { get; set; }


        /// <summary>
        /// All five properties, Id included, must match; the comparison stops at the first
        /// difference.
        /// </summary>
        public bool Equals(UsblDataSourceReference other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return Id.Equals(other.Id) && Name == other.Name && RawDataId.Equals(other.RawDataId) && LeverArm.Equals(other.LeverArm) && SystemOffsets.Equals(other.SystemOffsets);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((UsblDataSourceReference)obj);
        }
    }
}
