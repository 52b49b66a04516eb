/*
 * Applies a coordinate transform to CAD entities by rebuilding each supported shape from
 * transformed points, distances and angles. Create picks the point mapping from the source code.
 * Codes up to 10 are treated as engineering units and use the offset, rotation and scale
 * parameters. Larger codes are reprojected between projected CRSs, and those parameters are
 * ignored. Transform matches the entity's runtime type and returns a new entity. Where the axes
 * are scaled unequally, circles become ellipses and circular arcs become elliptical arcs.
 */
using ElleVo.Common.Cad;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ElleVo.NavViewCore.Cad.Transform
{
    public class EpsgProjectedCadTransform : ICadCoordinateTransform
    {
        private readonly ICoordinateTransform coordinateTransform;

        public static ICadCoordinateTransform Create(
            int sourceCrsId, 
            int targetCrsId, 
            double dx, 
            double dy, 
            double theta,
            double cx = 0.0, 
            double cy = 0.0, 
            double sx = 1.0, 
            double sy = 1.0,
            IGeodesy geodesy = null)
        {
            ICoordinateTransform coordinateTransform;
            // For example, a source of 2 is cast to EngineeringCrsId and combined with the
            // target's unit. A source code of 11 or more goes to the projected reprojector, so dx
            // through sy have no effect.
            if (sourceCrsId <= 10)
            {
                var source = (EngineeringCrsId)sourceCrsId;
                coordinateTransform = EngineeringCrsCoordinateTransform.Create(source, targetCrsId, dx, dy, theta, cx, cy, sx, sy);
            }
            else
            {
                coordinateTransform = ProjectedCrsCoordinateTransform.Create(sourceCrsId, targetCrsId, geodesy);
            }

            return new EpsgProjectedCadTransform(coordinateTransform);
        }

        public static ICadCoordinateTransform CreateEngineering(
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
            // Unlike Create, this skips the target CRS lookup and the unit conversion.
            var coordinateTransform = EngineeringCrsCoordinateTransform.Create(
                sourceCrsId, targetCrsId, dx, dy, theta, cx, cy, sx, sy);

            return new EpsgProjectedCadTransform(coordinateTransform);
        }

        public EpsgProjectedCadTransform(ICoordinateTransform coordinateTransform)
        {
            this.coordinateTransform = coordinateTransform;
        }

        public int SourceCrs => coordinateTransform.SourceCrs;
        public int TargetCrs => coordinateTransform.TargetCrs;

        public AutoCadEntity Transform(AutoCadEntity item)
        {
            // Equal codes return the same instance untouched. No offset, rotation or scale is
            // applied in that case, even for engineering transforms.
            if (SourceCrs == TargetCrs)
            {
                return item;
            }

            switch (item)
            {
                case ArcEntity arc:
                {
                    var tStart = coordinateTransform.TransformCoordinate(arc.StartPoint);
                    var tEnd = coordinateTransform.TransformCoordinate(arc.EndPoint);
                    // With equal scales the arc stays circular, and its radius is scaled by the
                    // mean scale.
                    if (coordinateTransform.HasEqualScale)
                    {
                        var tRadius = coordinateTransform.TransformDistance(arc.Radius);
                        return ArcEntity.Create(tStart.X, tStart.Y, tEnd.X, tEnd.Y, tRadius, arc.Clockwise, arc.IsLargeArc);
                    }

                    // Unequal scales turn the arc into an elliptical arc. The X-scaled radius
                    // becomes the major radius, the Y-scaled one the minor radius, and the
                    // rotation is 0.
                    var tMajorRadius = coordinateTransform.TransformDistanceX(arc.Radius);
                    var tMinorRadius = coordinateTransform.TransformDistanceY(arc.Radius);
                    return EllipticalArc.Create(tStart.X, tStart.Y, tEnd.X, tEnd.Y, tMajorRadius, tMinorRadius, 0.0, arc.Clockwise, arc.IsLargeArc);
                }

                case CircleEntity circle:
                {
                    var tCenter = coordinateTransform.TransformCoordinate(circle.Center);
                    if (coordinateTransform.HasEqualScale)
                    {
                        var tRadius = coordinateTransform.TransformDistance(circle.Radius);
                        return CircleEntity.Create(tCenter.X, tCenter.Y, tRadius);
                    }

                    // Uses the same split as for arcs: the circle becomes an ellipse with rotation
                    // 0 and radii scaled per axis.
                    var tMajorRadius = coordinateTransform.TransformDistanceX(circle.Radius);
                    var tMinorRadius = coordinateTransform.TransformDistanceY(circle.Radius);
                    return EllipseEntity.Create(tCenter.X, tCenter.Y, tMajorRadius, tMinorRadius, 0);
                }

                case EllipseEntity ellipse:
                {
                    var tCenter = coordinateTransform.TransformCoordinate(ellipse.Center);
                    // Scales the radii per axis and adds the transform's angle to the ellipse's
                    // rotation.
                    var tMajorRadius = coordinateTransform.TransformDistanceX(ellipse.MajorRadius);
                    var tMinorRadius = coordinateTransform.TransformDistanceY(ellipse.MinorRadius);
                    var tRotation = coordinateTransform.TransformRotation(ellipse.Rotation);
                    return EllipseEntity.Create(tCenter.X, tCenter.Y, tMajorRadius, tMinorRadius, tRotation);
                }

                case EllipticalArc eArc:
                {
                    var tStart = coordinateTransform.TransformCoordinate(eArc.StartPoint);
                    var tEnd = coordinateTransform.TransformCoordinate(eArc.EndPoint);
                    var tMajorRadius = coordinateTransform.TransformDistanceX(eArc.MajorRadius);
                    var tMinorRadius = coordinateTransform.TransformDistanceY(eArc.MinorRadius);
                    var tRotation = coordinateTransform.TransformRotation(eArc.Rotation);
                    return EllipticalArc.Create(tStart.X, tStart.Y, tEnd.X, tEnd.Y, tMajorRadius, tMinorRadius, tRotation, eArc.Clockwise, eArc.IsLargeArc);
                }

                case LineEntity line:
                {
                    var tStart = coordinateTransform.TransformCoordinate(line.StartPoint);
                    var tEnd = coordinateTransform.TransformCoordinate(line.EndPoint);
                    return LineEntity.Create(tStart.X, tStart.Y, tEnd.X, tEnd.Y);
                }

                case PointEntity point:
                {
                    var transformed = coordinateTransform.TransformCoordinate(point.Origin);
                    return PointEntity.Create(transformed.X, transformed.Y);
                }

                case PolylineEntity polyline:
                {
                    // Maps each node through the TransformCoordinate overload that matches its
                    // node type, and carries Closed over.
                    return new PolylineEntity(polyline.Nodes.Select(coordinateTransform.TransformCoordinate), polyline.Closed);
                }

                case TextEntity text:
                {
                    var tOrigin = coordinateTransform.TransformCoordinate(text.Origin);
                    // Text height follows the X scale only.
                    var tHeight = coordinateTransform.TransformDistanceX(text.Height);
                    var tRotation = coordinateTransform.TransformRotation(text.Rotation);
                    return TextEntity.Create(text.TextString, tOrigin, text.AttachmentPoint, tRotation, tHeight, text.Typeface);
                }

                case PolygonEntity polygon:
                {
                    var exteriorRing = polygon.ExteriorRing.Select(coordinateTransform.TransformCoordinate);
                    // Maps each interior ring and turns it into a list. The lists are then cast so
                    // the outer list holds IList<PolylineNode> elements.
                    var interiorRings = polygon.InteriorRings.Select(interiorRing => interiorRing.Select(coordinateTransform.TransformCoordinate).ToList()).Cast<IList<PolylineNode>>().ToList();
                    return new PolygonEntity(exteriorRing.ToList(), interiorRings);
                }

                default:
                    // Any entity type not matched above throws ArgumentOutOfRangeException.
                    throw new ArgumentOutOfRangeException(nameof(item), item, null);
            }
        }
    }
}
