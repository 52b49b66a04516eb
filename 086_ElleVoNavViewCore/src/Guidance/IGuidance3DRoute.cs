using ElleVo.Common.Units;
using ElleVo.NavViewCore.DTM;
using ElleVo.NavViewCore.Routes;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.NavViewCore.Guidance {
    public interface IGuidance3DRoute {
        /// <summary>
        /// Flags whether a 3D profile has been loaded.
        /// </summary>
        bool HasProfile { get; }
        /// <summary>
        /// Builds the route profile asynchronously, sampled at ProfileInterval, and can be
        /// cancelled through token.
        /// </summary>
        Task<RouteProfile> GetProfileAsync(IDtmService dtmProvider, CancellationToken token);

        Length ProfileInterval { get; }
    }
}
