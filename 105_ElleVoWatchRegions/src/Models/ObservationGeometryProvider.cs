/*
 * Reads the latest position observation from one data source, no older than maxAge, and turns it
 * into a circle of the given radius, served as a prepared geometry. The shape is rebuilt only when
 * the projected position differs from the one seen on the previous call. Nothing in this class
 * raises GeometryUpdated, so callers see movement only by calling Get2DGeometry.
 */
using ElleVo.NavViewCore.Observations;
using NetTopologySuite.Geometries.Prepared;
using System;
using ElleVo.Geodetics.Extensions;
using NetTopologySuite.Geometries;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Common.Time;

namespace ElleVo.WatchRegions.Models;

/// <summary>
/// Converts a Geographic2D Position observation to a 2D Geometry element Point
/// </summary>
internal class ObservationGeometryProvider : IGeometryProvider
{
    private TimeSpan maxAge;
    private Length radius;
    readonly ObservationDataProvider<Geographic2DObservation> positionProvider = new ObservationDataProvider<Geographic2DObservation>();
    IPreparedGeometry? prepared;
    Projected2D last = Projected2D.Invalid;

    public ObservationGeometryProvider(Guid dataSourceID, TimeSpan maxAge, Length radius)
    {
        this.maxAge = maxAge;
        this.radius = radius;
        this.positionProvider.UpdateSource(dataSourceID);
    }
    /// <summary>
    /// Time stamp of the newest observation within maxAge, with DateTime.MinValue as the fallback
    /// value.
    /// </summary>
    public DateTime LatestUpdate => positionProvider.GetObsValue(maxAge, o=>o.UtcTime, DateTime.MinValue);

    public event EventHandler<EventArgs>? GeometryUpdated;

    public IPreparedGeometry? Get2DGeometry()
    {
        var position = this.positionProvider.GetObsValue(maxAge, o => o.Geographic2D, Geographic2D.Invalid).ToProjected2D();
        if (last.Equals(position))
            return this.prepared;
        last = position;

        if (!position.IsValid)
        {
            // When there is no position within maxAge, the result is a prepared empty polygon, so
            // callers get an area-less shape instead of null.
            this.prepared = PreparedGeometryFactory.Prepare(Polygon.Empty);
            return this.prepared;
        }

        var ownship = new NetTopologySuite.Geometries.Point(position.GetXValue(), position.GetYValue()).Buffer(radius.Projected2DValue);
        this.prepared = PreparedGeometryFactory.Prepare(ownship);
        return this.prepared;
    }
    public void Dispose()
    {
        this.positionProvider.Dispose();
    }
}
