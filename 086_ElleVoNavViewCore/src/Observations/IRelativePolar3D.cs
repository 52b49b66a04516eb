/*
 * Relative position in polar form: slope distance, vertical angle and horizontal angle, each
 * paired with its accuracy.
 */
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations
{
    public interface IRelativePolar3D
    {
        Length SlopeDistance { get; }
        Length SlopeDistanceAccuracy { get; }
        Angle VerticalAngle { get; }
        Angle VerticalAngleAccuracy { get; }
        Angle HorizontalAngle { get; }
        Angle HorizontalAngleAccuracy { get; }
    }
}
