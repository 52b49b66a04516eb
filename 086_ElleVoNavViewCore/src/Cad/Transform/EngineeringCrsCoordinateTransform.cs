/*
 * Transforms local engineering coordinates as a fixed planar move: a shift around a center, a
 * rotation, per-axis scaling and then an offset. All of this is delegated to one
 * EngineeringPositionTransformation built per instance. One Create overload looks up the target
 * projected CRS and folds a unit conversion into the scales. Another derives a uniform scale from
 * two length units, and the third passes the parameters through unchanged. Points and polyline
 * nodes go through the same Forward call, while distances and rotations use the stored scales and
 * angle directly.
 */
using ElleVo.Common.Cad;
using ElleVo.Common.Extensions;
using ElleVo.Common.Reports;
using ElleVo.Common.Units;
using MathNet.Numerics;
using System.Windows;
using System;
using System.Linq;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Models;

namespace ElleVo.NavViewCore.Cad.Transform
{
    public class EngineeringCrsCoordinateTransform : ICoordinateTransform
    {
        private readonly EngineeringPositionTransformation transform;

        public static EngineeringCrsCoordinateTransform Create(EngineeringCrsId source, int targetCrsId, double dx, double dy, double theta,
            double cx = 0.0, double cy = 0.0, double sx = 1.0, double sy = 1.0, IGeodesy geodesy = null)
        {
            // Uses the supplied geodesy when one is given, otherwise the shared Geodesy.Instance.
            // An unknown target code throws ArgumentException.
            var crs = (geodesy ?? Geodesy.Instance).ProjectedSystems.FirstOrDefault(i => i.CrsCode == targetCrsId);
            if (crs is null)
            {
                throw new ArgumentException($@"Source CRS {targetCrsId} is not defined in the project.");
            }

            Unit sourceUoM;
            switch (source)
            {
                case EngineeringCrsId.Metre: sourceUoM = LengthUnits.GetUnit(LengthUnit.Metre); break;
                case EngineeringCrsId.Millimetre: sourceUoM = LengthUnits.GetUnit(LengthUnit.Millimetre); break;
                case EngineeringCrsId.Centimetre: sourceUoM = LengthUnits.GetUnit(LengthUnit.Centimetre); break;
                case EngineeringCrsId.Foot: sourceUoM = LengthUnits.GetUnit(LengthUnit.Foot); break;
                case EngineeringCrsId.UsSurveyFoot: sourceUoM = LengthUnits.GetUnit(LengthUnit.UsSurveyFoot); break;
                case EngineeringCrsId.Inches: sourceUoM = LengthUnits.GetUnit(LengthUnit.Inch); break;
                // Any other engineering id takes the target's own unit, which makes the factor
                // below exactly 1.0.
                default: sourceUoM = crs.UoM; break;
            }

            // The factor is the ratio of the two units' FactorB/FactorC values. For example, a
            // source ratio of 0.001 against a target ratio of 1 gives 0.001, so sx = 2 becomes
            // 0.002.
            var factor = sourceUoM.Code == crs.UoM.Code ?
                1.0 : 
                sourceUoM.FactorB / sourceUoM.FactorC / (crs.UoM.FactorB / crs.UoM.FactorC);

            sx *= factor;
            sy *= factor;

            return new EngineeringCrsCoordinateTransform(source, targetCrsId, dx, dy, theta, cx, cy, sx, sy);
        }

        public static EngineeringCrsCoordinateTransform Create(LengthUnit source, LengthUnit target, double dx = 0, double dy = 0, double theta = 0,
            double cx = 0, double cy = 0)
        {
            var sourceUoM = LengthUnits.GetUnit(source);
            var targetUoM = LengthUnits.GetUnit(target);
            var factor = Unit.ConvertUnit(1.0, sourceUoM, targetUoM);
            // Applies the same factor to both axes, so the result always has equal scale. The two
            // enum values are stored as the CRS ids.
            return new EngineeringCrsCoordinateTransform((int)source, (int)target, dx, dy, theta, cx, cy, factor, factor);
        }

        public static EngineeringCrsCoordinateTransform Create(
            int sourceCrsId, 
            int targetCrsId, 
            double dx, 
            double dy, 
            double theta,
            double cx = 0.0, 
            double cy = 0.0, 
            double sx = 1.0, 
            double sy = 1.0)
        {
            // Does no lookup and no unit conversion: the scales are used as given.
            return new EngineeringCrsCoordinateTransform(sourceCrsId, targetCrsId, dx, dy, theta, cx, cy, sx, sy);
        }

        private EngineeringCrsCoordinateTransform(EngineeringCrsId source, int targetCrsId, double dx, double dy, double theta,
            double cx = 0.0, double cy = 0.0, double sx = 1.0, double sy = 1.0)
        {
            // Stores the engineering id as its integer value.
            SourceCrs = (int) source;
            TargetCrs = targetCrsId;
            transform = new EngineeringPositionTransformation(dx, dy, theta, cx, cy, sx, sy);
        }

        private EngineeringCrsCoordinateTransform(int sourceCrsId, int targetCrsId, double dx, double dy, double theta,
            double cx = 0.0, double cy = 0.0, double sx = 1.0, double sy = 1.0)
        {
            SourceCrs = sourceCrsId;
            TargetCrs = targetCrsId;
            transform = new EngineeringPositionTransformation(dx, dy, theta, cx, cy, sx, sy);
        }

        public int SourceCrs { get; }
        public int TargetCrs { get; }

        public Point TransformCoordinate(Point source)
        {
            transform.Forward(source.X, source.Y, out var targetX, out var targetY);
            return new Point(targetX, targetY);
        }

        public PolylineNodeR TransformCoordinate(PolylineNodeR source)
        {
            transform.Forward(source.X, source.Y, out var targetX, out var targetY);
            // Copies the bulge unchanged and scales the radius by the mean of the two axis scales
            // through TransformDistance.
            return new PolylineNodeR
            {
                X = targetX,
                Y = targetY,
                Bulge = source.Bulge,
                Radius = TransformDistance(source.Radius)
            };
        }

        public PolylineNode TransformCoordinate(PolylineNode source)
        {
            transform.Forward(source.X, source.Y, out var targetX, out var targetY);
            return new PolylineNode
            {
                X = targetX,
                Y = targetY,
                Bulge = source.Bulge
            };
        }

        public bool HasEqualScale => transform.HasEqualScale;

        public double TransformDistance(double source)
        {
            // Multiplies by the mean of both axis scales, so Mx = 2 and My = 4 turn a distance of
            // 10 into 30. Zero stays exactly zero.
            return source == 0.0 ? 0.0 : (transform.Mx + transform.My) / 2.0 * source;
        }

        public double TransformDistanceX(double source)
        {
            return transform.Mx * source;
        }

        public double TransformDistanceY(double source)
        {
            return transform.My * source;
        }

        public double TransformRotation(double radians)
        {
            // Adds the transform's rotation angle, which is in radians because it is passed to
            // Math.Cos and Math.Sin.
            return radians + transform.Theta;
        }
    }
}
