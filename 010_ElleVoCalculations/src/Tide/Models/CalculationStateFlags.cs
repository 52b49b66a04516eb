/*
 * Bit flags; AllInputsGood equals DraftValid | CogElevationValid, that is 0x02 | 0x04 = 0x06.
 */
using System;

namespace ElleVo.Calculations.Tide.Models
{
    [Flags]
    public enum CalculationStateFlags
    {
        None = 0x00,
        DraftValid = 0x02,
        CogElevationValid = 0x04,
        AllInputsGood = 0x06
    }
}
