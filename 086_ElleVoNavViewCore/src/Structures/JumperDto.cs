/*
 * Carries a jumper's text fields, three Length measurements and a list of CompoundGeo2D points,
 * and converts them to and from XML. ToXElement writes one child per field plus a Coordinates
 * element with one Coordinate child per point, and FromXElement reads the same names back, so a
 * written element reads back to the same values. Create builds a default instance and fills it
 * through FromXElement, so any field absent from the XML keeps the constructor's default. The copy
 * constructor gives a second instance with the same Id and its own coordinate list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Structures
{
    public class JumperDto
    {
        /// <summary>
        /// Coordinates starts as an empty list until FromXElement runs or it is assigned.
        /// </summary>
        public JumperDto()
        {
            // These defaults are what FromXElement keeps for any child element that is missing, so
            // the fresh Guid survives only when the XML has no Id.
            Id = Guid.NewGuid();
            Name = string.Empty;
            Description = string.Empty;
            Group = string.Empty;
            PressureConnectorHeight = Length.Invalid;
            PressureConnectorDiameter = Length.Invalid;
            BendRadius = Length.Invalid;
            Coordinates = new List<CompoundGeo2D>();
        }

        public static JumperDto Create(XElement element)
        {
            // A null element gives null rather than an empty instance, so callers must check the
            // result.
            if (element == null)
            {
                return null;
            }

            var dto = new JumperDto();
            dto.FromXElement(element);
            return dto;
        }

        /// <summary>
        /// Copy constructor: each coordinate is rebuilt through CompoundGeo2D's own constructor so
        /// the list is not shared.
        /// </summary>
        public JumperDto(JumperDto other)
        {
            // The Id is copied rather than regenerated, so the copy carries the same identity as
            // the original.
            Id = other.Id;
            Name = other.Name;
            Description = other.Description;
            Group = other.Group;
            PressureConnectorHeight = other.PressureConnectorHeight;
            PressureConnectorDiameter = other.PressureConnectorDiameter;
            BendRadius = other.BendRadius;
            Coordinates = other.Coordinates.Select(i => new CompoundGeo2D(i)).ToList();
        }

        public XElement ToXElement(XName name)
        {
            var result = new XElement(name,
                new XElement("Id", Id),
                new XElement("Name", Name),
                new XElement("Description", Description),
                new XElement("Group", Group),
                PressureConnectorHeight.ToXElement("PressureConnectorHeight"),
                PressureConnectorDiameter.ToXElement("PressureConnectorDiameter"),
                BendRadius.ToXElement("BendRadius")
            );
            // The Coordinates wrapper is written even when the list is empty, giving an element
            // with no Coordinate children.
            var coords = new XElement("Coordinates");
            foreach (var coordinate in Coordinates)
            {
                coords.Add(coordinate.ToXElement("Coordinate"));
            }

            result.Add(coords);
            return result;
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // Each read falls back to the current value when the conversion yields null, as it
            // does for a missing Id, Name, Description or Group child.
            Id = (Guid?)element.Element("Id") ?? Id;
            Name = (string)element.Element("Name") ?? Name;
            Description = (string)element.Element("Description") ?? Description;
            Group = (string)element.Element("Group") ?? Group;
            PressureConnectorHeight = (Length?)element.Element("PressureConnectorHeight") ?? PressureConnectorHeight;
            PressureConnectorDiameter =
                (Length?)element.Element("PressureConnectorDiameter") ?? PressureConnectorDiameter;
            BendRadius = (Length?)element.Element("BendRadius") ?? BendRadius;

            // Coordinates are replaced, not merged: with no Coordinates child the result is an
            // empty list, whatever the instance held before.
            var coordinates = new List<CompoundGeo2D>();
            var element1 = element.Element("Coordinates");
            if (element1 != null)
            {
                foreach (var coord in element1.Elements("Coordinate"))
                {
                    coordinates.Add(CompoundGeo2D.Create(coord));
                }
            }

            Coordinates = coordinates;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Group { get; set; }
        public Length BendRadius { get; set; }
        public Length PressureConnectorHeight { get; set; }
        public Length PressureConnectorDiameter { get; set; }
        public IReadOnlyList<CompoundGeo2D> Coordinates { get; set; }
    }
}
