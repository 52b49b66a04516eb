/*
 * Reprojects NetTopologySuite geometries between two horizontal coordinate systems registered with
 * the Geodesy instance. Create looks up both codes and builds a reprojector. Transform(Geometry)
 * copies the geometry and applies this object as a coordinate filter. That filter calls Filter for
 * each vertex, which in turn reprojects through Transform(Coordinate, Coordinate).
 */
using System;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Geodetics;
using NetTopologySuite.Geometries;
using Coordinate = NetTopologySuite.Geometries.Coordinate;

namespace ElleVo.WatchRegions.Models
{
    class EpsgCoordinateTransform : ICoordinateSequenceFilter
    {
        private readonly IReprojector coordinateTransformation;

        /// <summary>
        /// Takes the first registered system with each code and throws ArgumentException naming the
        /// code when either is missing, so a bad pair fails here rather than during reprojection.
        /// </summary>
        public static EpsgCoordinateTransform Create(int sourceCrsId, int targetCrsId)
        {
            var sourceCrs = Geodesy.Instance.HorizontalSystems.FirstOrDefault(i => i.CrsCode == sourceCrsId);
            if (sourceCrs == null)
            {
                throw new ArgumentException($"Source CRS {sourceCrsId} is not defined in the project.");
            }

            var targetCrs = Geodesy.Instance.HorizontalSystems.FirstOrDefault(i => i.CrsCode == targetCrsId);
            if (targetCrs == null)
            {
                throw new ArgumentException($"Target CRS {targetCrsId} is not defined in the project.");
            }

            return new EpsgCoordinateTransform(sourceCrs, targetCrs);
        }

        public IHorizontalCrs SourceCrs { get; }

        public IHorizontalCrs TargetCrs { get; }

        private EpsgCoordinateTransform(IHorizontalCrs sourceCrs, IHorizontalCrs targetCrs)
        {
            SourceCrs = sourceCrs;
            TargetCrs = targetCrs;
            // Reproject to the target CRS.
            coordinateTransformation = ReprojectorFactory.CreateFromCrs(sourceCrs, targetCrs, Geodesy.Instance);
        }

        /// <summary>
        /// Done false makes Apply visit every vertex. GeometryChanged true tells NetTopologySuite
        /// to recompute cached data such as the envelope afterwards.
        /// </summary>
        public bool Done => false;

        public bool GeometryChanged => true;
        public void Filter(CoordinateSequence seq, int i)
        {
            // Only X and Y are read and written back, so any Z stored in the sequence is left
            // untouched, even for a geocentric target.
            var transform = Transform(new Coordinate(seq.GetOrdinate(i, Ordinate.X), seq.GetOrdinate(i, Ordinate.Y)), new Coordinate());
            seq.SetOrdinate(i, Ordinate.X, transform.X);
            seq.SetOrdinate(i, Ordinate.Y, transform.Y);
        }

        public Coordinate Transform(Coordinate src, Coordinate dest)
        {
            Common.Coordinates.Coordinate preTranform = SourceCrs.ToCoordinate(src.X, src.Y, src.Z);
            preTranform.CrsCode = SourceCrs.CrsCode;
            var transformed = coordinateTransformation.Reproject(preTranform);

            // The target kind decides which result type is read, and only the geocentric branch
            // fills Z. If no branch matches, dest is returned with the values it came in with.
            if (TargetCrs.IsProjcted2D)
            {
                var projcted = transformed as Projected2D;
                dest.X = projcted.GetXValue();
                dest.Y = projcted.GetYValue();
            }
            else if (TargetCrs.IsGeographic2D)
            {
                var geog = transformed as Geographic2D;
                dest.X = geog.GetXValue();
                dest.Y = geog.GetYValue();
            }
            else if (TargetCrs.IsGeocentric)
            {
                var geocentric = transformed as Geocentric;
                dest.X = geocentric.GetXValue();
                dest.Y = geocentric.GetYValue();
                dest.Z = geocentric.GetZValue();
            }
            return dest;
        }

        public Geometry Transform(Geometry g)
        {
            // With equal codes the input instance itself is returned, not a copy. Otherwise only
            // the copy is changed, so the caller's geometry keeps its coordinates.
            if (SourceCrs.CrsCode == TargetCrs.CrsCode)
            {
                return g;
            }

            Geometry geometryTransformed = g.Copy();
            geometryTransformed.Apply(this);
            return geometryTransformed;
        }
    }
}
