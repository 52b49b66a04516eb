/*
 * Empty abstract base grouping the scale-factor GeoKeys, ProjScaleAtCenter and
 * ProjScaleAtNatOrigin.
 */
namespace ElleVo.Gis.GeoTiff
{
    internal abstract class ProjScalarParameters : CoordinateOperationParametersGeoKey
    {
    }
}
