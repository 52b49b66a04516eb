/*
 * Turns a watch object's geometry source into a 2D geometry provider and offers coordinate
 * conversions between NetTopologySuite, projected and WPF-style point types. The factory picks the
 * provider type by GeometrySource and looks up the backing body, line or calculation by id. The
 * point-to-point provider builds a line between a calculation's two points. It keeps the prepared
 * geometry until an update shows that either endpoint has changed.
 */
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;
using System;
using System.Linq;
using System.Windows.Media.Media3D;
using ElleVo.Common.Coordinates;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Prepared;
using NetTopologySuite.LinearReferencing;
using Coordinate = NetTopologySuite.Geometries.Coordinate;

namespace ElleVo.WatchRegions.Models
{
    static class GeometryProviderFactory
    {
        /// <summary>
        /// Bodies and 3D lines are searched in the object service's AllItems, calculations in the
        /// guidance service's Items. Only the Body case uses prediction, and Static is the only
        /// case that uses geometry and crsId.
        /// </summary>
        internal static IGeometryProvider CreateGeometryProvider(GeometrySource source, string geometry, int crsId, Length buffer, Guid dataSourceId, TimeSpan maxAge, TimeSpan prediction, IGuidanceObjectService guidanceBodyService, IGuidanceServiceEx guidanceService)
        {
            switch (source)
            {
                case GeometrySource.Observation:
                    return new ObservationGeometryProvider(dataSourceId, maxAge, buffer);
                case GeometrySource.Static:
                    return new StaticGeometryProvider(geometry, crsId, buffer);
                case GeometrySource.Body:
                    // First throws if no item has the id, so the referenced object must exist when
                    // the provider is created.
                    var body = guidanceBodyService.AllItems.OfType<GuidanceBody>().First(s => s.Id == dataSourceId);
                    return new GuidanceBodyGeometryProvider(body, buffer, prediction);
                case GeometrySource.Line:
                    var lineCalc = guidanceBodyService.AllItems.OfType<Guidance3DLine>().First(s => s.Id == dataSourceId);
                    return new Guidance3DLineGeometryProvider(lineCalc, buffer);
                case GeometrySource.Guidance:
                    var calc = guidanceService.Items.First(s => s.Id == dataSourceId);
                    if (calc is PointToPointGuidance pp)
                    {
                        return new PointToPointGuidanceCalcGeometryProvider(pp, buffer);
                    }
                    if (calc is PointToRouteGuidance pr)
                    {
                        return new PointToRouteGuidanceCalcGeometryProvider(pr, buffer);
                    }
                    // Guidance calculations other than point-to-point and point-to-route have no
                    // provider.
                    throw new NotSupportedException();
                default:
                    throw new NotSupportedException();
            }
        }
    }

    public static class CoordinateExt
    {
        public static Point ToPoint(this Coordinate coord)
        {
            return new Point(coord.X, coord.Y);
        }

        public static Projected2D ToProjected2D(this Coordinate coord, int crsCode)
        {
            var p = new Projected2D(coord.X, coord.Y)
            {
                CrsCode = crsCode
            };
            return p;
        }

        /// <summary>
        /// Wraps past the end, as for polygon edges: for a four-element array, index 3 gives
        /// element 0 and index 1 gives element 2.
        /// </summary>
        public static Coordinate Next(this Coordinate[] coordinates, int index)
        {
            index += 1;
            if (index > coordinates.Length - 1) index = 0;
            return coordinates[index];
        }
        /// <summary>
        /// Same wrap-around as above, but returns the next index instead of the coordinate.
        /// </summary>
        public static int Next(this int index, Coordinate[] coordinates)
        {
            index += 1;
            if (index > coordinates.Length - 1) index = 0;
            return index;
        }
        public static Coordinate ToCoordinate(this Projected2D projected2D)
        {
            var c = new Coordinate(projected2D.GetXValue(), projected2D.GetYValue());
            return c;
        }
        public static LineString ToLineString(this ElleVo.NavViewCore.Routes.LineSegment lineSegment)
        {
            return new LineString(new []{ lineSegment.StartPoint.ToProjected2D().ToCoordinate(), lineSegment.EndPoint.ToProjected2D().ToCoordinate() });
        }
        public static Coordinate ToCoordinate(this Point point)
        {
            return new Coordinate(point.X, point.Y);
        }
        /// <summary>
        /// Z is dropped, so the result is planar.
        /// </summary>
        public static Coordinate ToCoordinate(this Point3D point)
        {
            return new Coordinate(point.X, point.Y);
        }
        /// <summary>
        /// True only when X and Y each match within the given epsilon.
        /// </summary>
        public static bool EQ(this Coordinate c1, Coordinate c2, RealExtensions.Epsilon e)
        {
            return c1.X.EQ(c2.X, e) && c1.Y.EQ(c2.Y, e);
        }
    }

