/*
 * Converts between 3D geographic coordinates and geocentric coordinates, in either direction.
 */
namespace ElleVo.Common.Coordinates
{
    public interface IGeographic3DToGeocentric
    {
        Geocentric ToGeocentric(Geographic3D value);
        Geographic3D ToGeographic3D(Geocentric value);
    }
}
