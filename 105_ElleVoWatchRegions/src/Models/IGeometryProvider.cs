/*
 * Supplies a prepared 2D geometry, the time of its latest update and an event raised when it
 * changes. It is disposable so it can be released when replaced.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using NetTopologySuite;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Implementation;
using NetTopologySuite.Geometries.Prepared;
using NetTopologySuite.IO;
using System;

namespace ElleVo.WatchRegions.Models
{
    internal interface IGeometryProvider : IDisposable
    {
        IPreparedGeometry Get2DGeometry();

        /// <summary>
        /// WatchObject treats DateTime.MinValue here as "no update time" and uses the current time
        /// instead.
        /// </summary>
        DateTime LatestUpdate { get; }

        event EventHandler<EventArgs> GeometryUpdated;
    }
}
