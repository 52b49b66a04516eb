/*
 * Converts the degree values to Angle, runs the Angle overload of RotatePitchRoll, and turns both
 * results back into decimal degrees for callers that work in plain doubles.
 */
using ElleVo.Common.Units;

namespace ElleVo.Common.Helpers;

public static partial class PitchRollRotator
{
    /// <summary>
    /// The same rotation with all angles in decimal degrees.
    /// </summary>
    public static void RotatePitchRoll(double pitchDegrees, double rollDegrees, double headingDegrees, out double rotatedPitchDegrees, out double rotatedRollDegrees)
    {
        RotatePitchRoll(Angle.FromDegrees(pitchDegrees), Angle.FromDegrees(rollDegrees), Angle.FromDegrees(headingDegrees), out Angle pitch, out Angle roll);
        rotatedPitchDegrees = pitch.DecimalDegrees;
        rotatedRollDegrees = roll.DecimalDegrees;
    }
}
