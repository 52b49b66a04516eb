/*
 * Names the available ways to interpolate tides geographically between station locations.
 */
namespace ElleVo.Surface.Tides.Models
{
    public enum GeographicInterpolationMethod
    {
        UseNearest,
        GaussianBasisFunction,
        MultiQuadricBasis,
        InverseMultiQuadricBasis,
        ThinPlateSplineBasis,
        Shephard
    }
}
