/*
 * Bit flags for interpolated body inputs. AllPositionStatusGood combines 2|4|8|16|64 = 94, and
 * AllStatusGood adds Usbl to give 126.
 */
using System;

namespace ElleVo.Calculations.Models
{
    [Flags]
    public enum InterpolatedBodyCalcStatus
    {
        Unknown = 1,
        Geographic2D = 2,
        Elevation = 4,
        Heading = 8,
        PitchRoll = 16,
        Usbl = 32,
        VelocityHorizontal = 64,
        AllPositionStatusGood = Geographic2D | Elevation | Heading | PitchRoll | VelocityHorizontal,
        AllStatusGood = AllPositionStatusGood | Usbl
    }
}
