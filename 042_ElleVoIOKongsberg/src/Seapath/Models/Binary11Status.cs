/*
 * Bit flags in a ushort status word. Horizontal position and velocity, heave and vertical
 * velocity, roll and pitch, and heading each use two bits: one for reduced performance and the
 * next for invalid data.
 */
using System;

namespace ElleVo.IO.Kongsberg.Seapath.Models
{
    [Flags]
    internal enum Binary11Status : ushort
    {
        ReducedHorizontalPositionAndVelocityPerformance = 1 << 0,
        InvalidHorizontalPositionAndVelocityData = 1 << 1,
        ReducedHeaveAndVerticalVelocityPerformance = 1 << 2,
        InvalidHeaveAndVerticalVelocityData = 1 << 3,
        ReducedRollAndPitchPerformance = 1 << 4,
        InvalidRollAndPitchData = 1 << 5,
        ReducedHeadingPerformance = 1 << 6,
        InvalidHeadingData = 1 << 7,
    }

}
