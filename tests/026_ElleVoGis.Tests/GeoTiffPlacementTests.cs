/*
 * Checks that GeoTIFF placement gives the expected origin and affine matrix whether it comes from
 * a ModelTransformation tag or from a world file. Each test instance creates its own temporary
 * folder and deletes it, with its contents, on Dispose. The world file test switches to a
 * comma-decimal culture and always restores the previous one.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using BitMiracle.LibTiff.Classic;
using ElleVo.Gis.GeoTiff;
using Xunit;

namespace ElleVo.Gis.Tests
{
    public class GeoTiffPlacementTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "geotiff-" + Guid.NewGuid().ToString("N"));

        public GeoTiffPlacementTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        [Fact]
        public void ModelTransformationTagPlacesRowsAndColumnsOnTheirAxes()
        {
            var path = Path.Combine(folder, "rotated.tif");
            // The tag is registered as a custom double field with a variable count, so LibTiff
            // will accept writing it. The 16 passed to SetField is that count.
            var info = new[]
            {
                new TiffFieldInfo(TiffTag.GEOTIFF_MODELTRANSFORMATIONTAG, -1, -1, TiffType.DOUBLE, FieldBit.Custom, false, true, "ModelTransformation"),
            };
            // x = 2 col + 1 row + 500, y = 0.5 col - 3 row + 900.
            GisLayerTests.WriteGeoTiff(path, info, tiff =>
                tiff.SetField(TiffTag.GEOTIFF_MODELTRANSFORMATIONTAG, 16, new double[] { 2, 1, 0, 500, 0.5, -3, 0, 900, 0, 0, 0, 0, 0, 0, 0, 1 }));

            using (var tiff = Tiff.Open(path, "r"))
            {
                var transformation = ModelTransformationTagTransformation.Create(ModelTransformationTag.Create(tiff));

                // The fourth and eighth values, 500 and 900, become the origin.
                // AffineTransformationMatrix keeps only the linear part, so column step (1,0) maps
                // to (2, 0.5), not to (502, 900.5).
                Assert.Equal(new Point(500, 900), transformation.Origin);
                Assert.Equal(new Point(2, 0.5), transformation.AffineTransformationMatrix.Transform(new Point(1, 0)));
                Assert.Equal(new Point(1, -3), transformation.AffineTransformationMatrix.Transform(new Point(0, 1)));
            }
        }

        [Fact]
        public void WorldFileIsReadWithDotDecimalsWhateverTheCulture()
        {
            var path = Path.Combine(folder, "image.tfw");
            // The world file lines are x pixel size, two rotation terms, y pixel size, and then
            // the origin's x and y.
            File.WriteAllText(path, "0.5\n0\n0\n-0.5\n612345.25\n6543210.75\n");
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // de-DE uses '.' as a group separator, so parsing that depends on the culture
                // would misread these values.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");

                var worldFile = WorldFile.CreateFromFile(path);

                Assert.Equal(new Point(612345.25, 6543210.75), worldFile.Origin);
                Assert.Equal(0.5, worldFile.AffineTransformationMatrix.M11);
                Assert.Equal(-0.5, worldFile.AffineTransformationMatrix.M22);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
