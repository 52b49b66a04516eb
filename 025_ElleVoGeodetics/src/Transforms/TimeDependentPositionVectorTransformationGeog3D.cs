/*
 * Runs the geocentric time-dependent transformation on latitude, longitude and height. Forward
 * converts on the source ellipsoid, applies the base geocentric step, and converts back on the
 * target ellipsoid. Reverse goes from the target ellipsoid through the base reverse step to the
 * source ellipsoid. Height is carried through both paths.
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
    public class TimeDependentPositionVectorTransformationGeog3D : TimeDependentPositionVectorTransformationGeocentric
    {
        /// <summary>
        /// Converters for the source and target ellipsoids, built once in the constructor.
        /// </summary>
        private readonly GeographicGeocentric sourceGeogToGeocent;
        private readonly GeographicGeocentric targetGeogToGeocent;

        public TimeDependentPositionVectorTransformationGeog3D(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
            : base(epsgCoordOpMethod, coordOperation)
        {
            coord_op_method_code = epsgCoordOpMethod.coord_op_method_code;

            sourceGeogToGeocent = new GeographicGeocentric { CoordOp = CoordOp, Ellipsoid = CoordOp.SourceEllipsoid };
            targetGeogToGeocent = new GeographicGeocentric { CoordOp = CoordOp, Ellipsoid = CoordOp.TargetEllipsoid };

        }


        public override Coordinate Forward(Coordinate value)
        {
            Geographic3D g3D = value as Geographic3D;

            Geocentric g3C = sourceGeogToGeocent.Forward(g3D) as Geocentric;

            // The result depends on the base CurrentEpoch at the time of the call.
            Geocentric transformedGeocentric = base.Forward(g3C) as Geocentric;

            Geographic3D transformedGeographic = targetGeogToGeocent.Reverse(transformedGeocentric) as Geographic3D;

            return transformedGeographic;
        }

        public override Coordinate Reverse(Coordinate value)
        {
            Geographic3D g3D = value as Geographic3D;
            // Builds a target-ellipsoid converter on each call, set up the same way as
            // targetGeogToGeocent.
            GeographicGeocentric targetGeocent = new GeographicGeocentric { CoordOp = this.CoordOp, Ellipsoid = this.CoordOp.TargetEllipsoid };

            Geocentric g3CTarget = targetGeocent.Forward(g3D) as Geocentric;
            Geocentric g3C = base.Reverse(g3CTarget) as Geocentric;

            // Converts back to geographic on the source ellipsoid, completing the inverse chain.
            GeographicGeocentric geocent = new GeographicGeocentric { CoordOp = this.CoordOp, Ellipsoid = this.CoordOp.SourceEllipsoid };

            return geocent.Reverse(g3C) as Geographic3D;
        }
    }
}
