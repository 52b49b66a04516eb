/*
 * Maps coordinates between two projected CRSs. Each point is turned into a coordinate of the
 * source system, reprojected, and its projected X and Y are read back. Create resolves both CRS
 * codes in the geodesy's projected systems. The constructor builds one reprojector that every
 * point call reuses. Distances are converted only by the ratio of the two units, and rotations
 * pass through unchanged.
 */
using ElleVo.Common.Cad;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Models;
using System.Windows;
using System;
using System.Linq;

namespace ElleVo.NavViewCore.Cad.Transform
{
    public class ProjectedCrsCoordinateTransform : ICoordinateTransform
    { 
        private readonly IProjectedCrs sourceCrs;
        private readonly IProjectedCrs targetCrs;
        private readonly IReprojector coordinateTransformation;

        public static ProjectedCrsCoordinateTransform Create(int sourceCrsId, int targetCrsId, IGeodesy geodesy = null)
        {
            // Falls back to Geodesy.Instance. The original argument, possibly null, is passed to
            // the constructor, which applies the same fallback.
            var gd = geodesy ?? Geodesy.Instance;
            var source = gd.ProjectedSystems.FirstOrDefault(i => i.CrsCode == sourceCrsId);
            if (source is null)
            {
                throw new ArgumentException($@"Source CRS {sourceCrsId} is not defined in the project.");
            }

            // An unknown source or target code throws ArgumentException.
            var target = gd.ProjectedSystems.FirstOrDefault(i => i.CrsCode == targetCrsId);
            if (target is null)
            {
                throw new ArgumentException($@"Source CRS {targetCrsId} is not defined in the project.");
            }

            return new ProjectedCrsCoordinateTransform(source, target, geodesy);
        }

        private ProjectedCrsCoordinateTransform(IProjectedCrs sourceCrs, IProjectedCrs targetCrs, IGeodesy geodesy = null)
        {
            this.sourceCrs = sourceCrs;
            this.targetCrs = targetCrs;

            // Builds the reprojector once here, so each point call only runs Reproject.
            coordinateTransformation = ReprojectorFactory.CreateFromCrs(sourceCrs, targetCrs, geodesy ?? Geodesy.Instance);
        }

        public int SourceCrs => sourceCrs.CrsCode;
        public int TargetCrs => targetCrs.CrsCode;

        public Point TransformCoordinate(Point source)
        {
            // Fixes the height at 0 and stamps the coordinate with the source code before
            // reprojecting it.
            var sourceCoordinate = sourceCrs.ToCoordinate(source.X, source.Y, 0.0);
            sourceCoordinate.CrsCode = sourceCrs.CrsCode;
            var reprojected = coordinateTransformation.Reproject(sourceCoordinate);
            // If the result is not a Projected2D, the as cast yields null and the next line throws
            // NullReferenceException.
            var transformed = reprojected as Projected2D;
            return new Point(transformed.GetXValue(), transformed.GetYValue());
        }

        public PolylineNodeR TransformCoordinate(PolylineNodeR source)
        {
            var sourceCoordinate = sourceCrs.ToCoordinate(source.X, source.Y, 0.0);
            sourceCoordinate.CrsCode = sourceCrs.CrsCode;
            var reprojected = coordinateTransformation.Reproject(sourceCoordinate);
            var transformed = reprojected as Projected2D;
            // Copies the bulge; the radius gets only the unit ratio from TransformDistance.
            return new PolylineNodeR
            {
                X = transformed.GetXValue(),
                Y = transformed.GetYValue(),
                Bulge = source.Bulge,
                Radius = TransformDistance(source.Radius)
            };
        }

        public PolylineNode TransformCoordinate(PolylineNode source)
        {
            var sourceCoordinate = sourceCrs.ToCoordinate(source.X, source.Y, 0.0);
            sourceCoordinate.CrsCode = sourceCrs.CrsCode;
            var reprojected = coordinateTransformation.Reproject(sourceCoordinate);
            var transformed = reprojected as Projected2D;
            return new PolylineNode
            {
                X = transformed.GetXValue(),
                Y = transformed.GetYValue(),
                Bulge = source.Bulge,
            };
        }

        /// <summary>
        /// Always true, so EpsgProjectedCadTransform keeps circles and arcs circular after
        /// reprojection.
        /// </summary>
        public bool HasEqualScale => true;

        public double TransformDistance(double source)
        {
            // Returns the input unchanged when both units share a code, or when the distance is
            // within 0.0000001 of zero.
            if (sourceCrs.UoM.Code == targetCrs.UoM.Code || source.EQ(0.0, 0.0000001))
            {
                return source;
            }

            // Example: a source FactorB/FactorC of 0.3048 against a target ratio of 1 turns 10
            // into 3.048.
            return source * (sourceCrs.UoM.FactorB / sourceCrs.UoM.FactorC) / (targetCrs.UoM.FactorB / targetCrs.UoM.FactorC);
        }

        public double TransformDistanceX(double source)
        {
            // Both axes use the same unit ratio, matching HasEqualScale.
            return TransformDistance(source);
        }

        public double TransformDistanceY(double source)
        {
            return TransformDistance(source);
        }

        public double TransformRotation(double radians)
        {
            // Grid north is not taken into account here but the effect will be minor
            return radians;
        }
    }
}
