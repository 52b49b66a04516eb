/*
 * Checks that the Wp3 model deserializes with XmlSerializer, including the root attribute and
 * elements and each STATICOBJECT under Waypoint in file order.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ElleVo.IO.Eiva.Wp3.Models;
using Xunit;

namespace ElleVo.IO.Eiva.Tests
{
    // The device reads a WP3 file through this serializer and then builds 106's waypoints, whose
    // 2D graphics (PresentationCore) Mono cannot load; the file reading is tested here.
    public class Wp3FileTests
    {
        [Fact]
        public void Wp3File_ReadsEachStaticObject()
        {
            const string file = @"<?xml version=""1.0"" encoding=""utf-8""?>
<wp3 VERSION=""3"">
  <ContainerGuid>3f2504e0-4f89-11d3-9a0c-0305e82c3301</ContainerGuid>
  <ContainerRev>7</ContainerRev>
  <Waypoint>
    <STATICOBJECT>
      <NAME>TDP</NAME>
      <GUID>9a5b7c1e-2d3f-4a6b-8c9d-0e1f2a3b4c5d</GUID>
      <RevisionNumber>4</RevisionNumber>
      <VISIBLE>1</VISIBLE>
      <Position.X>456123.25</Position.X>
      <Position.Y>6543210.5</Position.Y>
      <Position.Z>-120.75</Position.Z>
      <Color>255</Color>
    </STATICOBJECT>
    <STATICOBJECT>
      <NAME>Anchor 2</NAME>
      <GUID>1b2c3d4e-5f60-4718-92a3-b4c5d6e7f809</GUID>
      <RevisionNumber>1</RevisionNumber>
      <VISIBLE>0</VISIBLE>
      <Position.X>456200</Position.X>
      <Position.Y>6543300</Position.Y>
      <Position.Z>-118</Position.Z>
    </STATICOBJECT>
  </Waypoint>
</wp3>";
            // Inside this namespace a bare Wp3 would resolve to the Wp3 namespace, so the class is
            // named in full.
            var wp3 = (Wp3.Models.Wp3)new XmlSerializer(typeof(Wp3.Models.Wp3)).Deserialize(new StringReader(file));

            Assert.Equal("3", wp3.VERSION);
            Assert.Equal("7", wp3.ContainerRev);
            // The second object has no Color element and a VISIBLE of 0, yet it is still read, in
            // the same order as in the file.
            Assert.Equal(new[] { "TDP", "Anchor 2" }, wp3.Waypoint.STATICOBJECT.Select(i => i.NAME));
            var tdp = wp3.Waypoint.STATICOBJECT[0];
            Assert.Equal(4, tdp.RevisionNumber);
            // VISIBLE and Color come back as text. RevisionNumber and the dotted Position.X, Y and
            // Z elements come back as numbers, on PositionX, PositionY and PositionZ.
            Assert.Equal("1", tdp.VISIBLE);
            Assert.Equal(456123.25, tdp.PositionX);
            Assert.Equal(6543210.5, tdp.PositionY);
            Assert.Equal(-120.75, tdp.PositionZ);
            Assert.Equal("255", tdp.Color);
        }
    }
}
