/*
 * Serializes a WaypointDTO with DataContractSerializer, checks the XML for its root and element
 * names, then reads the same stream back and compares the fields.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Linq;
using ElleVo.NetworkServices.NavView;
using Xunit;

namespace ElleVo.Waypoints.Tests
{
    // Waypoint itself holds 2D graphics (PresentationCore), which Mono cannot load; the network
    // contract that carries it between stations can.
    public class WaypointContractTests
    {
        [Fact]
        public void WaypointMessage_RoundTripsUnderItsWireNames()
        {
            var dto = new WaypointDTO
            {
                Id = Guid.NewGuid(),
                Name = "Manifold A",
                RowVersion = "AAAAAAAAB9E=",
                Latitude = 58.25,
                Longitude = 5.5,
                Elevation = -112.5,
                Category = "Subsea",
                Visual3D = new VisualDTO { Filename = "manifold.obj", Rz = 45, SF = 2 }
            };
            var serializer = new DataContractSerializer(typeof(WaypointDTO));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, dto);

            // Writing leaves the stream at its end, so it is rewound before each read.
            stream.Position = 0;
            var root = XElement.Load(stream);
            Assert.Equal("Waypoint", root.Name.LocalName);
            // An empty namespace name means the root element carries no XML namespace.
            Assert.Equal("", root.Name.NamespaceName);
            Assert.Equal("manifold.obj", (string)root.Element("Visual3D").Element("Filename"));

            stream.Position = 0;
            // Reading the rewound stream gives a new object, whose fields are compared with the
            // original's.
            var read = (WaypointDTO)serializer.ReadObject(stream);
            Assert.Equal(dto.Id, read.Id);
            Assert.Equal("Manifold A", read.Name);
            Assert.Equal("AAAAAAAAB9E=", read.RowVersion);
            Assert.Equal(58.25, read.Latitude);
            Assert.Equal(-112.5, read.Elevation);
            // Visual2D was never set and must stay null after reading, while Visual3D keeps its
            // rotation.
            Assert.Null(read.Visual2D);
            Assert.Equal(45, read.Visual3D.Rz);
        }
    }
}
