/*
 * Route computations on a grid, geodesic or rhumb line, valued 0 to 2.
 */
namespace ElleVo.NavViewCore.Routes.ViewModels
{
    public enum RouteCalculationType
    {
        Grid,
        Geodesic,
        Rhumb
    }
}
