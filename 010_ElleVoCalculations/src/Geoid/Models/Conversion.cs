/*
 * Direction of a height conversion: ellipsoidal to orthometric, or back.
 */
namespace ElleVo.Calculations.Geoid.Models
{
    enum Conversion
    {
        EllipsoidalToOrthometric,
        OrthometricToEllipsoidal,
    }
}
