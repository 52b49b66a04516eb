/*
 * Holds a fixed geometry parsed from a string in the CRS given by crsId. It serves that geometry
 * transformed into the current working CRS and buffered by a fixed distance, as a prepared
 * geometry rebuilt whenever the working CRS changes.
 */
using ElleVo.Geodetics;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Prepared;
using System;
using ElleVo.Common.Units;

namespace ElleVo.WatchRegions.Models;

internal class StaticGeometryProvider : IGeometryProvider
{
    int crsId;
    Length bufferDistance;
    Geometry Geometry;
    EpsgCoordinateTransform epsgCoordinateTransform;
    IPreparedGeometry actualGeometry;

    public StaticGeometryProvider(string geometry,int crsId,Length bufferDistance)
    {
        this.Geometry = geometry.ToGeometry();
        this.crsId = crsId;
        this.bufferDistance = bufferDistance;
    }

    /// <summary>
    /// Reports the current time on every read, so this area always looks freshly updated.
    /// </summary>
    public DateTime LatestUpdate => Common.Time.TimeController.UtcNow;

    public void Dispose()
    {
    }
    #pragma warning disable 0067
    public event EventHandler<EventArgs> GeometryUpdated;
    #pragma warning restore 0067

    public IPreparedGeometry Get2DGeometry()
    {
        // Rebuilds when nothing is cached or when the cached transform's target is not the working
        // CRS. The source check compares against crsId, which stays fixed after construction.
        if(this.actualGeometry == null || epsgCoordinateTransform == null || epsgCoordinateTransform.SourceCrs.CrsCode != this.crsId || epsgCoordinateTransform.TargetCrs != Geodesy.Instance.Working)
        {
            epsgCoordinateTransform = EpsgCoordinateTransform.Create(crsId,Geodesy.Instance.Working.CrsCode);
            var ttt = epsgCoordinateTransform.Transform(this.Geometry);
            ttt = ttt.Buffer(bufferDistance.Projected2DValue);
            actualGeometry = PreparedGeometryFactory.Prepare(ttt);
        }
        return this.actualGeometry;
    }
}
