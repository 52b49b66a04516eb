/*
 * Writes a structure and a jumper to XML with ToXElement, reads them back with the static Create
 * methods, and compares the results with each type's own equality. A second test covers a jumper
 * that has no coordinates, together with its copy constructor.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.SubseaStructures.Models;
using Xunit;

namespace ElleVo.SubseaStructures.Tests
{
    public class StructureXmlTests
    {
        [Fact]
        public void StructureAndJumper_RoundTripThroughTheirXml()
        {
            var structure = new StructureConfig
            {
                Name = "PLEM-1",
                Description = "export end",
                Group = "Field A",
                StructureType = StructureType.Wellhead,
                Geographic2D = new Geographic2D(58.25, 5.5),
                Vertical1D = new Vertical1D(Length.FromMetres(-112.5)),
                Heading = Angle.FromUnit(135.0, AngleUnit.Degree),
                Model3DFile = "plem.obj"
            };
            // The element name is given by the caller; Create takes the element that ToXElement
            // produced.
            var readStructure = StructureConfig.Create(structure.ToXElement("Structure"));
            Assert.Equal(structure, readStructure);
            // The enum value is also checked on its own after the equality check.
            Assert.Equal(StructureType.Wellhead, readStructure.StructureType);

            var jumper = new JumperConfig
            {
                Name = "J-1",
                Group = "Field A",
                BendRadius = Length.FromMetres(1.5),
                PressureConnectorHeight = Length.FromMetres(2),
                PressureConnectorDiameter = Length.FromMetres(0.3),
                Coordinates = new List<CompoundGeo2D>
                {
                    new CompoundGeo2D(new Geographic2D(58.25, 5.5), new Vertical1D(Length.FromMetres(-112))),
                    new CompoundGeo2D(new Geographic2D(58.2502, 5.5004), new Vertical1D(Length.FromMetres(-111)))
                }
            };
            // Both coordinate points carry a geographic position and a vertical height, and both
            // must come back.
            var readJumper = JumperConfig.Create(jumper.ToXElement("Jumper"));
            Assert.Equal(jumper, readJumper);
            Assert.Equal(2, readJumper.Coordinates.Count);
        }

        [Fact]
        public void JumperConfig_WithoutCoordinates_WritesAndCopies()
        {
            // Only the name is set, so the coordinate list is never filled.
            var config = new JumperConfig { Name = "J-2" };

            var read = JumperConfig.Create(config.ToXElement("Jumper"));

            // Reading back gives an empty coordinate list, not null.
            Assert.Empty(read.Coordinates);
            // The copy constructor must give a jumper equal to its source.
            Assert.Equal(config, new JumperConfig(config));
        }
    }
}
