using System;
using NetTopologySuite.Geometries;

namespace ElleVo.Gis.Core
{
    /// <summary>
    /// Reprojects envelopes and geometries coordinate by coordinate (x and y; z is kept).
    /// </summary>
    internal static class GeometryTransform
    {
        /// <summary>
        /// The envelope of the four reprojected corners; a null envelope when the box is null or
        /// a corner cannot be reprojected. A null reprojector returns the box unchanged.
        /// </summary>
        public static Envelope TransformBox(Envelope box, IReprojector reprojector)
        {
            if (box == null || box.IsNull)
                return new Envelope();
            if (reprojector == null)
                return box;

            try
            {
                var corners = reprojector.Reproject(new[]
                {
                    new Coordinate(box.MinX, box.MinY),
                    new Coordinate(box.MinX, box.MaxY),
                    new Coordinate(box.MaxX, box.MinY),
                    new Coordinate(box.MaxX, box.MaxY),
                });
                var result = new Envelope();
                foreach (var corner in corners)
                {
                    if (double.IsNaN(corner.X) || double.IsNaN(corner.Y) || double.IsInfinity(corner.X) || double.IsInfinity(corner.Y))
                        return new Envelope();
                    result.ExpandToInclude(corner);
                }
                return result;
            }
            catch (Exception)
            {
                return new Envelope();
            }
        }

        /// <summary>
        /// A copy of the geometry, built by the factory (so it takes the factory's SRID), with every
        /// coordinate reprojected.
        /// </summary>
        public static Geometry TransformGeometry(Geometry geometry, IReprojector reprojector, GeometryFactory geometryFactory)
        {
            if (geometry == null || reprojector == null)
                return geometry;

            var copy = geometryFactory.CreateGeometry(geometry);
            copy.Apply(new ReprojectFilter(reprojector));
            return copy;
        }

        private sealed class ReprojectFilter : ICoordinateSequenceFilter
        {
            private readonly IReprojector reprojector;

            public ReprojectFilter(IReprojector reprojector)
            {
                this.reprojector = reprojector;
            }

            public void Filter(CoordinateSequence seq, int i)
            {
                var coordinate = reprojector.Reproject(new Coordinate(seq.GetX(i), seq.GetY(i)));
                seq.SetX(i, coordinate.X);
                seq.SetY(i, coordinate.Y);
            }

            public bool Done => false;

            public bool GeometryChanged => true;
        }
    }
}
