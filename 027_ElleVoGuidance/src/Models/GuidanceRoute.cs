/*
 * Holds an ordered list of segments as a guidance route and turns them into a closed corridor
 * outline. WithSegments sets the list without notifying, for construction, while UpdateSegments
 * also raises the update notification.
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

public class GuidanceRoute : GuidanceObject, IGuidanceRoute
{
    #region Properties

    public IList<ISegment> Segments { get; private set; }

    #endregion

    public GuidanceRoute(IUniqueName item) : base(item)
    {
        IsSelectable = true;
    }

    public GuidanceRoute WithSegments(IList<ISegment> segments)
    {
        Segments = segments;
        return this;
    }

    /// <summary>
    /// Shared placeholder with an empty Guid and a single LineSegment.None.
    /// </summary>
    public static GuidanceRoute None = new GuidanceRoute(new UniqueName("None", System.Guid.Empty)){Segments = new List<ISegment>() {LineSegment.None}}; 

    public int IndexOf(ISegment segment)
    {
        // A null segment or an unset list gives -1, the same as a segment not found.
        if (segment == null || Segments == null)
        {
            return -1;
        }
        return Segments.IndexOf(segment);
    }

    public ISegment SegmentAtOrDefault(int index)
    {
        var s = Segments;
        return s?.ElementAtOrDefault(index);
    }

    public void UpdateSegments(IList<ISegment> segments)
    {
        Segments = segments;
        NotifyUpdated();
    }

    public IList<PolylineNodeR> GetCorridorNodes(Length corridorWidth, IProjectedCrs projectedCrs)
    {
        if (!corridorWidth.IsValid || corridorWidth == Length.Empty || Segments == null || Segments.Count == 0)
        {
            return new PolylineNodeR[] {};
        }

        // Forward nodes run along the width offset; the inverse-offset nodes are appended in
        // reverse order so the outline goes down one side and back along the other, then closes on
        // the first forward node.
        var corridorPolylineForward = Segments.CreateOffsetSegments(corridorWidth, true).ToPolyline(projectedCrs.UoM);
        var corridorPolylineReverse = Segments.CreateOffsetSegments(corridorWidth.Inverse(), true).ToPolyline(projectedCrs.UoM);
        var outlineNodes = new List<PolylineNodeR>(corridorPolylineForward);

        outlineNodes.AddRange(corridorPolylineReverse.Reverse());



        outlineNodes.Add(corridorPolylineForward.First());

        return outlineNodes;
    }
}
