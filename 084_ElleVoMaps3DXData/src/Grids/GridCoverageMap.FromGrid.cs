using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;

namespace ElleVo.Maps3DX.Data.Grids
{
    public partial class GridCoverageMap
    {
        /// <summary>
        /// The coverage of a loaded grid: a cell is set where the grid holds a value (not NaN).
        /// Rows keep the grid's order, north row first.
        /// </summary>
        public GridCoverageMap(InMemoryGrid grid)
            : this(new ReadOnlyCollection<BitArray>(grid.Data
                    .Select(row => new BitArray(row.Select(value => !float.IsNaN(value)).ToArray()))
                    .ToArray()),
                grid.MinX, grid.PointSpacingX, grid.PointCountX, grid.MinY, grid.PointSpacingY, grid.PointCountY)
        {
        }
    }
}
