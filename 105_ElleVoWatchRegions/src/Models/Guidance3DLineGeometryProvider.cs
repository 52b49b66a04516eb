/*
 * Turns a guidance line into a 2D area by buffering the path through its nodes by a fixed radius,
 * and hands it out as a cached prepared geometry. The line's Updated event drops the cache, stamps
 * LatestUpdate and raises GeometryUpdated, so the next Get2DGeometry call rebuilds from the
 * current nodes.
 */
using ElleVo.Guidance.Models;
using ElleVo.Maps;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Prepared;
using System;
using System.Linq;
using System.Windows.Media.Media3D;
using ElleVo.Common.Units;

namespace ElleVo.WatchRegions.Models;

internal class Guidance3DLineGeometryProvider : IGeometryProvider
{
    readonly Guidance3DLine guidanceLine;
    Length radius;
    IPreparedGeometry? prepared;

    public Guidance3DLineGeometryProvider(Guidance3DLine guidanceLine,Length radius)
    {
        this.radius = radius;
        this.guidanceLine = guidanceLine;
        this.guidanceLine.Updated += OnUpdated;
    }

#pragma warning disable 0067
    public event EventHandler<EventArgs>? GeometryUpdated;
#pragma warning restore 0067

    private void OnUpdated(object? sender, EventArgs e)
    {
        // LatestUpdate keeps its default value until the first Updated event, because building the
        // geometry does not set it.
        LatestUpdate = Common.Time.TimeController.UtcNow;
        this.prepared = null;
        GeometryUpdated?.Invoke(this, EventArgs.Empty);
    }

    private Geometry GetGeometry()
    {
        var tempLine = new LineString(guidanceLine.Line.Nodes.Select(s => s.ToCoordinate()).ToArray());
        this.prepared = null;
        return tempLine.Buffer(radius.Projected2DValue);
    }

    public DateTime LatestUpdate { get; private set; }

    public IPreparedGeometry? Get2DGeometry()
    {
        // The geometry is built only when it is requested after an update has cleared the cache,
        // and it is reused until the next update.
        if(prepared == null)
        {
            var geom = GetGeometry();
            if (geom != null)
                this.prepared = PreparedGeometryFactory.Prepare(geom);
        }
        return this.prepared;
    }

    public void Dispose()
    {
        this.guidanceLine.Updated -= OnUpdated;
    }
}
