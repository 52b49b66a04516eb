/*
 * Runs the geocentric time-dependent transformation on latitude/longitude pairs. It converts to
 * geocentric on the source ellipsoid, transforms, and converts back on the target ellipsoid.
 * Height is not carried: the 3D point is built from latitude and longitude only, and the height of
 * the result is dropped. Reverse runs the same chain backwards, starting on the target ellipsoid.
 */
using System;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.MatPack;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;
using ElleVo.Geodetics.Conversions;
using Parameter = ElleVo.Geodetics.Parameter;

namespace ElleVo.Geodetics.Transforms
{
    public class TimeDependentPositionVectorTransformationGeog2D : TimeDependentPositionVectorTransformationGeocentric
    {
        /// <summary>
        /// One geographic/geocentric converter per ellipsoid; Forward goes source then target,
        /// Reverse the opposite way.
        /// </summary>
        private readonly GeographicGeocentric sourceGeogToGeocent;
        private readonly GeographicGeocentric targetGeogToGeocent;

        public TimeDependentPositionVectorTransformationGeog2D(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
            : base(epsgCoordOpMethod, coordOperation)
        {
            coord_op_method_code = epsgCoordOpMethod.coord_op_method_code;

            sourceGeogToGeocent = new GeographicGeocentric {  CoordOp = CoordOp, Ellipsoid = CoordOp.SourceEllipsoid };
            targetGeogToGeocent = new GeographicGeocentric { CoordOp = CoordOp, Ellipsoid = CoordOp.TargetEllipsoid };

        }


        public override Coordinate Forward(Coordinate value)
        {
            Geographic2D g2D = value as Geographic2D;

            // Height stays at the Geographic3D default, since a 2D coordinate has none.
            Geographic3D g3D = new Geographic3D { Lat = g2D.Lat, Lon = g2D.Lon };

            Geocentric g3C = sourceGeogToGeocent.Forward(g3D) as Geocentric;

            // Uses the epoch held by the base class, so CurrentEpoch must be set before this call.
            Geocentric transformedGeocentric = base.Forward(g3C) as Geocentric;

            Geographic3D transformedGeographic = targetGeogToGeocent.Reverse(transformedGeocentric) as Geographic3D;

            // Only latitude and longitude of the result are kept.
            return new Geographic2D{ Lat = transformedGeographic.Lat, Lon= transformedGeographic.Lon };
        }

        public override Coordinate Reverse(Coordinate value)
        {
            Geographic2D g2D = value as Geographic2D;

            Geographic3D geoTarget = new Geographic3D { Lat = g2D.Lat, Lon = g2D.Lon };

            // Reverse starts on the target ellipsoid because its input is in the target system.
            Geocentric g3CTarget = targetGeogToGeocent.Forward(geoTarget) as Geocentric;

            Geocentric g3C = base.Reverse(g3CTarget) as Geocentric;

            Geographic3D g3D = sourceGeogToGeocent.Reverse(g3C) as Geographic3D;

            return new Geographic2D { Lat = g3D.Lat, Lon = g3D.Lon };
        }
    }
}
