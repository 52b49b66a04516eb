/*
 * Fluent setters that change the waypoint in place and return it, allowing chains such as
 * wp.WithName(n).WithLocation(loc).
 */
using ElleVo.Common.Coordinates;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.Waypoints
{
  public static class WaypointExtension
  {
    public static Waypoint WithName(this Waypoint waypoint, string name)
    {
      waypoint.Name = name;
      return waypoint;
    }

    public static Waypoint WithLocation(this Waypoint waypoint, Geographic2D location)
    {
      waypoint.Geographic2D = location;
      return waypoint;
    }
  }
}
