/*
 * Turns one line segment measurement into a set of child display items: horizontal distance in
 * three forms, vertical and slope distance, a grid delta and a bearing. The constructor builds
 * each child under this item's Id namespace and registers it with AddItem. UpdateData later pushes
 * the fields of a LineSegmentData into those children, all stamped with the same system time.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Guidance.Calculations;
using System;

namespace ElleVo.Guidance.Models
{
    public class LineSegmentDataText : TextItem
    {
        private readonly DistanceText horizontalDistanceText;
        private readonly AutoRangeDistanceText horizontalAutoRangeDistanceText;
        private readonly AutoRangeDistanceNauticalText horizontalAutoRangeDistanceNauticalText;
        private readonly ElevationText verticalDistanceText;
        private readonly TextItem<Length> slopeDistanceGridText;
        private readonly DeltaChangeText deltaChangeText;
        private readonly BearingText bearingText;

        /// <summary>
        /// Each child's unique name is namespaced by this item's Id, so two instances of this class
        /// give their children distinct names.
        /// </summary>
        public LineSegmentDataText(Common.Interfaces.IUniqueName item) : base(item)
        {
            horizontalDistanceText = new DistanceText(UniqueName.CreateForNamespace(Id, "HorizontalDistance", "Horizontal distance"));
            horizontalAutoRangeDistanceText = new AutoRangeDistanceText(UniqueName.CreateForNamespace(Id, "AutoRangeHorizontalDistance", "Horizontal distance (auto)"));
            horizontalAutoRangeDistanceNauticalText = new AutoRangeDistanceNauticalText(UniqueName.CreateForNamespace(Id, "AutoRangeNauticalHorizontalDistance", "Horizontal distance (auto nm)"));
            // The trailing true is passed straight to ElevationText; its effect is decided inside
            // that class.
            verticalDistanceText = new ElevationText(UniqueName.CreateForNamespace(Id, "VerticalDistance", "Vertical distance"), true);
            slopeDistanceGridText = new TextItem<Length>(UniqueName.CreateForNamespace(Id, "SlopeDistanceGrid", "Slope distance (G)"), o => o.ToDistanceString());
            deltaChangeText = new DeltaChangeText(UniqueName.CreateForNamespace(Id, "Delta"));
            bearingText = new BearingText(UniqueName.CreateForNamespace(Id, "Bearing"));


            AddItem(horizontalDistanceText);
            AddItem(horizontalAutoRangeDistanceText);
            AddItem(horizontalAutoRangeDistanceNauticalText);
            AddItem(verticalDistanceText);
            AddItem(slopeDistanceGridText);
            AddItem(deltaChangeText);
            AddItem(bearingText);
        }

        public DistanceText HorizontalDistanceText => horizontalDistanceText;
        public ElevationText VerticalDistanceText => verticalDistanceText;
        public TextItem<Length> SlopeDistanceGridText => slopeDistanceGridText;
        public BearingText BearingText => bearingText;

        /// <summary>
        /// A null segment invalidates this item and every child rather than leaving the previous
        /// numbers on screen; otherwise each child is updated from its matching data field.
        /// </summary>
        public void UpdateData(TimeSpan systemTime, LineSegmentData data)
        {
            if (data == null)
            {
                InvalidateSelfAndChildren();
                return;
            }
            // Both of the first two distance children take the true and the grid horizontal
            // distance, while the nautical one below takes only the true distance.
            horizontalDistanceText.UpdateData(systemTime, data.HorizDistanceTrue, data.HorizDistanceGrid);
            horizontalAutoRangeDistanceText.UpdateData(systemTime, data.HorizDistanceTrue, data.HorizDistanceGrid);
            horizontalAutoRangeDistanceNauticalText.UpdateData(systemTime, data.HorizDistanceTrue);
            verticalDistanceText.UpdateData(systemTime, data.VertDistance);
            slopeDistanceGridText.UpdateData(systemTime, data.SlopeDistanceGrid);

            deltaChangeText.UpdateData(systemTime, data.DeltaGrid);

            // The bearing child gets the segment bearing plus a convergence value computed from
            // the segment's azimuth and that same bearing.
            bearingText.UpdateData(systemTime, data.Bearing, ConvergenceHelpers.GaussBomfordConvergence(data.Azimuth, data.Bearing));
        }
    }
}
