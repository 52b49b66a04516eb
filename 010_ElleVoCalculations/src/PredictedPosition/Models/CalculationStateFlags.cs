/*
 * The same six one-bit input flags written in hex; they are combined with bitwise OR and tested
 * with HasFlag.
 */
using System;

namespace ElleVo.Calculations.PredictedPosition.Models
{
    [Flags]
    public enum CalculationStateFlags
    {
        None = 0x00,
        Geographic2DValid = 0x01,
        LinearVelocityValid = 0x02,
        LinearAccelerationValid = 0x04,
        HeadingValid = 0x08,
        AngularVelocityValid = 0x10,
        AngularAccelerationValid = 0x20
    }
}
