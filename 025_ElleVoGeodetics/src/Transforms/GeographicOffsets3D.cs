/*
 * Applies fixed latitude, longitude and height offsets to 3D geographic coordinates. The three
 * offsets are converted from the operation's parameters once in the constructor and kept in
 * fields. Forward adds all three offsets and Reverse subtracts them, so each method undoes the
 * other.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.Transforms
{
    public class GeographicOffsets3D : CoordinateOperationMethod
    {
        protected Latitude latitudeOffset;
        protected Longitude longitudeOffset;
        protected Length heightOffset;

        public GeographicOffsets3D(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
      : base(epsgCoordOpMethod, coordOperation)
        {
            coord_op_method_code = 9660;

            // Parameters are read by position: index 0 is the latitude offset, index 1 the longitude
            // offset and index 2 the height offset. Each is converted using its own EPSG unit code.
            latitudeOffset = Latitude.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
            longitudeOffset = Longitude.FromEpsgUom(ParameterList[1].parameter_value.Value, ParameterList[1].uom_code.Value);
            // A third parameter has to be present here, so this method needs one more parameter
            // than the 2D offset method.
            heightOffset = Length.FromEpsgUom(ParameterList[2].parameter_value.Value, ParameterList[2].uom_code.Value);
        }

        /// <summary>
        /// Example: latitude 45, longitude -75 and elevation 100 m with offsets 0.01, -0.02 and 5 m
        /// give 45.01, -75.02 and 105 m, and Reverse maps that result back to the input.
        /// </summary>
        public override Coordinate Forward(Coordinate value)
        {
            Geographic3D inputCoord = value as Geographic3D;

            return new Geographic3D
            {
                Lat = inputCoord.Lat + latitudeOffset,
                Lon = inputCoord.Lon + longitudeOffset,
                Elevation = inputCoord.Elevation + heightOffset
            };
        }

        public override Coordinate Reverse(Coordinate value)
        {
            Geographic3D inputCoord = value as Geographic3D;

            return new Geographic3D
            {
                Lat = inputCoord.Lat - latitudeOffset,
                Lon = inputCoord.Lon - longitudeOffset,
                Elevation = inputCoord.Elevation - heightOffset
            };
        }
    }
}
