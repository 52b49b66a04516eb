/*
 * Shifts 2D geographic coordinates by a fixed latitude offset and a fixed longitude offset. Both
 * offsets are read once from the operation's parameters when the object is built. Forward adds
 * both offsets and Reverse subtracts them, so Reverse undoes Forward: latitude 10 degrees with a
 * 0.5 degree offset becomes 10.5, and Reverse gives 10 again.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.Transforms
{
    public class GeographicOffsets2D : CoordinateOperationMethod
    {
        protected Latitude latitudeOffset;
        protected Longitude longitudeOffset;

        public GeographicOffsets2D(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
      : base(epsgCoordOpMethod, coordOperation)
        {
            coord_op_method_code = 9619;

            // Parameters are read by position: index 0 is the latitude offset and index 1 the
            // longitude offset, and each is converted with its own EPSG unit code.
            latitudeOffset = Latitude.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);

            longitudeOffset = Longitude.FromEpsgUom(ParameterList[1].parameter_value.Value, ParameterList[1].uom_code.Value);
        }

        public override Coordinate Forward(Coordinate value)
        {
            Geographic2D inputCoord = value as Geographic2D;

            return new Geographic2D
            {
                Lat = inputCoord.Lat + latitudeOffset,
                Lon = inputCoord.Lon + longitudeOffset,
            };
        }

        public override Coordinate Reverse(Coordinate value)
        {
            Geographic2D inputCoord = value as Geographic2D;

            return new Geographic2D
            {
                Lat = inputCoord.Lat - latitudeOffset,
                Lon = inputCoord.Lon - longitudeOffset
            };
        }
    }
}
