/*
 * Applies the geocentric time-dependent frame rotation to latitude, longitude and height. Each
 * point is converted to geocentric coordinates on one ellipsoid, run through the parent's
 * transform, and converted back on the other ellipsoid, so heights carry through. Forward uses
 * converters cached in the constructor, while Reverse builds equivalent converters on every call.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Geodetics.Conversions;
using System;
using System.Linq;

namespace ElleVo.Geodetics.Transforms
{
    /// <summary>
    /// Implementation of 1058 - Time-dependent Coordinate Frame Rotation (geog3D domain)
    /// Based on the geocentric equivalent with conversions of the points wrapping the parent
    /// </summary>
    public class TimeDependentCoordinateFrameRotationGeog3D : TimeDependentCoordinateFrameRotation
    {
        private readonly GeographicGeocentric sourceGeogToGeocent;
        private readonly GeographicGeocentric targetGeogToGeocent;

        public TimeDependentCoordinateFrameRotationGeog3D(EPSGModel.epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
            : base(epsgCoordOpMethod, coordOperation)
        {
            // Method code is taken from the database record; this class has only the database
            // constructor.
            coord_op_method_code = epsgCoordOpMethod.coord_op_method_code;
            // Both converters share CoordOp and differ only in ellipsoid: source for leaving the
            // source side, target for arriving on the target side.
            sourceGeogToGeocent = new GeographicGeocentric() { CoordOp = CoordOp, Ellipsoid = CoordOp.SourceEllipsoid };
            targetGeogToGeocent = new GeographicGeocentric() { CoordOp = CoordOp, Ellipsoid = CoordOp.TargetEllipsoid };
        }

        #region Section for point conversions

        public override Coordinate Forward(Coordinate value)
        {
            Geographic3D pt = value as Geographic3D;

            Geocentric res1 = sourceGeogToGeocent.Forward(pt) as Geocentric;
            Geocentric tmpRes = base.Forward(res1) as Geocentric;

            // Result is expressed on the target ellipsoid.
            return targetGeogToGeocent.Reverse(tmpRes) as Geographic3D;
        }


        public override Coordinate Reverse(Coordinate value)
        {
            // Reverse creates new converters with the same settings as the cached fields: target
            // ellipsoid before the base reverse, source ellipsoid after it.
            Geographic3D pt = value as Geographic3D;

            // geog3D to geocent
            Geocentric res1 = new GeographicGeocentric() { CoordOp = CoordOp, Ellipsoid = CoordOp.TargetEllipsoid }.Forward(pt) as Geocentric;

            // 1056 reverse
            Geocentric tmpRes = base.Reverse(res1) as Geocentric;

            // geocent to geog3D
            return new GeographicGeocentric() { CoordOp = CoordOp, Ellipsoid = CoordOp.SourceEllipsoid }.Reverse(tmpRes) as Geographic3D;
        }


        #endregion Section for point conversions
    }
}
