/*
 * Holds one structure's configuration, including its identity, names, type, position, vertical
 * value, attitude angles and model file paths, and moves it between XML, a StructureDto and
 * copies. Instances come from the parameterless constructor's defaults, from Create with either
 * source, or from the copy constructor. FromXElement overwrites only the fields whose elements are
 * present. ToXElement writes the same element names FromXElement reads, so a written element can
 * be read back. Equality compares every field, and the hash combines most of them.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using System.Xml.Linq;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Structures;

namespace ElleVo.SubseaStructures.Models
{
    public class StructureConfig : IEquatable<StructureConfig>
    {
        /// <summary>
        /// Returns null for a null element rather than a default instance. Otherwise it starts from
        /// the parameterless constructor's defaults, so any element missing from the XML keeps that
        /// default, for example a newly generated Id.
        /// </summary>
        public static StructureConfig Create(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            var structureConfig = new StructureConfig();
            structureConfig.FromXElement(element);

            return structureConfig;
        }

        /// <summary>
        /// Returns null for a null DTO. The DTO's type is mapped through ToStructureType, and the
        /// position and vertical values are wrapped in new instances rather than assigned directly.
        /// </summary>
        public static StructureConfig Create(StructureDto other)
        {
            if (other == null)
            {
                return null;
            }

            return new StructureConfig
            {
                Id = other.Id,
                Name = other.Name,
                Description = other.Description,
                Group = other.Group,
                StructureType = other.StructureDtoType.ToStructureType(),
                Geographic2D = new Geographic2D(other.Geographic2D),
                Vertical1D = new Vertical1D(other.Vertical1D),
                Heading = other.Heading,
                Pitch = other.Pitch,
                Roll = other.Roll,
                Model2DFile = other.Model2DFile,
                Model3DFile = other.Model3DFile
            };
        }

        /// <summary>
        /// Strings start empty rather than null and the positions start as the Invalid markers, so
        /// a fresh instance has no null content. Id differs per instance unless it is overwritten.
        /// </summary>
        public StructureConfig()
        {
            Id = Guid.NewGuid();
            Name = string.Empty;
            Description = string.Empty;
            Group = string.Empty;
            StructureType = StructureType.None;
            Geographic2D = Geographic2D.Invalid;
            Vertical1D = Vertical1D.Invalid;
            Heading = Angle.Empty;
            Pitch = Angle.Empty;
            Roll = Angle.Empty;
            Model2DFile = string.Empty;
            Model3DFile = string.Empty;
        }

        /// <summary>
        /// other must be non-null, or the first read throws NullReferenceException. Geographic2D
        /// and Vertical1D get new instances, so the copy does not hold the same objects as the
        /// source.
        /// </summary>
        public StructureConfig(StructureConfig other)
        {
            Id = other.Id;
            Name = other.Name;
            Description = other.Description;
            Group = other.Group;
            StructureType = other.StructureType;
            Geographic2D = new Geographic2D(other.Geographic2D);
            Vertical1D = new Vertical1D(other.Vertical1D);
            Heading = other.Heading;
            Pitch = other.Pitch;
            Roll = other.Roll;
            Model2DFile = other.Model2DFile;
            Model3DFile = other.Model3DFile;
        }

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XElement("Id", Id),
                new XElement("Name", Name),
                new XElement("Description", Description),
                new XElement("Group", Group),
                new XElement("StructureType", StructureType),
                Geographic2D.ToXElement("Geographic2D"),
                Vertical1D.ToXElement("Vertical1D"),
                Heading.ToXElement("Heading"),
                Pitch.ToXElement("Pitch"),
                Roll.ToXElement("Roll"));

            // Null or empty model paths are left out entirely. On reading, a missing element keeps
            // the existing value, which after Create is an empty string.
            if (!string.IsNullOrEmpty(Model2DFile))
            {
                element.Add(new XElement("Model2DFile", Model2DFile));
            }

            if (!string.IsNullOrEmpty(Model3DFile))
            {
                element.Add(new XElement("Model3DFile", Model3DFile));
            }

            return element;
        }

        public void FromXElement(XElement element)
        {
            // A null element leaves every field unchanged.
            if (element == null)
            {
                return;
            }

            // Each field keeps its current value when its element is absent, because the Guid? and
            // string casts give null for a missing element and ?? falls back. A present but
            // malformed Id makes the Guid? cast throw FormatException.
            Id = (Guid?)element.Element("Id") ?? Id;
            Name = (string)element.Element("Name") ?? Name;
            Description = (string)element.Element("Description") ?? Description;
            Group = (string)element.Element("Group") ?? Group;
            StructureType = element.GetElementValue("StructureType", StructureType);
            // These casts are conversions defined on the position, vertical and angle types. The
            // ?? keeps the current value whenever a conversion yields null.
            Geographic2D = (Geographic2D)element.Element("Geographic2D") ?? Geographic2D;
            Vertical1D = (Vertical1D)element.Element("Vertical1D") ?? Vertical1D;
            Heading = (Angle?)element.Element("Heading") ?? Heading;
            Pitch = (Angle?)element.Element("Pitch") ?? Pitch;
            Roll = (Angle?)element.Element("Roll") ?? Roll;
            Model2DFile = (string)element.Element("Model2DFile") ?? Model2DFile;
            Model3DFile = (string)element.Element("Model3DFile") ?? Model3DFile;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Group { get; set; }
        public StructureType StructureType { get; set; }
        public Geographic2D Geographic2D { get; set; }
        public Vertical1D Vertical1D { get; set; }
        public Angle Heading { get; set; }
        public Angle Pitch { get; set; }
        public Angle Roll { get; set; }
        public string Model2DFile { get; set; }
        public string Model3DFile { get; set; }

        public bool Equals(StructureConfig other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Strings are compared by value with ==. The static Equals call for Geographic2D and
            // Vertical1D treats two nulls as equal and otherwise defers to the first object's
            // Equals.
            return Id.Equals(other.Id)
                && Name == other.Name
                && Description == other.Description
                && Group == other.Group
                && StructureType == other.StructureType
                && Equals(Geographic2D, other.Geographic2D)
                && Equals(Vertical1D, other.Vertical1D)
                && Heading.Equals(other.Heading)
                && Pitch.Equals(other.Pitch)
                && Roll.Equals(other.Roll)
                && Model2DFile == other.Model2DFile
                && Model3DFile == other.Model3DFile;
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

            // Requiring the exact runtime type keeps a derived instance from comparing equal to a
            // base instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((StructureConfig)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiplication wrap on overflow instead of throwing in a checked
            // build. Each step multiplies the running value by 397 and XORs in the next field,
            // with a null string adding 0. For example, with an Id hash of 1 and a null Name, the
            // second step gives 1*397 ^ 0 = 397.
            unchecked
            {
                var hashCode = Id.GetHashCode();
                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Description != null ? Description.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (int)StructureType;
                hashCode = (hashCode * 397) ^ (Geographic2D != null ? Geographic2D.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Vertical1D?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ Heading.GetHashCode();
                hashCode = (hashCode * 397) ^ Pitch.GetHashCode();
                hashCode = (hashCode * 397) ^ Roll.GetHashCode();
                hashCode = (hashCode * 397) ^ (Model2DFile != null ? Model2DFile.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Model3DFile != null ? Model3DFile.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
