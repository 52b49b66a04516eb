/*
 * Builds the geometry for a point-to-route guidance calculation as one multi-line string, held as
 * a cached prepared geometry. It combines the route's flattened segments with a connector line
 * from the guidance point to its closest point on the route. Route lines are rebuilt when the
 * calculation's configuration changes. When either end of the connector changes, the combined
 * shape is dropped and GeometryUpdated is raised, and Get2DGeometry rebuilds it on demand. Dispose
 * detaches both handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Guidance.Calculations;
using ElleVo.Common.Units;
using NetTopologySuite.Geometries.Prepared;
using NetTopologySuite.Geometries;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Routes;
using System.Diagnostics;
using ElleVo.Common.Time;
using Coordinate = NetTopologySuite.Geometries.Coordinate;
using LineSegment = ElleVo.NavViewCore.Routes.LineSegment;

namespace ElleVo.WatchRegions.Models;

internal class PointToRouteGuidanceCalcGeometryProvider : IGeometryProvider
{
    PointToRouteGuidance pr;
    MultiLineString routeLine;
    Geometry combined;
    IPreparedGeometry prepared;
    /// <summary>
    /// Ends of the connector at the last build, which OnCalcUpdated uses to detect a change.
    /// </summary>
    Projected2D lastFromLoc = Projected2D.Invalid;
    Projected2D lastClosestPoint = Projected2D.Invalid;

    public PointToRouteGuidanceCalcGeometryProvider(PointToRouteGuidance calc, Length buffer)
    {
        pr = calc;
        pr.Updated += OnCalcUpdated;
        pr.ConfigChanged += OnConfigChanged;

        UpdateRoute();
    }

    private void OnConfigChanged(object sender, EventArgs e)
    {
        UpdateRoute();
        GeometryUpdated?.Invoke(this, EventArgs.Empty);
    }

    private void UpdateRoute()
    {
        try
        {
            // Only a GuidanceRoute target with segments replaces routeLine. Any other target, or
            // an exception while flattening, leaves the previous lines and cached shape in place.
            if (this.pr.ToItem is GuidanceRoute route)
                if (route.Segments != null)
                {
                    var bufferRadiusL = Length.FromMetres(0.5);
                    // FlattenCurves receives 0.5 m and an empty length, and only the LineSegment
                    // items of its result become line strings.
                    var lineStrings = route.Segments.ToList().FlattenCurves(bufferRadiusL,Length.Empty).OfType<LineSegment>().Select(s => s.ToLineString()).ToList();
                    routeLine = new MultiLineString(lineStrings.ToArray());
                    this.combined = null;
                }
        }
        catch (Exception e) 
        {
            Trace.WriteLine("Error updating guidance route geometry provider: " + e.Message);
        }
    }

    private void OnCalcUpdated(object sender, EventArgs e)
    {
        var ptrTracking = this.pr.PointToRouteTracking;
        if (ptrTracking == null)
            return;
     
        if (!(this.pr.FromItem is GuidancePoint fromPoint) || fromPoint.Geographic2D == null)
            return;
        var fromLoc = fromPoint.Geographic2D.Projected2D;
        var closestPoint = ptrTracking.SegmentTrackingData.ClosestPointOnSegment;

        // The ends are compared by reference against the values stored at the last build, and any
        // difference drops the combined shape so the connector is redrawn.
        if (!ReferenceEquals(fromLoc, lastFromLoc) || !ReferenceEquals(closestPoint, lastClosestPoint))
        {
            combined = null;
            GeometryUpdated?.Invoke(this, EventArgs.Empty);
        }
    }

    public event EventHandler<EventArgs>? GeometryUpdated;

    LineString CreateClosestPointLineGeometry()
    {
        var ptrTracking = this.pr?.PointToRouteTracking;
        if (ptrTracking == null || ptrTracking.SegmentTrackingData == null)
            return null;

        if (!(this.pr.FromItem is GuidancePoint fromLoc) || fromLoc.Geographic2D == null)
            return null;

        var fromProj = fromLoc.Geographic2D.Projected2D;
        var closestPoint = ptrTracking.SegmentTrackingData.ClosestPointOnSegment;

        // LatestUpdate follows the tracking data's system time and changes only when a connector
        // is built.
        LatestUpdate = ptrTracking.SystemTime.UtcFromSystem();

        combined = null;
        lastFromLoc = fromProj;
        lastClosestPoint = closestPoint;

        return new LineString(new Coordinate[] { fromProj.ToCoordinate(), closestPoint.ToCoordinate() });
    }

    public DateTime LatestUpdate { get; set; }

    public IPreparedGeometry Get2DGeometry()
    {
        // Without route lines nothing is built, and the previous prepared geometry is returned,
        // which may be null. Without tracking data or a guidance point, the shape holds route
        // lines only.
        if (this.combined == null && routeLine != null)
        {
            var geomList = new List<LineString>(routeLine.Geometries.OfType<LineString>());
            var closestLine = CreateClosestPointLineGeometry();
            if (closestLine != null)
                geomList.Add(closestLine);

            combined = new MultiLineString(geomList.ToArray());
            this.prepared = PreparedGeometryFactory.Prepare(this.combined);
        }
        return this.prepared;
    }

    public void Dispose()
    {
        pr.Updated -= OnCalcUpdated;
        pr.ConfigChanged -= OnConfigChanged;
    }
}
