using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;
using ElleVo.Geodetics.Conversions;

namespace ElleVo.Geodetics.Transforms
{
    /// <summary>
    /// Position vector transformation in geographic 2D coordinate system (EPSG method 9606).
    /// Internally converts to geocentric on the source ellipsoid, applies the geocentric position
    /// vector transform and converts back on the target ellipsoid.
    /// </summary>
    public class PositionVectorTransformationGeog2D : PositionVectorTransformation
    {
        private readonly GeographicGeocentric sourceGeogToGeocent;
        private readonly GeographicGeocentric targetGeogToGeocent;

        public PositionVectorTransformationGeog2D(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
            : base(epsgCoordOpMethod, coordOperation)
        {
            coord_op_method_code = 9606;   // EPSG.DB: Position Vector transformation (geog2D domain)

            sourceGeogToGeocent = new GeographicGeocentric { CoordOp = CoordOp, Ellipsoid = CoordOp.SourceEllipsoid };
            targetGeogToGeocent = new GeographicGeocentric { CoordOp = CoordOp, Ellipsoid = CoordOp.TargetEllipsoid };
        }

        public override Coordinate Forward(Coordinate value)
        {
            // The 2D point is taken to lie on the source ellipsoid; the height produced on the
            // target side is dropped.
            Geographic3D inGeog3D = new Geographic3D(value as Geographic2D, Length.Empty);

            Geocentric toGeocent = sourceGeogToGeocent.Forward(inGeog3D) as Geocentric;

            Geocentric tranGeocent = base.Forward(toGeocent) as Geocentric;

            Geographic3D toGeog3D = targetGeogToGeocent.Reverse(tranGeocent) as Geographic3D;

            return new Geographic2D { Lat = toGeog3D.Lat, Lon = toGeog3D.Lon };
        }

        public override Coordinate Reverse(Coordinate value)
        {
            Geographic3D inGeog3D = new Geographic3D(value as Geographic2D, Length.Empty);

            Geocentric toGeocent = targetGeogToGeocent.Forward(inGeog3D) as Geocentric;

            Geocentric tranGeocent = base.Reverse(toGeocent) as Geocentric;

            Geographic3D toGeog3D = sourceGeogToGeocent.Reverse(tranGeocent) as Geographic3D;

            return new Geographic2D { Lat = toGeog3D.Lat, Lon = toGeog3D.Lon };
        }
    }
}