    /// <summary>
    /// Geometry provider for PointToPointGuidance calculations.
    /// Line between the from and to points.
    /// </summary>
    class PointToPointGuidanceCalcGeometryProvider : IGeometryProvider, IDisposable
    {
        private readonly PointToPointGuidance pp;
        private IPreparedGeometry prepared;
        /// <summary>
        /// Projected2D instances used for the current geometry, compared by reference to detect
        /// movement.
        /// </summary>
        private Projected2D lastFromLoc = Projected2D.Invalid;
        private Projected2D lastToLoc = Projected2D.Invalid;
        private Projected2D lastClosestPoint = Projected2D.Invalid;
        public PointToPointGuidanceCalcGeometryProvider(PointToPointGuidance calc, Length buffer)
        {
            this.pp = calc;
            // Recomputes validity on every calculation update. Dispose removes this handler.
            this.pp.Updated += OnCalcUpdated;
        }

        private void OnCalcUpdated(object sender, EventArgs e)
        {
            var tracking = pp.PointToPointTracking;
            var from = pp.FromItem as GuidancePoint;
            var to = pp.ToItem as GuidancePoint;
            if (from != null && to != null && tracking != null)
            {
                var fromLoc = from.Geographic2D.Projected2D;
                var toLoc = to.Geographic2D.Projected2D;
                // determine whether the point has moved.. this will make the geometry invalid
                if (!ReferenceEquals(lastFromLoc, fromLoc) || !ReferenceEquals(lastToLoc, toLoc))
                {
                    prepared = null; // invalidate the geometry
                }
            }
            else
            {
                // Losing either point or the tracking data also drops the geometry, so
                // Get2DGeometry returns null until they are back.
                prepared = null; // invalidate the geometry
            }
        }

        public event EventHandler<EventArgs> GeometryUpdated;
        public DateTime LatestUpdate { get; set; }

        /// <summary>
        /// Returns a two-point line in projected easting and northing. It records the endpoints for
        /// the move check and sets LatestUpdate from the tracking time, but only when all inputs
        /// are present.
        /// </summary>
        private Geometry CreateGeometry()
        {
            var tracking = pp.PointToPointTracking;
            var from = pp.FromItem as IGuidancePoint;
            var to = pp.ToItem as IGuidancePoint;
            if (from != null && to != null && tracking != null)
            {
                var fromLoc = from.Geographic2D.Projected2D;
                var toLoc = to.Geographic2D.Projected2D;
                LatestUpdate = TimeController.UtcFromSystem(tracking.SystemTime);
                var p1 = new Coordinate(fromLoc.Easting.Projected2DValue, fromLoc.Northing.Projected2DValue); // position 1: east, north
                var p2 = new Coordinate(toLoc.Easting.Projected2DValue, toLoc.Northing.Projected2DValue); // position 2: east, north

                lastFromLoc = fromLoc;
                lastToLoc = toLoc;

                return new LineString(new[] { p1, p2 });
            }
            return null;
        }
        /// <summary>
        /// Builds lazily: the geometry is only recreated on the first call after it has been
        /// invalidated. While inputs are missing it returns null and tries again on the next call.
        /// </summary>
        public IPreparedGeometry Get2DGeometry()
        {
            if (prepared == null)
            {
                var geometry = CreateGeometry();
                if (geometry != null)
                {
                    prepared = PreparedGeometryFactory.Prepare(geometry);
                }
            }
            return prepared;
        }

        public void Dispose()
        {
            // Detaches from the calculation so the calculation no longer calls into this provider.
            this.pp.Updated -= OnCalcUpdated;
        }
    }
}
