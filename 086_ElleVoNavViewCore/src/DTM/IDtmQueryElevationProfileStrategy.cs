using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.DTM;
using System.Collections.Generic;

namespace ElleVo.NavViewCore.DTM {

    /// <summary>
    /// Given a position or 2 profile coordinates along with an elevation. 
    /// Query the DTM to get either the ground intersection delta or the 
    /// actual ground elevation.
    /// <para>Based on the user selected DTM and calculation method</para>
    /// </summary>
    public interface IDtmQueryElevationProfileStrategy {

        /// <summary>
        /// Each profile point carries a station that begins at startingStation and is sampled every
        /// interval between start and end.
        /// </summary>
        IEnumerable<ProfilePoint> QueryProfile(
            Projected2D start, 
            Projected2D end, 
            Length interval,
            Length startingStation);

        IEnumerable<ProfilePoint> QueryProfile(
            Geographic2D start,
            Geographic2D end,
            Length interval,
            Length startingStation);

        /// <summary>
        /// Walks from start along azimuth in steps of interval, up to totalDistance, looking for
        /// where the ground meets targetElevation.
        /// </summary>
        IntersectionPoint IntersectDtm(
            Geographic2D start, 
            Angle azimuth, 
            Length totalDistance, 
            Length interval, 
            Length targetElevation);

    }
}
