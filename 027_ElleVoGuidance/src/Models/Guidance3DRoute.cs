/*
 * Exposes a route as a guidance route with a profile: interval and availability are read from the
 * wrapped route, and the profile is built on a worker thread from the segments held by the base
 * class.
 */
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.DTM;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.Routes;

namespace ElleVo.Guidance.Models;

public class Guidance3DRoute : GuidanceRoute, IGuidance3DRoute
{
    #region Properties

    private Route Route { get; }

    #endregion

    public Guidance3DRoute(UniqueName uniqueName, Route route) : base(uniqueName)
    {
        Route = route;
    }

    #region IRouteProfile implementation

    public Length ProfileInterval => Route.ProfileInterval;
    public bool HasProfile => Route.HasProfile;

    public async Task<RouteProfile> GetProfileAsync(IDtmService dtmProvider, CancellationToken token)
    {
        RouteProfile profile = null;

        await Task.Run(() =>
        {
            // Segments from the base class, not Route, supplies the geometry, so the profile
            // follows whatever segments were last set there.
            profile = RouteProfile.Create(Segments, dtmProvider, Route.ProfileInterval, token);
        });

        return profile;
    }

    #endregion
}
