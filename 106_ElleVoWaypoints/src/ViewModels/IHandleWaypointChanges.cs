
/*
 * Contract for a handler that is given one Waypoint to handle.
 */
namespace ElleVo.Waypoints.ViewModels
{
    public interface IHandleWaypointChanges
    {
        void Handle(Waypoint waypoint);
    }
}
