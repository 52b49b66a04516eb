using System;
using System.Globalization;
using System.IO;
using System.Linq;
using ElleVo.Maps3DX.Data.Grids;
using ElleVo.Maps3DX.Data.Grids.DataReaders;
using Xunit;

namespace ElleVo.Maps3DX.Data.Tests
{
    public class GridLoadingTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "h084_" + Guid.NewGuid().ToString("N"));

        public GridLoadingTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string WriteFile(string name, string content)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void EsriGridLoadsHeightsAtNodesAndSavesItsCoverageMap()
        {
            // Corner header: node centres sit half a cell (5) in from the corner (100, 200), so
            // the nodes run X 105..125 and Y 205..215, the first data row being the northern one.
            var path = WriteFile("grid.asc",
                "ncols 3\nnrows 2\nxllcorner 100\nyllcorner 200\ncellsize 10\nNODATA_value -9999\n" +
                "1 2 3\n4 -9999 6\n");

            var grid = InMemoryGrid.Load(path);

            Assert.Equal(new[] { 105.0, 125.0, 205.0, 215.0 }, new[] { grid.MinX, grid.MaxX, grid.MinY, grid.MaxY });
            Assert.Equal(new[] { 1f, 2f, 3f }, grid.Data[0]);
            Assert.Equal(4f, grid.Data[1][0]);
            Assert.True(float.IsNaN(grid.Data[1][1]));
            Assert.Equal(6f, grid.Data[1][2]);

            // The coverage map beside the grid marks the cells that hold a height.
            var map = GridCoverageMap.LoadFromFile(Path.Combine(folder, "grid" + GridCoverageMap.GridCoverageMapExtension));
            var rows = map.Rows.Select(r => Enumerable.Range(0, r.Length).Select(i => r[i]).ToArray()).ToArray();
            Assert.Equal(new[] { true, true, true }, rows[0]);
            Assert.Equal(new[] { true, false, true }, rows[1]);
            Assert.Equal(new[] { 105.0, 10.0, 205.0, 10.0 }, new[] { map.MinX, map.PointSpacingX, map.MinY, map.PointSpacingY });
        }

        [Theory]
        // No NODATA_value line: the first data row follows the cell size.
        [InlineData("ncols 2\nnrows 2\nxllcorner 0\nyllcorner 0\ncellsize 0.5\n1.5 2\n3 4\n")]
        // Several spaces between values and a trailing blank line.
        [InlineData("ncols 2\nnrows 2\nxllcorner 0\nyllcorner 0\ncellsize 0.5\nNODATA_value -9999\n1.5  2\n3 4\n\n")]
        public void EsriGridReaderReadsEveryValueWhateverTheCulture(string content)
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var grid = EsriAsciiGridReader.LoadData(WriteFile("ok.asc", content));

                Assert.Equal(new[] { 0.25, 0.75 }, new[] { grid.MinX, grid.MaxX });
                Assert.Equal(new[] { 1.5f, 2f }, grid.Data[0]);
                Assert.Equal(new[] { 3f, 4f }, grid.Data[1]);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Theory]
        // One value short of 2 x 2.
        [InlineData("ncols 2\nnrows 2\nxllcorner 0\nyllcorner 0\ncellsize 1\nNODATA_value -9999\n1 2\n3\n")]
        // No cell size in the header.
        [InlineData("ncols 2\nnrows 2\nxllcorner 0\nyllcorner 0\nNODATA_value -9999\n1 2\n3 4\n")]
        // A side beyond the grid size cap (about 707,106 points).
        [InlineData("ncols 800000\nnrows 1\nxllcorner 0\nyllcorner 0\ncellsize 1\nNODATA_value -9999\n1\n")]
        public void EsriGridReaderRejectsABadFile(string content)
        {
            var path = WriteFile("bad.asc", content);

            Assert.Throws<IOException>(() => EsriAsciiGridReader.LoadData(path));
        }
    }
}
