/*
 * Bit flags, bits 0 to 4, marking validity of reference position, reference elevation, geoid
 * model, undulation and calculated height.
 */
using System;

namespace ElleVo.Calculations.Geoid.Models
{
    [Flags]
    public enum CalculationStateFlags
    {
        None = 0,
        ReferenceGeographic2DValid = 1 << 0,
        ReferenceElevationValid = 1 << 1,
        GeoidModelValid = 1 << 2,
        UndulationValid = 1 << 3,
        CalculatedHeightValid = 1 << 4,
    }
}
