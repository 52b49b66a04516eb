/*
 * Empty abstract base grouping the GeoKeys that hold linear projection parameters such as eastings
 * and northings.
 */
namespace ElleVo.Gis.GeoTiff
{
    internal abstract class ProjLinearParametersGeoKey : CoordinateOperationParametersGeoKey
    {
    }
}
