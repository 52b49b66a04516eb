/*
 * Produces the watch area around a moving guidance body. With no positive prediction time or no
 * valid course and speed, the area is a circle of the given radius at the body's projected
 * position. Otherwise it is a buffered line from that position to the predicted one. The area is
 * cached as a prepared geometry; body updates clear it and raise GeometryUpdated only when the
 * position differs from the one used at the last build.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Maps;
using NetTopologySuite.Geometries.Prepared;
using NetTopologySuite.Geometries;
using System.Windows.Media.Media3D;
using ElleVo.Guidance.Models;
using ElleVo.Common.Units;
using Coordinate = NetTopologySuite.Geometries.Coordinate;

namespace ElleVo.WatchRegions.Models;

internal class GuidanceBodyGeometryProvider : IGeometryProvider
{
    private readonly GuidanceBody body;
    private Length radius;
    private TimeSpan prediction;
    /// <summary>
    /// Position used at the last build. It is set only in CreateGeometry, so updates that arrive
    /// before the first build compare against Invalid.
    /// </summary>
    Projected2D lastLoc = Projected2D.Invalid;
    IPreparedGeometry? prepared;
    Geometry? state;

    public GuidanceBodyGeometryProvider(GuidanceBody guidanceBody, Length radius, TimeSpan prediction)
    {
        this.radius = radius;
        this.body = guidanceBody;
        this.prediction = prediction;
        this.body.Updated += OnUpdated;
    }

#pragma warning disable 0067
    public event EventHandler<EventArgs>? GeometryUpdated;
#pragma warning restore 0067

    private void OnUpdated(object? sender, EventArgs e)
    {
         // Only position is compared, so a change in course or speed alone leaves the cached shape
         // in place.
         if (this.body.Geographic2D.Projected2D.Equals(lastLoc))
            return;

        prepared = null;
        GeometryUpdated?.Invoke(this, EventArgs.Empty);
    }

    private Geometry CreateGeometry()
    {
        var loc = this.body.Geographic2D.Projected2D;
        LatestUpdate = Common.Time.TimeController.UtcNow;
        lastLoc = loc;
        prepared = null;

        if (loc.IsInvalid)
            return Polygon.Empty;

        if (prediction > TimeSpan.Zero)
        {
            if (body.COG.IsValid)
            {
                if (body.SOG.IsValid)
                {
                    var coordinate = new Coordinate(loc.Easting.Projected2DValue, loc.Northing.Projected2DValue);
                    var distInMetres = Length.FromMetres(body.SOG.MetresPerSecond * prediction.TotalSeconds).Projected2DValue;
                    var theta = body.COG.Radians;
                    // Course is treated as a bearing clockwise from north, so cos gives the
                    // northing change and sin the easting change. For example, 5 m/s over a 60 s
                    // prediction gives 300 m, and a course of 90 degrees moves the end point 300 m
                    // east and nothing north.
                    var deltaNorthing = distInMetres * Math.Cos(theta);
                    var deltaEasting = distInMetres * Math.Sin(theta);
                    var futureCoordinate = new Coordinate(loc.Easting.Projected2DValue + deltaEasting, loc.Northing.Projected2DValue + deltaNorthing);
                    var tempLine = new LineString(new Coordinate[] { coordinate, futureCoordinate });
                    return tempLine.Buffer(radius.Projected2DValue);
                }
            }
        }

        var point = new NetTopologySuite.Geometries.Point(new Coordinate(loc.Easting.Projected2DValue, loc.Northing.Projected2DValue));
        return point.Buffer(radius.Projected2DValue);
    }

    public DateTime LatestUpdate { get; private set; }

    public IPreparedGeometry? Get2DGeometry()
    {
        if (prepared == null)
        {
            state = CreateGeometry();
            if(state != null)
                prepared = PreparedGeometryFactory.Prepare(state);
        }
        return prepared;
    }

    public void Dispose()
    {
        this.body.Updated -= OnUpdated;
    }
}
