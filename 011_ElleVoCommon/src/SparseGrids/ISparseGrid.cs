using System.ComponentModel.Composition;

namespace ElleVo.Common.SparseGrids
{
    public enum HeatMapBinAggregation
    {
        Average,
        Min,
        Max
    }

    /// <summary>
    /// A grid of bins of BinSize that holds only cells which contain data.
    /// </summary>
    public partial interface ISparseGrid
    {
        double BinSize { get; }

        // The user specified data range.
        Range2D AllowedDataRange { get; }

        // The actual data range based on available data in the database.
        Range2D GetCurrentDataRange();

        /// <summary>
        /// Changes when the underlying data changes, so callers can tell whether cached results are
        /// stale.
        /// </summary>
        long DataVersion { get; }


    }
}
