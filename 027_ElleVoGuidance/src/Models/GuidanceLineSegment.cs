/*
 * Keeps a single line segment in step with two guidance points and exposes it as a one-segment
 * guidance route. Assigning either point moves its Updated subscription and rebuilds the segment.
 * Later updates from either point rebuild it again and raise this object's own update
 * notification. The segment also yields a closed corridor outline for drawing.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Cad;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.Routes;
using ElleVo.Geodetics;

namespace ElleVo.Guidance.Models;

public class GuidanceLineSegment : GuidanceObject, IGuidanceRoute
{
    private GuidancePoint startGuidancePoint;
    private GuidancePoint endGuidancePoint;

    public GuidanceLineSegment(IUniqueName unique, GuidancePoint startOfSegment, GuidancePoint endOfSegment) : base(unique)
    {
        // With two points given, start is assigned while the end is still null, so the first
        // segment has an invalid end and the label "--"; the end assignment then rebuilds it from
        // both points.
        StartGuidancePoint = startOfSegment;
        EndGuidancePoint = endOfSegment;
        IsSelectable = true;
    }

    public LineSegment Segment { get; private set; }
    public GuidancePoint StartGuidancePoint
    {
        get => startGuidancePoint;
        set
        {
            // Reassigning the same point does nothing; assigning null unsubscribes but leaves the
            // last built Segment in place.
            if (value != startGuidancePoint)
            {
                if (startGuidancePoint != null)
                {
                    startGuidancePoint.Updated -= OnStartGuidancePointUpdated;
                }

                startGuidancePoint = value;

                if (startGuidancePoint != null)
                {
                    UpdateSegment();
                    startGuidancePoint.Updated += OnStartGuidancePointUpdated;
                }
            }
        }
    }

    public GuidancePoint EndGuidancePoint
    {
        get => endGuidancePoint;
        set
        {
            if (value != endGuidancePoint)
            {
                if (endGuidancePoint != null)
                {
                    endGuidancePoint.Updated -= OnOnStartLocationUpdatedUpdated;
                }
                endGuidancePoint = value;
                if (endGuidancePoint != null)
                {
                    UpdateSegment();
                    endGuidancePoint.Updated += OnOnStartLocationUpdatedUpdated;
                }
            }
        }
    }

    /// <summary>
    /// Builds a new one-element array on each read, so index 0 is the only valid position, matching
    /// IndexOf and SegmentAtOrDefault.
    /// </summary>
    public IList<ISegment> Segments => new[] { Segment };

    public int IndexOf(ISegment segment)
    {
        return segment == Segment ? 0 : -1;
    }

    public ISegment SegmentAtOrDefault(int index)
    {
        return index == 0 ? Segment : null;
    }

    private void UpdateSegment()
    {
        // A missing point falls back to Projected2D.Invalid and its label to "--", so the segment
        // can still be built with one point.
        var startPoint = startGuidancePoint?.Geographic2D.Projected2D ?? Common.Coordinates.Projected2D.Invalid;
        var endPoint = endGuidancePoint?.Geographic2D.Projected2D ?? Common.Coordinates.Projected2D.Invalid;
        Segment = new LineSegment(startPoint, endPoint).WithLabel(startGuidancePoint?.Name ?? "--",
            endGuidancePoint?.Name ?? "--");
    }

    public IList<PolylineNodeR> GetCorridorNodes(Length corridorWidth, IProjectedCrs projectedCrs)
    {
        // An invalid or empty width, or no segment yet, gives an empty list.
        if (!corridorWidth.IsValid || corridorWidth == Length.Empty || Segment == null)
        {
            return new List<PolylineNodeR>();
        }

        // One side is offset by the width and the other by its inverse; the two node lists are
        // joined and the first node is repeated to close the ring.
        var corridorPolyline = Segment.CreateOffset(corridorWidth);
        var corridorPolylineNodes = corridorPolyline.ToPolyline(projectedCrs.UoM, true);
        var thicknessPolyline = Segment.CreateOffset(corridorWidth.Inverse());
        var thicknessNodes = thicknessPolyline.ToPolyline(projectedCrs.UoM, false);
        var result = new List<PolylineNodeR>(corridorPolylineNodes);
        result.AddRange(thicknessNodes);

        result.Add(result.First());

        return result;
    }

    private void OnStartGuidancePointUpdated(object sender, System.EventArgs e)
    {
        if (sender is GuidancePoint)
        {
            UpdateSegment();
            NotifyUpdated();
        }
    }

    private void OnOnStartLocationUpdatedUpdated(object sender, System.EventArgs e)
    {
        if (sender is GuidancePoint)
        {
            UpdateSegment();
            NotifyUpdated();
        }
    }
}
