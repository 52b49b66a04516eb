/*
 * Shows the segment part of a point-to-route result: the distance along the current segment and to
 * its end, its length, its node and segment names, and three point-to-point tracking texts (to the
 * start node, to the end node, and start to end). UpdateData reads the result's
 * SegmentTrackingData and its Segment, and invalidates whatever those cannot fill.
 * TrackingDataText calls it only after checking both the result and its SegmentTrackingData.
 */
using System;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Guidance.Calculations;

namespace ElleVo.Guidance.Models
{
    public class SegmentTrackingDetailsText : TextItem
    {
        private readonly TextItem<Length> alongSegmentDistanceText;
        private readonly TextItem<Length> endOfSegmentDistanceText;
        private readonly TextItem<Length> segmentDistanceText;
        private readonly TextItem<string> nameOfNodeAtEndOfSegmentText;
        private readonly TextItem<string> nameOfNodeAtStartOfSegmentText;
        private readonly TextItem<string> segmentNameText;
        private readonly PointToPointTrackingText toStartOfSegmentText;
        private readonly PointToPointTrackingText toEndOfSegmentText;
        private readonly PointToPointTrackingText segmentDetailsText;

        public SegmentTrackingDetailsText(Common.Interfaces.IUniqueName item)
            : base(item)
        {
            // All three distance lines format through ToDistanceString; the name lines show their
            // strings unchanged.
            this.alongSegmentDistanceText = new TextItem<Length>(Common.Helpers.UniqueName.CreateForNamespace(this.Id, "Along Segment Distance"), o => o.ToDistanceString());
            this.endOfSegmentDistanceText = new TextItem<Length>(Common.Helpers.UniqueName.CreateForNamespace(this.Id, "Distance to End"), o => o.ToDistanceString());
            this.segmentDistanceText = new TextItem<Length>(Common.Helpers.UniqueName.CreateForNamespace(this.Id, "Length"), o => o.ToDistanceString());
            this.nameOfNodeAtStartOfSegmentText = new TextItem<string>(Common.Helpers.UniqueName.CreateForNamespace(this.Id, "Start Node Name"), s => s);
            this.nameOfNodeAtEndOfSegmentText = new TextItem<string>(Common.Helpers.UniqueName.CreateForNamespace(this.Id, "End Node Name"), s => s);
            this.segmentNameText = new TextItem<string>(Common.Helpers.UniqueName.CreateForNamespace(this.Id, "Name"), s => s);
            this.toStartOfSegmentText = new PointToPointTrackingText(Common.Helpers.UniqueName.CreateForNamespace(this.Id, "To SOL", "To Start Node"), true);
            this.toEndOfSegmentText = new PointToPointTrackingText(Common.Helpers.UniqueName.CreateForNamespace(this.Id, "To EOL", "To End Node"), true);
            // Passes false, where the two texts measured from the current position pass true.
            this.segmentDetailsText = new PointToPointTrackingText(Common.Helpers.UniqueName.CreateForNamespace(this.Id, "SOL to EOL", "Start Node to End Node"), false);

            AddItem(alongSegmentDistanceText);
            AddItem(endOfSegmentDistanceText);
            AddItem(segmentDistanceText);
            AddItem(nameOfNodeAtStartOfSegmentText);
            AddItem(nameOfNodeAtEndOfSegmentText);
            AddItem(segmentNameText);
            AddItem(toStartOfSegmentText);
            AddItem(toEndOfSegmentText);
            AddItem(segmentDetailsText);
        }

        /// <summary>
        /// Only the distance and tracking children are exposed as properties; the name texts are
        /// not.
        /// </summary>
        public TextItem<Length> AlongSegmentDistanceText => this.alongSegmentDistanceText;

        public TextItem<Length> EndOfSegmentDistanceText => this.endOfSegmentDistanceText;

        public TextItem<Length> SegmentDistanceText => this.segmentDistanceText;

        public PointToPointTrackingText ToStartOfSegmentText => this.toStartOfSegmentText;

        public PointToPointTrackingText ToEndOfSegmentText => this.toEndOfSegmentText;

        public PointToPointTrackingText SegmentDetailsText => this.segmentDetailsText;

        /// <summary>
        /// Precondition: pToR must not be null, because its SegmentTrackingData is read without a
        /// check.
        /// </summary>
        public void UpdateData(TimeSpan systemTime, PointToRouteTracking pToR)
        {
            var trackData = pToR.SegmentTrackingData;
            if (trackData != null)
            {
                // The along-segment distance needs only trackData, so it is still updated when
                // Segment is null.
                this.alongSegmentDistanceText.UpdateData(systemTime, trackData.AlongSegmentDistance);
                if (trackData.Segment != null)
                {
                    // The remaining distance is derived, not read: on a 500 m segment with 120 m
                    // covered this shows 380 m. Nothing is clamped, so 520 m covered would show
                    // -20 m.
                    this.endOfSegmentDistanceText.UpdateData(systemTime, trackData.Segment.SegmentLength - trackData.AlongSegmentDistance);
                    this.segmentDistanceText.UpdateData(systemTime, trackData.Segment.SegmentLength);
                    this.nameOfNodeAtStartOfSegmentText.UpdateData(systemTime, trackData.Segment.StartLabel);
                    this.nameOfNodeAtEndOfSegmentText.UpdateData(systemTime, trackData.Segment.EndLabel);
                    this.segmentNameText.UpdateData(systemTime, trackData.Segment.Name);
                    // These three tracking texts are refreshed only when a Segment exists, even
                    // though their data comes from pToR and not from Segment.
                    this.toStartOfSegmentText.UpdateData(systemTime, pToR.ToStartOfSegment);
                    this.toEndOfSegmentText.UpdateData(systemTime, pToR.ToEndOfSegment);
                    this.segmentDetailsText.UpdateData(systemTime, pToR.SegmentDetails);
                }
                else
                {
                    // Without a Segment every line derived from it is invalidated, but
                    // alongSegmentDistanceText keeps the value just written.
                    this.endOfSegmentDistanceText.InvalidateSelfAndChildren();
                    this.segmentDistanceText.InvalidateSelfAndChildren();
                    this.nameOfNodeAtStartOfSegmentText.InvalidateSelfAndChildren();
                    this.nameOfNodeAtEndOfSegmentText.InvalidateSelfAndChildren();
                    this.segmentNameText.InvalidateSelfAndChildren();
                    this.toStartOfSegmentText.InvalidateSelfAndChildren();
                    this.toEndOfSegmentText.InvalidateSelfAndChildren();
                    this.segmentDetailsText.InvalidateSelfAndChildren();
                }
            }
            else
            {
                // With no segment tracking data the whole subtree is invalidated, including the
                // along-segment distance.
                this.InvalidateSelfAndChildren();
            }
        }
    }
}
