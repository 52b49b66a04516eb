
/*
 * Contract for editing one Waypoint: check for changes, then save or revert them.
 */
namespace ElleVo.Waypoints.ViewModels
{
    public interface IWaypointViewModel
    {
        bool HasChanges();
        void SaveChanges();
        void RevertChanges();

        Waypoint Waypoint { get; }
    }

}
