/*
 * Bit flags marking which of three trigger inputs are valid.
 */
using System;

namespace ElleVo.Calculations.Trigger
{
    [Flags]
    public enum CalculationStateFlags
    {
        None = 0,
        Geographic2DValid = 0x01,
        LinearVelocityValid = 0x02,
        LinearAccelerationValid = 0x04
    }
}
