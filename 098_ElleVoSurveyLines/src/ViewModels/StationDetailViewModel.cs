/*
 * Builds the station table rows for a survey line and exposes each row's values for binding. Rows
 * come from the line's forward segments under the working geodesy. They are matched to nodes by
 * label, so point rows can show a node's name, description and position. Each value has a nullable
 * property, a Has flag that also requires IsValid, and a display string that is empty when the
 * value is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Routes;
using ElleVo.SurveyLines.Models;

namespace ElleVo.SurveyLines.ViewModels
{
    public class StationDetailViewModel : BindableObject
    {
        /// <summary>
        /// Yields rows that alternate between points and legs, with the last point added after the
        /// final leg. For N nodes on a straight line this gives N-1 segments and 2N-1 rows; for
        /// example, 3 nodes give 5 rows. A curve and the tangents either side of it start at a PC or
        /// PT, which has no node of its own, so those point rows carry the segment label and the
        /// node holding the radius gets no row. Rows are produced lazily, so errors surface while
        /// the caller enumerates them.
        /// </summary>
        public static IEnumerable<StationDetailViewModel> CreateRouteStationViewModels(SurveyLine surveyLine)
        {
            // Segments are taken under the working geodesy, the same one used for station headers
            // and node insertion in the editor.
            return CreateRouteStationViewModels(surveyLine.Nodes, surveyLine.GetForwardSegments(Geodesy.Instance.Working, false, false));
        }

        internal static IEnumerable<StationDetailViewModel> CreateRouteStationViewModels(IReadOnlyList<Node> nodes, IList<ISegment> segments)
        {
            // One cursor into nodes, advanced only by NextNode, so nodes are matched in order and
            // none is used twice.
            var nodeIdx = 0;
            for (var idx = 0; idx < segments.Count; idx++)
            {
                var segment = segments[idx];
                // If the label does not match the next node, the row shows the label as its name
                // and has no description or position.
                var node = NextNode(nodes, ref nodeIdx, segment.StartLabel);
                yield return new StationDetailViewModel
                {
                    Name = node?.Name ?? segment.StartLabel,
                    Description = node?.Description,
                    Geographic2D = node?.Geographic2D,
                    GridStation = segment.StationAtStart,
                    TrueStation = segment.TrueStationData?.StationAtStart,
                    ScaledStation = segment.ScaledStationData?.StationAtStart,
                };
                // Leg rows hold only distances and directions; the grid bearing is set only for
                // LineSegment, so curve legs show an empty bearing.
                yield return new StationDetailViewModel
                {
                    GridDistance = segment.SegmentLength,
                    GridBearing = (segment as LineSegment)?.ForwardBearing,
                    TrueDistance = segment.TrueStationData?.SegmentLength,
                    TrueAzimuth = segment.TrueStationData?.ForwardAzimuth,
                };
                // Each segment's end is the next segment's start, so only the final segment adds
                // an end point row.
                if (idx == segments.Count - 1)
                {
                    node = NextNode(nodes, ref nodeIdx, segment.EndLabel);
                    yield return new StationDetailViewModel
                    {
                        Name = node?.Name ?? segment.EndLabel,
                        Description = node?.Description,
                        Geographic2D = node?.Geographic2D,
                        GridStation = segment.StationAtEnd,
                        TrueStation = segment.TrueStationData?.StationAtEnd,
                        ScaledStation = segment.ScaledStationData?.StationAtEnd,
                    };
                }
            }
        }

        /// <summary>
        /// The next node, passing over inner nodes that hold a radius, when its name is the label;
        /// otherwise null.
        /// </summary>
        private static Node NextNode(IReadOnlyList<Node> nodes, ref int nodeIdx, string label)
        {
            // First and last nodes are never skipped, even if they hold a radius. Trace for nodes
            // [A, R, C], with R holding a radius, and labels A, PC, PT, C. A matches and the
            // cursor moves to 1. For PC, R is skipped to reach index 2, but C does not match, so
            // the result is null. PT also gives null. The end label C matches.
            while (nodeIdx > 0 && nodeIdx < nodes.Count - 1 && nodes[nodeIdx].HasRadius)
                nodeIdx++;
            // A mismatch leaves the cursor in place, so a later label can still match the same
            // node.
            return nodeIdx < nodes.Count && nodes[nodeIdx].Name == label ? nodes[nodeIdx++] : null;
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public Geographic2D Geographic2D { get; set; }

        /// <summary>
        /// Display uses line breaks between the position parts, while the CSV form below uses
        /// commas.
        /// </summary>
        public string PositionDisplayString => Geographic2D != null ? Geographic2D.ToFormattedPositionString(Environment.NewLine) : String.Empty;

        public string PositionCsvString => Geographic2D != null ? Geographic2D.ToFormattedPositionString(",") : String.Empty;

        public Length? ScaledStation { get; set; }

        /// <summary>
        /// Has flags need a value that is also valid, but the display strings check only for null,
        /// so an invalid value still renders text.
        /// </summary>
        public bool HasScaledStation => ScaledStation != null && ScaledStation.Value.IsValid;

        public string ScaledStationDisplayString => ScaledStation != null ? ScaledStation.Value.ToDistanceString() : String.Empty;

        public Length? GridStation { get; set; }

        public bool HasGridStation => GridStation != null && GridStation.Value.IsValid;

        public string GridStationDisplayString => GridStation != null ? GridStation.Value.ToDistanceString() : String.Empty;

        public Length? GridDistance { get; set; }

        public bool HasGridDistance => GridDistance != null && GridDistance.Value.IsValid;

        public string GridDistanceDisplayString => GridDistance != null ? GridDistance.Value.ToDistanceString() : String.Empty;

        public Angle? GridBearing { get; set; }

        public bool HasGridBearing => GridBearing != null && GridBearing.Value.IsValid;

        public string GridBearingDisplayString => GridBearing != null ? GridBearing.Value.ToDisplayAngleString() : String.Empty;

        public Length? TrueStation { get; set; }

        public bool HasTrueStation => TrueStation != null && TrueStation.Value.IsValid;

        public string TrueStationDisplayString => TrueStation != null ? TrueStation.Value.ToDistanceString() : String.Empty;

        public Length? TrueDistance { get; set; }

        public bool HasTrueDistance => TrueDistance != null && TrueDistance.Value.IsValid;

        public string TrueDistanceDisplayString => TrueDistance != null ? TrueDistance.Value.ToDistanceString() : String.Empty;

        public Angle? TrueAzimuth { get; set; }

        public bool HasTrueAzimuth => TrueAzimuth != null && TrueAzimuth.Value.IsValid;

        public string TrueAzimuthDisplayString => TrueAzimuth != null ? TrueAzimuth.Value.ToDisplayAngleString() : String.Empty;

        /// <summary>
        /// Empty parts keep their slot, so the columns stay aligned; a curve leg gives distance,
        /// two tabs, then station.
        /// </summary>
        public string GridDataDisplayString => 
            String.Join("\t", GridDistanceDisplayString, GridBearingDisplayString, GridStationDisplayString);

        public string TrueDataDisplayString => 
            String.Join("\t", TrueDistanceDisplayString, TrueAzimuthDisplayString, TrueStationDisplayString);
    }
}
