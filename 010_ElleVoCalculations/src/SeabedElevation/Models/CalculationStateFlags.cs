/*
 * Bit flags, one for each input or result; setting all seven gives 0x7F, and None means no flag is
 * set.
 */
using System;

namespace ElleVo.Calculations.SeabedElevation.Models
{
    [Flags]
    public enum CalculationStateFlags
    {
        None = 0x00,
        AltitudeDataValid = 0x01,
        Geographic2DValid = 0x02,
        ElevationValid = 0x04,
        HeadingValid = 0x08,
        AttitudeValid = 0x10,
        SeabedElevationValid = 0x20,
        SeabedGeographic2DValid = 0x40
    }
}
