using System;
using ElleVo.Common.Units;
using ElleVo.WatchRegions.Models;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Prepared;

namespace ElleVo.WatchRegions.Tests
{
    /// <summary>
    /// Geometry in the working grid for the tests: a fixed shape for a region, or a circle of the
    /// given radius around each position fed, as ObservationGeometryProvider makes of a projected
    /// position. The program's providers project through Geodesy.Instance's working CRS, which
    /// needs the EPSG database; a stand-in CRS cannot load under Mono either, because
    /// IGeographic2DCrs names WPF's Matrix3D (PresentationCore) in its signatures.
    /// </summary>
    internal class FedGeometry : IGeometryProvider
    {
        private readonly Length radius;
        private IPreparedGeometry prepared;

        public FedGeometry(Geometry shape)
        {
            prepared = PreparedGeometryFactory.Prepare(shape);
        }

        public FedGeometry(Length radius)
        {
            this.radius = radius;
        }

        public static FedGeometry Square(double minEasting, double minNorthing, double side) =>
            new FedGeometry(new Polygon(new LinearRing(new[]
            {
                new Coordinate(minEasting, minNorthing),
                new Coordinate(minEasting + side, minNorthing),
                new Coordinate(minEasting + side, minNorthing + side),
                new Coordinate(minEasting, minNorthing + side),
                new Coordinate(minEasting, minNorthing),
            })));

        public void Feed(double easting, double northing, DateTime utcTime)
        {
            prepared = PreparedGeometryFactory.Prepare(new Point(easting, northing).Buffer(radius.Projected2DValue));
            LatestUpdate = utcTime;
            GeometryUpdated?.Invoke(this, EventArgs.Empty);
        }

        public IPreparedGeometry Get2DGeometry() => prepared;

        public DateTime LatestUpdate { get; private set; }

        public event EventHandler<EventArgs> GeometryUpdated;

        public void Dispose()
        {
        }
    }
}
