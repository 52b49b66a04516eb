using ElleVo.Common.Coordinates;
using ElleVo.EPSGModel;
using ElleVo.Geodetics.Conversions;

namespace ElleVo.Geodetics.Transforms
{
    /// <summary>
    /// Position vector transformation in geographic 3D coordinate system (EPSG method 1037).
    /// The ellipsoidal height goes through the geocentric transform and is kept.
    /// </summary>
    public class PositionVectorTransformationGeog3D : PositionVectorTransformation
    {
        private readonly GeographicGeocentric sourceGeogToGeocent;
        private readonly GeographicGeocentric targetGeogToGeocent;

        public PositionVectorTransformationGeog3D(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
            : base(epsgCoordOpMethod, coordOperation)
        {
            // Set after the base constructor runs, so this instance reports the geog3D method
            // code.
            coord_op_method_code = 1037;   // EPSG.DB: Position Vector transformation (geog3D domain)

            // Each side converts on its own ellipsoid; swapping them would put the geocentric step
            // on the wrong figure.
            sourceGeogToGeocent = new GeographicGeocentric { CoordOp = CoordOp, Ellipsoid = CoordOp.SourceEllipsoid };
            targetGeogToGeocent = new GeographicGeocentric { CoordOp = CoordOp, Ellipsoid = CoordOp.TargetEllipsoid };
        }

        public override Coordinate Forward(Coordinate value)
        {
            Geographic3D inGeog3D = value as Geographic3D;

            // Forward goes in three steps: source ellipsoid to geocentric, shift in geocentric
            // space, then back to geographic on the target ellipsoid.
            Geocentric toGeocent = sourceGeogToGeocent.Forward(inGeog3D) as Geocentric;

            Geocentric tranGeocent = base.Forward(toGeocent) as Geocentric;

            return targetGeogToGeocent.Reverse(tranGeocent) as Geographic3D;
        }

        public override Coordinate Reverse(Coordinate value)
        {
            Geographic3D inGeog3D = value as Geographic3D;

            // Reverse mirrors Forward: it enters on the target ellipsoid and leaves on the source
            // one.
            Geocentric toGeocent = targetGeogToGeocent.Forward(inGeog3D) as Geocentric;

            Geocentric tranGeocent = base.Reverse(toGeocent) as Geocentric;

            return sourceGeogToGeocent.Reverse(tranGeocent) as Geographic3D;
        }
    }
}
