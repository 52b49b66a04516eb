/*
 * Wraps a waypoint as a guidance point, copying its position and elevation and keeping them
 * current through the waypoint's Changed and Removing events. The protected Waypoint setter moves
 * those subscriptions whenever the instance changes. The concrete WaypointGuidanceTarget sets it
 * to null on dispose, which unhooks both handlers.
 */
namespace ElleVo.Waypoints.ViewModels
{
    using System;

    using Common.Interfaces;

    using Guidance.Models;

    using Waypoints.Events;

    public abstract class WaypointGuidanceTargetBase : GuidancePoint
    {
        private Waypoint waypoint;

        #region Constructor 

        /// <summary>
        /// Factory that returns null for a null waypoint; callers test the result before adding it.
        /// </summary>
        internal static WaypointGuidanceTargetBase Create(Waypoint waypoint)
        {
            if (waypoint is not null)
            {
                return new WaypointGuidanceTarget(waypoint);
            }
            return default;
        }

        public WaypointGuidanceTargetBase(Waypoint waypoint)
           : base(waypoint)
        {
            this.Waypoint = waypoint;
        }

        protected Waypoint Waypoint
        {
            get => waypoint;
            set
            {
                // Assigning the same instance is a no-op, so the handlers are never subscribed
                // twice.
                if (!ReferenceEquals(waypoint, value))
                {
                    if (waypoint is not null)
                    {
                        waypoint.Changed -= OnWaypointChanged;
                        waypoint.Removing -= OnRemoving;
                    }
                    waypoint = value;
                    // Assigning null only drops the subscriptions; Item, position and elevation
                    // keep their last values.
                    if (waypoint is not null)
                    {
                        Item = waypoint;
                        Geographic2D = waypoint.Geographic2D;
                        Elevation = waypoint.Elevation;
                        NotifyUpdated();
                        waypoint.Changed += OnWaypointChanged;
                        waypoint.Removing += OnRemoving;
                    }
                }
            }
        }
        #endregion

        #region Event Handling

        /// <summary>
        /// Copies name, position and elevation from the event's waypoint, then raises both the
        /// update and the config-changed notifications.
        /// </summary>
        protected virtual void OnWaypointChanged(object sender, WaypointChangedEventArgs e)
        {
            Name = e.Waypoint.Name;
            Geographic2D = e.Waypoint.Geographic2D;
            Elevation = e.Waypoint.Elevation;

            NotifyUpdated();
            NotifyConfigChanged();
        }

        /// <summary>
        /// Only relays the removal as a notice; the target does not remove itself here.
        /// </summary>
        private void OnRemoving(object sender, EventArgs e)
        {
            NotifyAttemptingRemoval();
        }
        #endregion
    }

    public class WaypointGuidanceTarget : WaypointGuidanceTargetBase
    {
        #region Constructor 

        public WaypointGuidanceTarget(Waypoint waypoint)
            : base(waypoint)
        {
        }

        #endregion

        #region Dispose Handling

        protected override void OnDispose()
        {
            base.OnDispose();
            this.Waypoint = null;
        }

        #endregion
    }
}
