using System;
using Xunit;

namespace ElleVo.Maps.Tests
{
    /// <summary>
    /// Dense symbol collections draw only the first symbol in each hexagonal cell. With a cell
    /// size of 10 the cell centres nearest the origin are (0, 0), (±10, 0) and (±5, ±8.66); the
    /// origin's pointy-topped cell reaches x = ±5 and y = ±10/√3 ≈ ±5.77 at its top and bottom
    /// vertices.
    /// </summary>
    public class HexGridTests
    {
        [Fact]
        public void Add_CountsPointsPerCell()
        {
            var grid = new HexGrid(10);

            Assert.Equal(1, grid.Add(0, 0));
            Assert.Equal(2, grid.Add(4.9, 0));     // nearer (0, 0) than (10, 0)
            Assert.Equal(3, grid.Add(0, 5.5));     // below the top vertex at 5.77
            Assert.Equal(1, grid.Add(5.1, 0));     // nearer (10, 0)
            Assert.Equal(1, grid.Add(0, 6.0));     // past the vertex: the cell of (±5, 8.66)
            Assert.Equal(2, grid.Add(10, 0));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(-1)]
        [InlineData(double.NaN)]
        public void CellSize_MustBePositive(double cellSize)
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => new HexGrid(cellSize));
        }
    }
}
