/*
 * Converts between 3D and 2D geographic coordinates by copying latitude and longitude into new
 * Latitude and Longitude values built from their decimal degrees, so their values do not change.
 * Forward drops the elevation, and Reverse builds a Geographic3D from a 2D point without setting
 * any elevation.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.Transforms
{
    public class Geographic3DGeographic2D : CoordinateOperationMethod
    {
        public Geographic3DGeographic2D(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
      : base(epsgCoordOpMethod, coordOperation)
        {
            coord_op_method_code = 9659;
        }

        public override Coordinate Forward(Coordinate value)
        {
            Geographic3D inputCoord = value as Geographic3D;

            return new Geographic2D
            {
                Lat = new Latitude(inputCoord.Lat.DecimalDegrees),
                Lon = new Longitude(inputCoord.Lon.DecimalDegrees),
            };
        }

        public override Coordinate Reverse(Coordinate value)
        {
            Geographic2D inputCoord = value as Geographic2D;

            return new Geographic3D
            {
                Lat = new Latitude(inputCoord.Lat.DecimalDegrees),
                Lon = new Longitude(inputCoord.Lon.DecimalDegrees)
            };
        }
    }
}
