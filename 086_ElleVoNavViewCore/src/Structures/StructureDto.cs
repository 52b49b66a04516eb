/*
 * Carries a structure's identity, text fields, type, position, vertical value, three attitude
 * angles and two optional model file names, and converts them to and from XML. Create is the only
 * way in from XML, since FromXElement is private: it starts from the constructor's defaults and
 * overwrites each field whose child element yields a value. ToXElement writes the same element
 * names that FromXElement reads, with the type stored under StructureType, so a written element
 * reads back to the same values.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Structures
{
    public class StructureDto
    {
        public static StructureDto Create(XElement element)
        {
            // A null element gives null rather than an empty instance, so callers must check the
            // result.
            if (element == null)
            {
                return null;
            }

            var dto = new StructureDto();
            dto.FromXElement(element);
            return dto;
        }

        public StructureDto()
        {
            // These defaults survive any child element missing from the XML; for example, a
            // missing Heading leaves Angle.Empty.
            Id = Guid.NewGuid();
            Name = string.Empty;
            Description = string.Empty;
            Group = string.Empty;
            StructureDtoType = StructureDtoType.None;
            Geographic2D = Geographic2D.Invalid;
            Vertical1D = Vertical1D.Invalid;
            Heading = Angle.Empty;
            Pitch = Angle.Empty;
            Roll = Angle.Empty;
            Model2DFile = string.Empty;
            Model3DFile = string.Empty;
        }

        public XElement ToXElement(XName name)
        {
            var result = new XElement(name,
                new XElement("Id", Id),
                new XElement("Name", Name),
                new XElement("Description", Description),
                new XElement("Group", Group),
                new XElement("StructureType", StructureDtoType),
                Geographic2D.ToXElement("Geographic2D"),
                Vertical1D.ToXElement("Vertical1D"),
                Heading.ToXElement("Heading"),
                Pitch.ToXElement("Pitch"),
                Roll.ToXElement("Roll")
            );

            // The model file names are written only when non-empty; on reading, a missing element
            // leaves the empty default, so both cases come back as the same empty value.
            if (!string.IsNullOrEmpty(Model2DFile))
            {
                result.Add(new XElement("Model2DFile", Model2DFile));
            }

            if (!string.IsNullOrEmpty(Model3DFile))
            {
                result.Add(new XElement("Model3DFile", Model3DFile));
            }

            return result;
        }

        void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            Id = (Guid?)element.Element("Id") ?? Id;
            Name = (string)element.Element("Name") ?? Name;
            Description = (string)element.Element("Description") ?? Description;
            Group = (string)element.Element("Group") ?? Group;
            // The type is read from StructureType, not the property name, and the current value is
            // passed as the fallback for this extension read.
            StructureDtoType = element.GetElementValue("StructureType", StructureDtoType);
            // Geographic2D and Vertical1D are cast to their own types and keep their Invalid
            // defaults when the conversion yields null.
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
        public StructureDtoType StructureDtoType { get; set; }
        public Geographic2D Geographic2D { get; set; }
        public Vertical1D Vertical1D { get; set; }
        public Angle Heading { get; set; }
        public Angle Pitch { get; set; }
        public Angle Roll { get; set; }
        public string Model2DFile { get; set; }
        public string Model3DFile { get; set; }
    }
}
