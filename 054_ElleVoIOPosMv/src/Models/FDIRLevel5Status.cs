/*
 * Flags a 16-bit FDIR level 5 word. Bits 0 to 5 each cover one accelerometer or gyro axis and bits
 * 6 to 11 cover excess-error conditions, so 0x0009 reads as XAccelerometerFailure | XGyroFailure.
 */
using System;

namespace ElleVo.IO.PosMv.Models;

/// <summary>
/// Describes FDIR Level5 Status
/// </summary>
[Flags]
public enum FDIRLevel5Status : ushort
{
    None = 0,
    XAccelerometerFailure = 1 << 0,
    YAccelerometerFailure = 1 << 1,
    ZAccelerometerFailure = 1 << 2,
    XGyroFailure = 1 << 3,
    YGyroFailure = 1 << 4,
    ZGyroFailure = 1 << 5,
    ExcessiveGAMSHeadingOffset = 1 << 6,
    ExcessivePrimaryGPSLeverArmError = 1 << 7,
    ExcessiveAuxiliary1GPSLeverArmError = 1 << 8,
    ExcessiveAuxiliary2GPSLeverArmError = 1 << 9,
    ExcessivePOSPositionErrorRMS = 1 << 10,
    ExcessivePrimaryGPSClockDrift = 1 << 11,
    Reserved12 = 1 << 12,
    Reserved13 = 1 << 13,
    Reserved14 = 1 << 14,
    Reserved15 = 1 << 15,
}
