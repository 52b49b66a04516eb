/*
 * Exercises GeometryHelpers on NetTopologySuite geometries: splitting and clipping polygons, and
 * reading WKT, shapefile, GeoJSON and RLN files into geometries or named line features. xUnit
 * creates a new instance for every test, so the constructor makes a fresh temporary folder and
 * Dispose deletes it recursively after the test, and files written by one test never reach
 * another. Inputs are built from WKT text, and results are checked by area, length, envelope, type
 * and attribute values.
 */
using System;
using System.IO;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using Xunit;

namespace ElleVo.Common.NetTopologySuite.Tests
{
    public class GeometryHelpersTests : IDisposable
    {
        private static readonly WKTReader Wkt = new WKTReader();
        /// <summary>
        /// A new GUID in the name keeps this instance's folder apart from every other instance's
        /// folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ntsTests" + Guid.NewGuid().ToString("N"));

        public GeometryHelpersTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// This is a property rather than a field, so each use parses a new polygon and no test can
        /// alter the square that another test uses.
        /// </summary>
        private static Geometry Square4 => Wkt.Read("POLYGON ((0 0, 4 0, 4 4, 0 4, 0 0))");

        [Fact]
        public void SplitPolygon_ByLineAcross_GivesBothSides()
        {
            // The line x = 1 cuts the 4 x 4 square into a 1 x 4 and a 3 x 4 strip.
            var parts = Square4.SplitPolygon(Wkt.Read("LINESTRING (1 -1, 1 5)"));

            // The areas are sorted because the order of the pieces is not asserted: 1 x 4 = 4 and
            // 3 x 4 = 12.
            var areas = parts.AllPolygons().Select(p => p.Area).OrderBy(a => a).ToArray();
            Assert.Equal(new[] { 4.0, 12.0 }, areas);
        }

        [Fact]
        public void ClipPolygon_OverlappingSquare_KeepsOnlyTheOverlap()
        {
            // The squares (0,0)-(4,4) and (2,2)-(6,6) share the square (2,2)-(4,4).
            var clip = (Polygon)Wkt.Read("POLYGON ((2 2, 6 2, 6 6, 2 6, 2 2))");

            var result = Square4.ClipPolygon(clip);

            Assert.Equal(4.0, result.Area, 9);
            // The Envelope arguments are x1, x2, y1, y2, so this is the box from (2,2) to (4,4).
            Assert.Equal(new Envelope(2, 4, 2, 4), result.EnvelopeInternal);
        }

        [Fact]
        public void ReadGeometryFile_WktWithTwoPolygons_GivesMultiPolygon()
        {
            var file = Path.Combine(folder, "two.wkt");
            File.WriteAllText(file, "POLYGON ((0 0, 1 0, 1 1, 0 1, 0 0))\nPOLYGON ((5 5, 7 5, 7 7, 5 7, 5 5))\n");

            var g = GeometryHelpers.ReadGeometryFile(file);

            var multi = Assert.IsType<MultiPolygon>(g);
            Assert.Equal(2, multi.NumGeometries);
            // The unit square gives 1 and the 2 x 2 square gives 4.
            Assert.Equal(1.0 + 4.0, multi.Area, 9);
        }

        [Fact]
        public void WriteToShape_ThenReadGeometryFile_GivesThePolygonBack()
        {
            var file = Path.Combine(folder, "square.shp");

            // Writes a shapefile at the .shp path, so reading the same path back checks the round
            // trip.
            Square4.WriteToShape(file);
            var g = GeometryHelpers.ReadGeometryFile(file);

            Assert.Equal(16.0, g.Area, 9);
            // For a polygon, Length is the perimeter: four sides of 4 give 16, which equals the
            // area only because of this size.
            Assert.Equal(16.0, g.Length, 9);
        }

        [Fact]
        public void ReadGeometryFile_GeoJsonLineFeatures_GivesMultiLineString()
        {
            var file = Path.Combine(folder, "lines.geojson");
            File.WriteAllText(file,
                "{\"type\":\"FeatureCollection\",\"features\":[" +
                "{\"type\":\"Feature\",\"properties\":{},\"geometry\":{\"type\":\"LineString\",\"coordinates\":[[0,0],[3,4]]}}," +
                "{\"type\":\"Feature\",\"properties\":{},\"geometry\":{\"type\":\"LineString\",\"coordinates\":[[10,0],[10,2]]}}]}");

            var g = GeometryHelpers.ReadGeometryFile(file);

            var lines = Assert.IsType<MultiLineString>(g);
            Assert.Equal(2, lines.NumGeometries);
            // 5 (a 3-4-5 triangle's hypotenuse) + 2
            Assert.Equal(7.0, lines.Length, 9);
        }

        [Fact]
        public void ReadRlnFeatures_NamedTracks_GivesOneLineEach()
        {
            var file = Path.Combine(folder, "tracks.rln");
            File.WriteAllText(file,
                "# survey lines\n" +
                "\"Line A\"\n0,0\n3,4\n\n" +
                "\"Line B\"\n1 1\nbad line\n1 3\n\n");

            // The second argument names the attribute that receives each track's quoted name.
            var features = GeometryHelpers.ReadRlnFeatures(file, "Name");

            Assert.Equal(new[] { "Line A", "Line B" }, features.Select(f => (string)f.Attributes["Name"]));
            Assert.Equal(5.0, features[0].Geometry.Length, 9);
            // Line B runs from (1,1) to (1,3), giving a length of 2. This shows that "bad line"
            // was dropped and that the space-separated pair was read like the comma-separated
            // ones.
            Assert.Equal(2.0, features[1].Geometry.Length, 9);
        }

        [Fact]
        public async System.Threading.Tasks.Task ReadRlnFeatures_OnePointTrack_IsSkippedAndOthersKept()
        {
            var file = Path.Combine(folder, "single.rln");
            File.WriteAllText(file, "\"Dot\"\n5,5\n\n\"Line A\"\n0,0\n3,4\n\n");

            var features = GeometryHelpers.ReadRlnFeatures(file, "Name");
            // The async reader gets the same file and must drop the single-point track in the same
            // way.
            var asyncFeatures = await GeometryHelpers.ReadRlnFeaturesAsync(file, "Name");

            Assert.Equal(new[] { "Line A" }, features.Select(f => (string)f.Attributes["Name"]));
            Assert.Equal(new[] { "Line A" }, asyncFeatures.Select(f => (string)f.Attributes["Name"]));
        }

        [Fact]
        public void SafeGeometryFromFile_UnsupportedFile_GivesEmptyPolygon()
        {
            var file = Path.Combine(folder, "shape.txt");
            File.WriteAllText(file, "POLYGON ((0 0, 1 0, 1 1, 0 1, 0 0))");

            // The content is valid WKT, but a .txt path is refused while .wkt is read, so the
            // reader chooses the format by extension, not by content.
            Assert.Throws<ArgumentException>(() => GeometryHelpers.ReadGeometryFile(file));
            var g = GeometryHelpers.SafeGeometryFromFile(file);

            // SafeGeometryFromFile turns that failure into an empty polygon instead of an
            // exception.
            Assert.IsAssignableFrom<Polygon>(g);
            Assert.True(g.IsEmpty);
        }
    }
}
