using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.DTM {

    /// <summary>
    /// Given a position or 2 profile coordinates along with an elevation. 
    /// Query the DTM to get either the ground intersection delta or the 
    /// actual ground elevation.
    /// <para>Based on the user selected DTM and calculation method</para>
    /// </summary>
    public interface IDtmQueryElevationStrategy {

        Length QueryElevation(
            Projected2D queryPosition);

        Length QueryElevation(
            Geographic2D queryPosition);

        /// <summary>
        /// Also returns which DTM answered the query, for cases where several DTMs overlap.
        /// </summary>
        Length QueryElevation(
            Geographic2D queryPosition,
            out IQueryableDtm dtmUsed);

    }
}
