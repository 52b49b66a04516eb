/*
 * Empty abstract base grouping the GeoKeys that hold angular projection parameters.
 */
namespace ElleVo.Gis.GeoTiff
{
    internal abstract class AngularParametersGeoKey : CoordinateOperationParametersGeoKey
    {
    }
}
