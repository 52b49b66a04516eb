/*
 * Bit flags, one per input kind; each member is a separate bit, so a CalculationState can mark any
 * mix of usable inputs, and None means none were usable.
 */
using System;

namespace ElleVo.Calculations.PredictedPosition.Models;

[Flags]
internal enum CalculationStateFlags
{
    None                       = 0,
    Geographic2DValid          = 0b0000000001,
    LinearVelocityValid        = 0b0000000010,
    LinearAccelerationValid    = 0b0000000100,
    HeadingValid               = 0b0000001000,
    AngularVelocityValid       = 0b0000010000,
    AngularAccelerationValid   = 0b0000100000,
}
