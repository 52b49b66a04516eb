/*
 * Carries the position, elevation, payout and station from one route query; Invalid is a shared
 * instance with every field set to its Invalid marker.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Routes
{
    public class QueryResult
    {
        public Geographic2D Geographic2D { get; set; }
        public Length Elevation { get; set; }
        public Length Payout { get; set; }
        public Length Station { get; set; }

        public static readonly QueryResult Invalid = new()
            { Geographic2D = Geographic2D.Invalid, Elevation = Length.Invalid, Payout = Length.Invalid, Station = Length.Invalid };
    }
}
