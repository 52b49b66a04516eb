using System;

namespace ElleVo.Waypoints.Events
{
    /// <summary>
    /// Sent when one waypoint's values change.
    /// </summary>
    public class WaypointChangedEventArgs : EventArgs
    {
        public WaypointChangedEventArgs(Waypoint waypoint)
        {
            Waypoint = waypoint;
        }

        public Waypoint Waypoint { get; }
    }

    /// <summary>
    /// Sent when the waypoint collection changes; the subclass tells how.
    /// </summary>
    public abstract class WaypointCollectionChangedEventArgs : EventArgs
    {
        protected WaypointCollectionChangedEventArgs(Waypoint waypoint)
        {
            Waypoint = waypoint;
        }

        public Waypoint Waypoint { get; }
    }

    /// <summary>
    /// Sent when a waypoint joins the collection.
    /// </summary>
    public class WaypointAddedEventArgs : WaypointCollectionChangedEventArgs
    {
        public WaypointAddedEventArgs(Waypoint waypoint)
            : base(waypoint)
        {
        }
    }

    /// <summary>
    /// Sent when a waypoint leaves the collection.
    /// </summary>
    public class WaypointRemovedEventArgs : WaypointCollectionChangedEventArgs
    {
        public WaypointRemovedEventArgs(Waypoint waypoint)
            : base(waypoint)
        {
        }
    }

    /// <summary>
    /// Sent when a waypoint in the collection is modified.
    /// </summary>
    public class WaypointModifiedEventArgs : WaypointCollectionChangedEventArgs
    {
        public WaypointModifiedEventArgs(Waypoint waypoint)
            : base(waypoint)
        {
        }
    }
}
