/*
 * Interpolation choice: bilinear or inverse distance weighted, in that order.
 */
namespace ElleVo.Calculations.Geoid.Models
{
    enum InterpolationMethod
    {
        Bilinear,
        InverseDistanceWeighted,
    }
}
