/*
 * Exercises the GIS readers against small files that each test writes itself: a point shapefile
 * read through ShapeFileDataSource, a styling expression over feature attributes, a GeoTIFF whose
 * tie point and pixel scale set the image origin, an MBTiles database read through the BruTile
 * fetcher, and file geodatabase entry points and schema XML. Each test writes into its own
 * temporary folder, which the constructor creates and Dispose deletes with all its contents. xUnit
 * builds a new instance for each test, so no two tests share files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BitMiracle.LibTiff.Classic;
using BruTile;
using BruTile.Cache;
using BruTile.MbTiles;
using ElleVo.Gis.Core;
using ElleVo.Gis.FileGdb;
using ElleVo.Gis.GeoTiff;
using ElleVo.Gis.ShapeFile;
using ElleVo.Gis.Symbology;
using ElleVo.Gis.Tiles;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using SQLite;
using Xunit;

namespace ElleVo.Gis.Tests
{
    public class GisLayerTests : IDisposable
    {
        /// <summary>
        /// The GUID in N format has no hyphens, and a new one is drawn for each instance, so every
        /// test gets its own folder name under the temp path.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "gis-" + Guid.NewGuid().ToString("N"));

        public GisLayerTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        private static Feature PointFeature(double x, double y, double depth, string kind) =>
            new Feature(new Point(x, y), new AttributesTable { { "Depth", depth }, { "Kind", kind } });

        /// <summary>
        /// Writes a 4 by 2 grey image with the GeoTIFF tags that setGeoTags sets. LibTiff writes
        /// the GeoTIFF tags once they are declared; reading needs no declaration.
        /// </summary>
        internal static void WriteGeoTiff(string path, TiffFieldInfo[] info, Action<Tiff> setGeoTags)
        {
            // parent is declared before the lambda so the lambda can capture it. SetTagExtender
            // returns the earlier extender, which is stored in parent before any Tiff is opened,
            // so the lambda always chains to that earlier extender when it runs.
            Tiff.TiffExtendProc parent = null;
            parent = Tiff.SetTagExtender(tif =>
            {
                // Merging the field info on each open is what lets SetField accept the custom
                // GeoTIFF tags described in info.
                tif.MergeFieldInfo(info, info.Length);
                parent?.Invoke(tif);
            });
            using (var tiff = Tiff.Open(path, "w"))
            {
                tiff.SetField(TiffTag.IMAGEWIDTH, 4);
                tiff.SetField(TiffTag.IMAGELENGTH, 2);
                tiff.SetField(TiffTag.BITSPERSAMPLE, 8);
                tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                // With two rows per strip, the whole 4 by 2 image is a single strip.
                tiff.SetField(TiffTag.ROWSPERSTRIP, 2);
                // The geo tags are set together with the other fields, before any scanline is
                // written.
                setGeoTags(tiff);
                for (int row = 0; row < 2; row++)
                    tiff.WriteScanline(new byte[] { 1, 2, 3, 4 }, row);
            }
            // Puts the earlier extender back, so files opened later do not get these field
            // definitions.
            Tiff.SetTagExtender(parent);
        }

        [Fact]
        public void ShapeFileIsLoadedWithItsFeaturesAndExtent()
        {
            var path = Path.Combine(folder, "points.shp");
            Shapefile.WriteAllFeatures(new[]
            {
                PointFeature(100, 200, 5, "pipe"),
                PointFeature(110, 250, 12, "cable"),
                PointFeature(130, 210, 20, "pipe"),
            }, path);

            var shapeFile = new ShapeFileDataSource(path, true);
            IVectorDataSource source = shapeFile;

            Assert.Equal(ShapeType.Point, shapeFile.ShapeType);
            Assert.Equal(3, source.GetFeatureCount());
            // Envelope takes minX, maxX, minY, maxY, and the three points span x 100 to 130 and y
            // 200 to 250.
            Assert.Equal(new Envelope(100, 130, 200, 250), source.GetExtents());
            // Only (110, 250) lies inside x 105 to 115 and y 240 to 260, so Single finds just the
            // cable feature.
            var found = source.GetFeatures(new Envelope(105, 115, 240, 260)).Single();
            Assert.Equal(12.0, Convert.ToDouble(found.Attributes["Depth"]));
            Assert.Equal("cable", found.Attributes["Kind"]);
            // The box holds all three points, but the second argument caps the result at two.
            Assert.Equal(2, source.GetFeatures(new Envelope(0, 1000, 0, 1000), 2).Count);
        }

        [Fact]
        public void MissingShapeFileFails()
        {
            // ThrowsAny passes for any exception type, including derived ones.
            Assert.ThrowsAny<Exception>(() => new ShapeFileDataSource(Path.Combine(folder, "missing.shp"), true));
        }

        [Fact]
        public void StylingExpressionIsEvaluatedOnEachFeature()
        {
            var deepPipe = PointFeature(0, 0, 20, "pipe");
            // deepPipe is passed to Create as the sample feature. [kind] is written in lower case
            // while the attribute is named Kind, and the assertions below expect it to match
            // anyway.
            var expression = FeatureExpression<bool>.Create(deepPipe, "[Depth] > 10 && [kind] == \"pipe\"");

            Assert.True(expression.Evaluate(deepPipe));
            // Depth 5 fails the first clause. On the next line, depth 20 passes that clause but
            // kind cable fails the second.
            Assert.False(expression.Evaluate(PointFeature(0, 0, 5, "pipe")));
            Assert.False(expression.Evaluate(PointFeature(0, 0, 20, "cable")));
        }

        [Fact]
        public void GeoTiffTiePointAndPixelScaleGiveTheImageOrigin()
        {
            var path = Path.Combine(folder, "image.tif");
            // Read and write counts of -1 mark variable-length fields. Because passCount is true,
            // each SetField below passes the value count (6 and 3) before the array.
            var info = new[]
            {
                new TiffFieldInfo(TiffTag.GEOTIFF_MODELPIXELSCALETAG, -1, -1, TiffType.DOUBLE, FieldBit.Custom, false, true, "ModelPixelScale"),
                new TiffFieldInfo(TiffTag.GEOTIFF_MODELTIEPOINTTAG, -1, -1, TiffType.DOUBLE, FieldBit.Custom, false, true, "ModelTiePoint"),
            };
            WriteGeoTiff(path, info, tiff =>
            {
                // Pixel (10, 20) lies at world (520, 940); pixels are 2 wide and 3 high.
                tiff.SetField(TiffTag.GEOTIFF_MODELTIEPOINTTAG, 6, new double[] { 10, 20, 0, 520, 940, 0 });
                tiff.SetField(TiffTag.GEOTIFF_MODELPIXELSCALETAG, 3, new double[] { 2, 3, 0 });
            });

            using (var tiff = Tiff.Open(path, "r"))
            {
                // Worked: X = 520 - 10 × 2 = 500, and Y = 940 + 20 × 3 = 1000 because rows run
                // downward. For the same reason the y scale appears in the matrix negated, as -3.
                var transformation = ModelTiePointsAndScaleTagTransformation.Create(ModelTiePointTag.Create(tiff), ModelPixelScaleTag.Create(tiff));

                Assert.Equal(500, transformation.Origin.X, 9);
                Assert.Equal(1000, transformation.Origin.Y, 9);
                Assert.Equal(2, transformation.AffineTransformationMatrix.M11, 9);
                Assert.Equal(-3, transformation.AffineTransformationMatrix.M22, 9);
            }
        }

        [Fact]
        public void MbTilesFileIsReadThroughTheTileFetcher()
        {
            var path = Path.Combine(folder, "tiles.mbtiles");
            using (var db = new SQLiteConnection(path))
            {
                db.Execute("CREATE TABLE metadata (name TEXT, value TEXT)");
                db.Execute("CREATE TABLE tiles (zoom_level INTEGER, tile_column INTEGER, tile_row INTEGER, tile_data BLOB)");
                // Gives the tile format and the zoom range 0 to 1.
                db.Execute("INSERT INTO metadata VALUES ('format', 'png'), ('minzoom', '0'), ('maxzoom', '1')");
                // MBTiles counts rows from the bottom: TMS row 1 at zoom 1 is the top row.
                db.Execute("INSERT INTO tiles VALUES (1, 0, 1, ?)", new byte[] { 1, 2, 3 });
            }

            var source = new MbTilesTileSource(new SQLiteConnectionString(path, false));
            // DataChanged may be raised off the test thread, so the handler and the final read
            // both lock received.
            var fetcher = new Fetcher<object>(source, new MemoryCache<Tile<object>>(10, 20));
            var received = new List<Tile<object>>();
            var done = new ManualResetEventSlim();
            fetcher.DataChanged += (s, e) =>
            {
                lock (received)
                {
                    received.Add(e.Tile);
                    // done is set only for column 0, row 0, level 1, which is the stored tile once
                    // its TMS row 1 is counted from the top.
                    if (e.Tile.Info.Index.Equals(new TileIndex(0, 0, 1)))
                        done.Set();
                }
            };

            // The extent is the north-west quarter of the spherical Mercator world (x -20037508 to
            // 0, y 0 to 20037508). At level 1 resolution it covers exactly tile (0, 0).
            fetcher.ViewChanged(new Extent(-20037508, 0, 0, 20037508), source.Schema.Resolutions[1].UnitsPerPixel);

            // Waits up to ten seconds; false means the tile never arrived.
            Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            lock (received)
                Assert.Equal(new byte[] { 1, 2, 3 }, received.Single(t => t.Info.Index.Equals(new TileIndex(0, 0, 1))).Data);
        }

        [Fact]
        public void FileGeodatabaseRefusesToOpen()
        {
            // ToList enumerates the result, so an exception raised during enumeration is thrown
            // inside the lambda. The .gdb path is never created.
            Assert.Throws<NotSupportedException>(() => FileGdbReader.GetFeatureClasses(Path.Combine(folder, "survey.gdb")).ToList());
            Assert.Throws<NotSupportedException>(() => new FileGdbHelper().GetFileGdbInfo(Path.Combine(folder, "survey.gdb")));
        }

        [Fact]
        public void IndexOnALongTextFieldIsReadFromTheSchema()
        {
            var xml = "<IndexesIndex><Name>NameIdx</Name><Fields><FieldArray><Field>"
                + "<Name>Name</Name><Type>esriFieldTypeString</Type><IsNullable>true</IsNullable><Length>1024</Length>"
                + "</Field></FieldArray></Fields></IndexesIndex>";

            // Deserializes the element tree in xml into an IndexesIndex.
            var index = (IndexesIndex)new System.Xml.Serialization.XmlSerializer(typeof(IndexesIndex)).Deserialize(new StringReader(xml));

            // The array must hold exactly one field, and its length of 1024 must survive.
            Assert.Equal(1024, index.Fields.FieldArray.Single().Length);
        }
    }
}
