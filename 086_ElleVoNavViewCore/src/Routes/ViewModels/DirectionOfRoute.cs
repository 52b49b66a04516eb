/*
 * Forward (0) or Reverse (1) direction along a route.
 */
namespace ElleVo.NavViewCore.Routes.ViewModels
{
    public enum DirectionOfRoute
    {
        Forward,
        Reverse
    }
}
