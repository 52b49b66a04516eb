/*
 * Rotates geographic coordinates in longitude by one fixed offset, read once from the first
 * operation parameter with its EPSG unit code. Forward and Reverse each check whether the input is
 * Geographic3D; if so they keep its elevation, and otherwise they build a Geographic2D. Latitude
 * is copied unchanged through its decimal degrees in both directions.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.Transforms
{
    public class LongitudeRotation : CoordinateOperationMethod
    {
        /// <summary>
        /// Stored as a Longitude so that the + and - operators of that type apply the rotation.
        /// </summary>
        private Longitude longitudeOffset;

        public LongitudeRotation(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
      : base(epsgCoordOpMethod, coordOperation)
        {
            coord_op_method_code = 9601;

            // Only parameter 0 is read; any further parameters are ignored.
            this.longitudeOffset = Longitude.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
        }

        /// <summary>
        /// Forward adds the rotation and Reverse subtracts it again. Example: 5 degrees with a 2
        /// degree rotation gives 7, and Reverse returns 5. Any input that is not Geographic3D is
        /// handled as Geographic2D.
        /// </summary>
        public override Coordinate Forward(Coordinate value)
        {
            if (value is Geographic3D)
            {
                var inputCoord = value as Geographic3D;

                return new Geographic3D
                {
                    Lat = new Latitude(inputCoord.Lat.DecimalDegrees),
                    Lon = inputCoord.Lon + longitudeOffset,
                    Elevation = inputCoord.Elevation
                };
            }
            else
            {
                var inputCoord = value as Geographic2D;

                return new Geographic2D
                {
                    Lat = new Latitude(inputCoord.Lat.DecimalDegrees),
                    Lon = inputCoord.Lon + longitudeOffset,
                };
            }
        }

        /// <summary>
        /// Mirrors Forward with the offset subtracted, and the same type test decides whether the
        /// elevation is kept.
        /// </summary>
        public override Coordinate Reverse(Coordinate value)
        {
            if (value is Geographic3D)
            {
                var inputCoord = value as Geographic3D;

                return new Geographic3D
                {
                    Lat = new Latitude(inputCoord.Lat.DecimalDegrees),
                    Lon = inputCoord.Lon - longitudeOffset,
                    Elevation = inputCoord.Elevation
                };
            }
            else
            {
                var inputCoord = value as Geographic2D;

                return new Geographic2D
                {
                    Lat = new Latitude(inputCoord.Lat.DecimalDegrees),
                    Lon = inputCoord.Lon - longitudeOffset,
                };
            }
        }
    }
}
