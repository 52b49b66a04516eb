/*
 * Editor for a calculation from a point to a route, with an optional forced segment of the route
 * to track. Besides the shared fields and the chosen point and route, it keeps a list of the
 * chosen route's segments and a flag with a segment choice. Changing the route reloads the segment
 * list and clears the forced segment, and clearing the flag also clears it. Saving writes point,
 * route and forced segment before the base save. Reverting restores them in an order that lets the
 * stored segment survive the route reload.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.ViewModel;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.Routes;
using Caliburn.Micro;
using ElleVo.Framework;

namespace ElleVo.Guidance.ViewModels
{
    public class ConfigurePointToRouteGuidanceViewModel : ConfigureGuidanceCalculationViewModel
    {
        public ConfigurePointToRouteGuidanceViewModel(PointToRouteGuidance guidanceCalculation, DialogButtons dialogButtons = DialogButtons.OK | DialogButtons.Cancel)
            : base(guidanceCalculation, dialogButtons)
        {
            DisplayName = "Point to Route";
            SelectedFromItem = guidanceCalculation.FromItem;
            // While this runs from the constructor RouteSegments is still null, so
            // SelectedToItemChanged skips its reload and the list is filled below.
            SelectedToItem = guidanceCalculation.ToItem;
            ConfigureCalculationGraphicsViewModel = ConfigureCalculationGraphicsViewModelFactory.Create(guidanceCalculation.Graphics);
            ConfigureCalculationGraphics3DViewModel = new ConfigureCalculationGraphics3DViewModel(guidanceCalculation.Graphics3D);

            // Segments are filled from the route chosen at construction and refreshed when the
            // route changes.
            RouteSegments = new AddRangeObservableCollection<ISegment>();
            var guidanceRoute = SelectedToItem as IGuidanceRoute;
            if (guidanceRoute != null)
            {
                RouteSegments.AddRange(guidanceRoute.Segments);
            }

            // The flag is derived from whether a segment is stored.
            ForcedTrackedSegment = PointToRouteGuidance.ForcedTrackedSegment;
            IsForcedTrackedSegment = PointToRouteGuidance.ForcedTrackedSegment != null;
        }

        public PointToRouteGuidance PointToRouteGuidance
        {
            get { return GuidanceCalculation as PointToRouteGuidance; }
        }

        public IEnumerable<IGuidanceObject> FromItems
        {
            get
            {
                yield return ElleVo.Guidance.Models.GuidancePoint.None;
                foreach (var item in IoC.Get<IGuidanceObjectService>().AllItems.Where(i => i is IGuidancePoint))
                {
                    yield return item;
                }
            }
        }

        public IEnumerable<IGuidanceObject> ToItems
        {
            get
            {
                // The placeholder here is GuidanceRoute.None, and only route objects follow it.
                yield return GuidanceRoute.None;
                foreach (var item in IoC.Get<IGuidanceObjectService>().AllItems.Where(i => i is IGuidanceRoute))
                {
                    yield return item;
                }
            }
        }

        public AddRangeObservableCollection<ISegment> RouteSegments { get; private set; }


        bool isForcedTrackedSegment;

        public bool IsForcedTrackedSegment
        {
            get { return isForcedTrackedSegment; }
            set
            {
                if (isForcedTrackedSegment == value)
                    return;

                isForcedTrackedSegment = value;
                NotifyOfPropertyChange(() => IsForcedTrackedSegment);

                // Turning the flag off discards the chosen segment; turning it on picks none, and
                // setting a segment does not set the flag.
                if (!isForcedTrackedSegment)
                {
                    ForcedTrackedSegment = null;
                }
            }
        }

        ISegment forcedTrackedSegment;

        public ISegment ForcedTrackedSegment
        {
            get { return forcedTrackedSegment; }
            set
            {
                if (forcedTrackedSegment == value)
                    return;

                forcedTrackedSegment = value;
                NotifyOfPropertyChange(() => ForcedTrackedSegment);
            }
        }

        protected override void SelectedToItemChanged()
        {
            base.SelectedToItemChanged();
            // A segment belongs to the previous route, so it is dropped before the list is rebuilt
            // from the new route's segments; a selection that is not a route leaves the list
            // empty.
            ForcedTrackedSegment = null;
            if (RouteSegments != null)
            {
                RouteSegments.Clear();
                var guidanceRoute = SelectedToItem as IGuidanceRoute;
                if (guidanceRoute != null)
                {
                    RouteSegments.AddRange(guidanceRoute.Segments);
                }
            }
        }

        public override bool HasChanges()
        {
            // Only ForcedTrackedSegment is compared, not the flag. With nothing stored, turning
            // the flag on without picking a segment reports no change.
            return base.HasChanges() || PointToRouteGuidance.FromItem != SelectedFromItem || PointToRouteGuidance.ToItem != SelectedToItem || PointToRouteGuidance.ForcedTrackedSegment != ForcedTrackedSegment;
        }

        public override void SaveChanges()
        {
            PointToRouteGuidance.SetTrackFromItem(SelectedFromItem);
            PointToRouteGuidance.SetTrackToItem(SelectedToItem);

            // A null segment is written when the flag is off, which clears any stored forced
            // segment.
            PointToRouteGuidance.ForcedTrackedSegment = ForcedTrackedSegment;
            
            base.SaveChanges();
        }

        /// <summary>
        /// The forced segment and its flag are restored from the calculation as well.
        /// </summary>
        public override void RevertChanges()
        {
            SelectedFromItem = PointToRouteGuidance.FromItem;
            SelectedToItem = PointToRouteGuidance.ToItem;
            // This must follow the SelectedToItem assignment, whose route reload clears the forced
            // segment.
            ForcedTrackedSegment = PointToRouteGuidance.ForcedTrackedSegment;
            IsForcedTrackedSegment = PointToRouteGuidance.ForcedTrackedSegment != null;
            base.RevertChanges();
        }
    }
}
