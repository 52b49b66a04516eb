/*
 * Bit flags recording which inputs of a DTM elevation update were valid; values start at bit 1.
 */
using System;

namespace ElleVo.Calculations.DtmElevationCalculation.Models
{
    [Flags]
    public enum CalculationStateFlags
    {
        None = 0,
        Geographic2DValid = 1 << 1,
        SeabedElevationValid = 1 << 2,
        AltitudeValid = 1 << 3,
    }
}
