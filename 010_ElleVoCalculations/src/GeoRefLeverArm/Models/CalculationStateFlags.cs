/*
 * Bit flags, bits 0 to 3, marking which inputs were valid: position, heading, pitch-roll and
 * elevation.
 */
using System;

namespace ElleVo.Calculations.GeoRefLeverArm.Models
{
    [Flags]
    public enum CalculationStateFlags
    {
        None = 0,
        Geographic2DValid = 1 << 0,
        HeadingValid = 1 << 1,
        PitchRollValid = 1 << 2,
        ElevationValid = 1 << 3,
    }
}
