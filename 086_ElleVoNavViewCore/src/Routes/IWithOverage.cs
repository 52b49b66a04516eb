/*
 * Exposes a route's overages and builds its segment lists with them applied, forward or reverse,
 * in a given projected CRS; run-in and run-out are left out unless asked for.
 */
using System.Collections.Generic;
using ElleVo.Geodetics;

namespace ElleVo.NavViewCore.Routes
{
    public interface IWithOverage
    {
        IList<Overage> Overages { get; }
        IList<ISegment> GetForwardSegmentsWithOverage(IProjectedCrs projectedCrs, bool includeRunIn = false, bool includeRunOut = false);
        IList<ISegment> GetReverseSegmentsWithOverage(IProjectedCrs projectedCrs, bool includeRunIn = false, bool includeRunOut = false);
    }
}
