using System;

namespace ElleVo.IO.PosMv.Models;

/// <summary>
/// Describes FDIR Level4 Status
/// </summary>
[Flags]
public enum FDIRLevel4Status : ushort
{
    /// <summary>
    /// Bits 0 to 5 flag aiding data that the Kalman filter residual test rejected.
    /// </summary>
    None = 0,
    PrimaryGPSPositionRejected = 1 << 0,
    PrimaryGPSVelocityRejected = 1 << 1,
    GAMSHeadingRejected = 1 << 2,
    AuxiliaryGPSDataRejected = 1 << 3,
    DMIDataRejected = 1 << 4,
    PrimaryGPSObservablesRejected = 1 << 5,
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
