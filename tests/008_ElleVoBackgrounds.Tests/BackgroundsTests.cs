/*
 * Tests the background transfer asset, the map background service, the shapefile reader and the
 * polygon winding check, each against real files in a scratch folder. xUnit builds a new class
 * instance for each test, so every test gets its own empty folder from the constructor, and
 * Dispose deletes that folder with all it holds. Tests that need a background take one from
 * PlainBackground.Create, which sets its values directly, and pass it to the asset or the service.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;
using ElleVo.Backgrounds.Models;
using ElleVo.Backgrounds.NetworkServices;
using ElleVo.Backgrounds.Readers;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using Xunit;
using ShapeType = ElleVo.Backgrounds.Readers.ShapeType;

namespace ElleVo.Backgrounds.Tests
{
    public class BackgroundsTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" form (32 hex digits, no hyphens) makes each instance's folder name unique,
        /// so tests running in parallel never share files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "backgrounds-" + Guid.NewGuid().ToString("N"));

        public BackgroundsTests() => Directory.CreateDirectory(folder);

        /// <summary>
        /// The recursive delete also removes what the code under test wrote there, such as the
        /// service's config file and the shapefile's companion files.
        /// </summary>
        public void Dispose() => Directory.Delete(folder, true);

        /// <summary>
        /// Writes a minimal drawing text with an empty ENTITIES section under the given name and
        /// returns its full path, so the file exists on disk.
        /// </summary>
        private string Drawing(string name)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, "0\nSECTION\n2\nENTITIES\n0\nENDSEC\n0\nEOF\n");
            return path;
        }

        // A background's constructors take the working CRS from Geodesy.Instance (the geodetic
        // database, not set up in the tests), and AutoCadBackground holds CAD layers with WPF
        // colours, which do not load under Mono: a plain background of the same base is made
        // without its constructor and given the values a constructor would read.
        private class PlainBackground : Background
        {
            /// <summary>
            /// Satisfies the base constructor; the (string)null cast selects its string overload.
            /// Create never calls it.
            /// </summary>
            private PlainBackground() : base((string)null) { }

            public override void LoadFile() { }

            public static PlainBackground Create(string fileName, string name)
            {
                // GetUninitializedObject runs no constructor or field initializer, so every value
                // the asset, the service or the XML writer reads must be set on the lines below.
                var background = (PlainBackground)FormatterServices.GetUninitializedObject(typeof(PlainBackground));
                background.Id = Guid.NewGuid();
                background.Name = name;
                background.Description = string.Empty;
                background.FileName = fileName;
                background.FileSignature = "abc";
                background.Opacity = 1.0;
                background.CrsCode = 32631;
                background.RowVersion = string.Empty;
                return background;
            }
        }

        [Fact]
        public void BackgroundIsSentWithItsDefinitionAndItsFile()
        {
            var background = PlainBackground.Create(Drawing("site.dxf"), "site");
            background.Description = "Site plan";
            background.Opacity = 0.4;
            background.RowVersion = "7";

            // Single() fails unless the asset carries exactly one blob; the XML attribute and
            // element casts parse their text into Guid, double and int.
            var asset = new BackgroundAsset(background);
            var element = XElement.Parse(asset.ToDTO().XmlData);

            Assert.Equal(background.FileName, asset.Blobs.Single().FileName);
            Assert.Equal("Background", element.Name.LocalName);
            Assert.Equal(background.Id, (Guid)element.Attribute("Id"));
            // Type is expected to hold the runtime class name, not the base class.
            Assert.Equal("PlainBackground", (string)element.Attribute("Type"));
            Assert.Equal("7", (string)element.Attribute("RowVersion"));
            Assert.Equal("Site plan", (string)element.Element("Description"));
            Assert.Equal(background.FileName, (string)element.Element("FileName"));
            Assert.Equal("abc", (string)element.Element("FileSignature"));
            Assert.Equal(0.4, (double)element.Element("Opacity"));
            Assert.Equal(32631, (int)element.Element("CrsCode"));
        }

        [Fact]
        public void ServiceSavesItsBackgroundsAndTakesOnlyDrawings()
        {
            var configFile = Path.Combine(folder, "Backgrounds.xml");
            var service = new MapBackgroundService(configFile);
            Background added = null, removed = null;
            service.ItemAdded += (s, e) => added = e.Value;
            service.ItemRemoved += (s, e) => removed = e.Value;

            // No file is created at this path; the test expects the .tif name to be turned away
            // while the .dwg name below is accepted.
            service.AddFile(Path.Combine(folder, "chart.tif"));
            Assert.Null(added);

            var background = PlainBackground.Create(Drawing("plan.dwg"), "plan");
            service.AddItem(background);
            Assert.Same(background, added);
            // Reloading the config from disk checks that AddItem writes the file right away, not
            // just the in-memory list.
            Assert.Equal(background.Id, (Guid)XDocument.Load(configFile).Root.Element("Background").Attribute("Id"));

            service.RemoveItem(background);
            Assert.Same(background, removed);
            Assert.Empty(service.Backgrounds);
            // After removal the root must still load but hold no Background element.
            Assert.Empty(XDocument.Load(configFile).Root.Elements("Background"));
        }

        [Fact]
        public void ShapeFileReaderReadsHeaderAndLines()
        {
            var path = Path.Combine(folder, "lines.shp");
            var line = new LineString(new[] { new Coordinate(10, 20), new Coordinate(30, 25), new Coordinate(40, 60) });
            Shapefile.WriteAllFeatures(new[] { new Feature(line, new AttributesTable { { "Id", 1 } }) }, path);

            var reader = new ShapeFileReader(path);
            reader.Load();

            // Rect takes x, y, width, height: the points span x 10 to 40 and y 20 to 60, so width
            // 30 and height 40.
            Assert.Equal(new System.Windows.Rect(10, 20, 30, 40), reader.Bounds);
            Assert.True(reader.IsGeographic());
            // IsType fails unless the single record is a PolyLineRecord, and Single fails unless
            // the file held one shape.
            var record = Assert.IsType<PolyLineRecord>(reader.Shapes.Single());
            Assert.Equal(ShapeType.PolyLine, record.Shape);
            Assert.Equal(new[] { new System.Windows.Point(10, 20), new System.Windows.Point(30, 25), new System.Windows.Point(40, 60) },
                record.PolylineCollection.Single());
        }

        [Fact]
        public void PolygonWindingCountsAClosingEdgeAlongOneRow()
        {
            // Open rings whose ends share a Y: the closing edge still adds to the sum.
            Assert.False(PolygonRecord.IsClockwisePolygon(new[]
                { new System.Windows.Point(0, 10), new System.Windows.Point(1, 9), new System.Windows.Point(2, 10) }));
            // The two rings differ only in whether the middle point lies below or above y = 10, so
            // the test expects opposite answers.
            Assert.True(PolygonRecord.IsClockwisePolygon(new[]
                { new System.Windows.Point(0, 10), new System.Windows.Point(1, 11), new System.Windows.Point(2, 10) }));
        }
    }
}
