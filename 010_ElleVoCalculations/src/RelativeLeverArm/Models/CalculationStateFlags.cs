/*
 * Bit flags, one for each reference input, measured input and the lever arm; setting all seven
 * gives 0x7F.
 */
using System;

namespace ElleVo.Calculations.RelativeLeverArm.Models
{
    [Flags]
    public enum CalculationStateFlags
    {
        None = 0x00,
        ReferenceGeographic2DValid = 0x01,
        ReferenceElevationValid = 0x02,
        ReferenceHeadingValid = 0x04,
        ReferenceAttitudeValid = 0x08,
        MeasuredGeographic2DValid = 0x10,
        MeasuredElevationValid = 0x20,
        LeverArmValid = 0x40
    }
}
