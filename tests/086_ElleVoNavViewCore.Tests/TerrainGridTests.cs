/*
 * Checks that extracting a region that starts before the grid origin keeps only the tiles the
 * region overlaps.
 */
using System.Linq;
using ElleVo.NavViewCore.DTM;
using Xunit;

namespace ElleVo.NavViewCore.Tests
{
    public class TerrainGridTests
    {
        [Fact]
        public void RegionStartingBeforeTheGridOriginTakesTheOverlappingTiles()
        {
            // 32 x 32 cells of 1 m from (100, 200), in 16-cell tiles, all at depth -10.
            var grid = new PackedGrid(0.01, 32, 32, 100.0, 200.0, 1.0, 1.0, _ => Enumerable.Repeat(-10.0, 32).ToArray(), null);

            // The region runs from 95 to 110 in x and 195 to 210 in y. Only the first 16 × 16 tile
            // from (100, 200) overlaps it, giving 256 points starting at x = 100.
            var region = PackedGrid.ExtractRegion(grid, 95.0, 195.0, 110.0, 210.0);

            Assert.Equal(16 * 16, region.PointCount);
            Assert.Equal(100.0, region.PackedGrid.MinX);
        }
    }
}
