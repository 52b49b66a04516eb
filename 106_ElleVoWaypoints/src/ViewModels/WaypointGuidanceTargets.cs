/*
 * Root guidance node "Waypoints", with one WaypointCategoryGuidance child per waypoint category.
 * It subscribes to the service's CollectionChanged through the WaypointService setter and
 * registers itself with the guidance object service once its children exist. On each change it
 * first brings the category children in line with the current category list, then forwards the
 * event to every category child. Disposing it clears the service, which unsubscribes the handler.
 */
namespace ElleVo.Waypoints.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Caliburn.Micro;

    using Common.Helpers;
    using Common.Interfaces;

    using Guidance.Models;

    using NavViewCore.Guidance;

    using Waypoints.Events;

    public class WaypointGuidanceTargets : GuidanceObject
    {
        #region Fields

        private IWaypointService waypointService;

        /// <summary>
        /// Holds the last category list that was seen; CheckCategoryLayers compares against it and
        /// then replaces it.
        /// </summary>
        private readonly List<string> categoryList;

        #endregion

        #region Constructor 

        public WaypointGuidanceTargets(IWaypointService waypointService)
            : base("Waypoints")
        {
            this.WaypointService = waypointService;

            this.categoryList = new List<string>();
            this.categoryList.AddRange(this.WaypointService.Categories.ToList());

            foreach (string category in this.categoryList)
            {
                AddCategory(category);
            }

            // Registration comes last, so the node is announced with its category children already
            // in place.
            IoC.Get<IGuidanceObjectService>().AddItem(this);
        }

        private IWaypointService WaypointService
        {
            get => waypointService;
            set
            {
                if (!ReferenceEquals(waypointService, value))
                {
                    if (waypointService is not null)
                    {
                        waypointService.CollectionChanged -= OnWaypointCollectionChanged;
                    }

                    waypointService = value;

                    if (waypointService is not null)
                    {
                        waypointService.CollectionChanged += OnWaypointCollectionChanged;
                    }
                }
            }
        }
        #endregion

        #region Event Handling

        private void OnWaypointCollectionChanged(object sender, WaypointCollectionChangedEventArgs e)
        {
            // Categories are reconciled before forwarding the event. A child created for a new
            // category already picks up the added waypoint from the service in its constructor,
            // and the forwarded add is then skipped by that child's duplicate-id check.
            CheckCategoryLayers(this.WaypointService.Categories.ToList());

            foreach (WaypointCategoryGuidance child in Children.OfType<WaypointCategoryGuidance>())
            {
                child.HandleWaypointCollectionChanged(e);
            }
        }

        #endregion

        #region Methods

        private void CheckCategoryLayers(List<string> newList)
        {
            // SequenceEqual is order-sensitive, so a reorder alone passes this check. The Except
            // sets below are then empty, and only the stored list is replaced.
            if (this.categoryList.SequenceEqual(newList))
            {
                return;
            }

            // Set differences in both directions: old [A, B] and new [B, C] give added [C] and
            // removed [A].
            List<string> added = newList.Except(this.categoryList).ToList();
            List<string> removed = this.categoryList.Except(newList).ToList();

            foreach (string category in added)
            {
                AddCategory(category);
            }

            foreach (string category in removed)
            {
                RemoveCategory(category);
            }

            this.categoryList.Clear();
            this.categoryList.AddRange(newList);
        }

        private void AddCategory(string category)
        {
            WaypointCategoryGuidance guidancePoint = new WaypointCategoryGuidance(category, this.waypointService);

            AddChild(guidancePoint);

            NotifyAdded(guidancePoint);
        }

        private void RemoveCategory(string category)
        {
            // The id is built the same way the category child's base constructor builds it from
            // the namespace and category name.
            IGuidanceObject item = Children.First(s => s.Id
                                                       == UniqueName.CreateForNamespace(Waypoints.WaypointService.WaypointServiceId, category).Id);
            if (item is not null)
            {
                RemoveChild(item);
                item.Dispose();
            }
        }
        #endregion

        #region Dispose Handling

        protected override void OnDispose()
        {
            base.OnDispose();
            // Setting the property to null unsubscribes OnWaypointCollectionChanged.
            this.WaypointService = null;
        }
        #endregion
    }
}
