using System;

namespace ElleVo.IO.PosMv.Models;

/// <summary>
/// Describes FDIR Level2 Status
/// </summary>
[Flags]
public enum FDIRLevel2Status : ushort
{
    /// <summary>
    /// Bits 0 to 4 flag a sensor value above the reasonable limit set for the vessel.
    /// </summary>
    None = 0,
    InertialSpeedExceedsMax = 1 << 0,
    PrimaryGPSVelocityExceedsMax = 1 << 1,
    PrimaryGPSPositionErrorExceedsMax = 1 << 2,
    AuxiliaryGPSPositionErrorExceedsMax = 1 << 3,
    DMISpeedExceedsMax = 1 << 4,
    Reserved5 = 1 << 5,
    Reserved6 = 1 << 6,
    Reserved7 = 1 << 7,
    Reserved8 = 1 << 8,
    Reserved9 = 1 << 9,
    Reserved10 = 1 << 10,
    Reserved11 = 1 << 11,
    Reserved12 = 1 << 12,
    Reserved13 = 1 << 13,
    Reserved14 = 1 << 14,
    Reserved15 = 1 << 15,
}
