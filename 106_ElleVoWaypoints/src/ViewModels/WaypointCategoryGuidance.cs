/*
 * Groups the active waypoints of one category under a guidance node. The node's id is built from
 * the waypoint service namespace and the category name. The constructor seeds one child per active
 * waypoint already in that category. After that, the parent node forwards each collection change
 * to HandleWaypointCollectionChanged, which adds or removes children so they keep matching the
 * category's active waypoints. Disposing the node disposes and detaches every child.
 */
namespace ElleVo.Waypoints.ViewModels
{
    using System;
    using System.Linq;

    using Common.Helpers;

    using Guidance.Models;

    using NavViewCore.Guidance;

    using Waypoints.Events;

    public class WaypointCategoryGuidance : GuidanceObject
    {
        #region Constructor 

        public WaypointCategoryGuidance(string categoryName, IWaypointService waypointService)
            : base(UniqueName.CreateForNamespace(WaypointService.WaypointServiceId, categoryName))
        {
            this.CategoryName = categoryName;

            // string.Equals is an ordinal, case-sensitive match, and inactive waypoints are
            // skipped.
            foreach (Waypoint waypoint in waypointService.Waypoints
                                                        .Where(s => string.Equals(s.Category, this.CategoryName)
                                                                    && s.Active))
            {
                OnAddWaypoint(waypoint);
            }
        }

        public string CategoryName { get; }

        #endregion

        #region Event Handling

        public void HandleWaypointCollectionChanged(WaypointCollectionChangedEventArgs e)
        {
            if (e is WaypointAddedEventArgs)
            {
                if (e.Waypoint.Category == this.CategoryName && e.Waypoint.Active)
                {
                    this.OnAddWaypoint(e.Waypoint);
                }
            }
            else if (e is WaypointRemovedEventArgs)
            {
                // Removal does not check Active, because OnRemoveWaypoint does nothing when no
                // child has the waypoint's id.
                if (e.Waypoint.Category == this.CategoryName)
                {
                    this.OnRemoveWaypoint(e.Waypoint);
                }
            }
            else if (e is WaypointModifiedEventArgs)
            {
                // The existing target is found by reference: its Item is the modified waypoint
                // instance.
                WaypointGuidanceTargetBase waypointTarget
                    = Children.OfType<WaypointGuidanceTargetBase>().FirstOrDefault(s => s.Item == e.Waypoint);

                // A waypoint that moved into this category or became active, and has no target
                // yet, is added. One that left the category or was deactivated while it still has
                // a target is removed. Other edits are left to the target's own Changed handler.
                if (e.Waypoint.Category == this.CategoryName && e.Waypoint.Active && waypointTarget is null)
                {
                    this.OnAddWaypoint(e.Waypoint);
                }
                else if ((e.Waypoint.Category != this.CategoryName || !e.Waypoint.Active) && waypointTarget is not null)
                {
                    this.OnRemoveWaypoint(e.Waypoint);
                }
            }
        }

        #endregion

        #region Methods

        private void OnAddWaypoint(Waypoint waypoint)
        {
            // The id check prevents duplicate targets when the constructor and a forwarded add
            // event both see the same waypoint.
            if (Children.Any(s => s.Id == waypoint.Id))
            {
                return;
            }

            WaypointGuidanceTargetBase guidanceTarget = WaypointGuidanceTargetBase.Create(waypoint);
            // Create returns null for a null waypoint, so nothing is added or announced in that
            // case.
            if (guidanceTarget is not null)
            {
                AddChild(guidanceTarget);

                NotifyAdded(guidanceTarget);
            }
        }

        private void OnRemoveWaypoint(Waypoint waypoint)
        {
            IGuidanceObject item = Children.FirstOrDefault(i => i.Id == waypoint.Id);
            if (item is not null)
            {
                RemoveChild(item);
                // The child is detached before disposal; disposing the target unhooks it from the
                // waypoint's events.
                item.Dispose();
            }
        }
        #endregion

        #region Dispose Handling

        protected override void OnDispose()
        {
            base.OnDispose();

            // ToArray takes a snapshot because RemoveChild changes Children while the loop runs.
            foreach (IGuidanceObject item in Children.ToArray())
            {
                item.Dispose();

                RemoveChild(item);
            }
        }
        #endregion
    }
}
