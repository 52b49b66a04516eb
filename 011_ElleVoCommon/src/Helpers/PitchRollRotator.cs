using System;

using ElleVo.Common.Units;

namespace ElleVo.Common.Helpers;

/// <summary>
/// Pitch and roll seen from a frame turned about the vertical axis: a sensor mounted with a
/// heading offset from the vessel sees the vessel's tilt split differently between its own pitch
/// and roll.
/// </summary>
public static partial class PitchRollRotator
{
    /// <summary>
    /// The pitch and roll, in a frame turned by heading about the vertical (z, down) axis, of a
    /// tilt given as pitch and roll in the unturned frame. Uses the aerospace (z-y-x) convention:
    /// pitch bow up and roll starboard down positive. With the attitude R = Ry(pitch)·Rx(roll) of
    /// the unturned frame, the turned frame's attitude is R·Rz(heading), whose pitch and roll are
    /// read back from its third row. A heading of zero returns the tilt unchanged; a heading of
    /// 90° turns a roll r into a pitch of -r.
    /// </summary>
    public static void RotatePitchRoll(Angle pitch, Angle roll, Angle heading, out Angle rotatedPitch, out Angle rotatedRoll)
    {
        double sp = Math.Sin(pitch.Radians), cp = Math.Cos(pitch.Radians);
        double sr = Math.Sin(roll.Radians), cr = Math.Cos(roll.Radians);
        double sh = Math.Sin(heading.Radians), ch = Math.Cos(heading.Radians);

        // Third row of Ry(pitch)·Rx(roll) is (-sp, cp·sr, cp·cr); times Rz(heading):
        double r20 = -sp * ch + cp * sr * sh;
        double r21 = sp * sh + cp * sr * ch;
        double r22 = cp * cr;

        rotatedPitch = Angle.FromRadians(Math.Asin(Math.Max(-1.0, Math.Min(1.0, -r20))));
        rotatedRoll = Angle.FromRadians(Math.Atan2(r21, r22));
    }
}
