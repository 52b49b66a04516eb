/*
 * Empty abstract base that the angular, linear and scalar parameter GeoKey groups derive from.
 */
namespace ElleVo.Gis.GeoTiff
{
    internal abstract class CoordinateOperationParametersGeoKey : GeoKey
    {
    }
}
