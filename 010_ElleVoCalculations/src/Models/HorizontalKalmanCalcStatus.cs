/*
 * Status bits; AllStatusGood, 0xFE, is every flag from Geographic2D through AcceptedVelocities
 * combined, without Unknown.
 */
using System;

namespace ElleVo.Calculations.Models
{
    [Flags]
    public enum HorizontalKalmanCalcStatus
    {
        Unknown = 0x00000001,
        Geographic2D = 0x00000002,
        VelocityHorizontal = 0x00000004,
        Elevation = 0x00000008,
        Heading = 0x00000010,
        PitchRoll = 0x00000020,
        AcceptedPositions = 0x00000040,
        AcceptedVelocities = 0x00000080,
        AllStatusGood = 0x000000FE,
    }
}
