using System.Collections.Generic;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;

namespace ElleVo.NavViewCore.DTM {
    /// <summary>
    /// A single elevation source that can be queried for points, profiles or grids.
    /// </summary>
    public interface IQueryableDtm : IUniqueName {

        Length QueryElevation(Projected2D location);
        Length QueryElevation(Geographic2D location);

        IEnumerable<ProfilePoint> QueryProfile(Projected2D start, Projected2D end, Length interval);
        IEnumerable<ProfilePoint> QueryProfile(Geographic2D start, Geographic2D end, Length interval);

        /// <summary>
        /// Returns numLines parallel profile lines, each running from start along azimuth for
        /// distance and sampled every interval.
        /// </summary>
        IEnumerable<ProfilePointGeo> QueryGrid(
            Geographic2D start,
            Angle azimuth,
            Length distance,
            Length interval,
            int numLines = 1);

        /// <summary>
        /// The native Horizontal CRS that the DTM grid exists in
        /// </summary>
        IHorizontalCrs HorizontalCrs { get; }

        /// <summary>
        /// Conversion from the active View Model Working Crs to the Dtm file native CRS.
        /// </summary>
        IReprojector WorkingToDtmTransformation { get; }

        /// <summary>
        /// The cell size of the loaded grid
        /// </summary>
        double GridSpacing {get;}

        /// <summary>
        /// Flags whether the DTM should be queried to get an elevation
        /// </summary>
        bool IsUsed { get; }

        /// <summary>
        /// Priority and Accuracy are used to choose between DTMs that overlap.
        /// </summary>
        int Priority { get; }
        double Accuracy { get; }
    }
}
