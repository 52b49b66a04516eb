/*
 * Maps each of the 16 bits of a ushort failure word to one bad-frame flag, so 0x0005 reads as
 * BadIMUFrame0 | BadIMUFrame2 and no bit is left unnamed.
 */
using System;

namespace ElleVo.IO.PosMv.Models;

/// <summary>
/// Describes FDIR Level1 IMU Failures
/// </summary>
[Flags]
public enum FDIRLevel1IMUFailures : ushort
{
    None = 0,
    BadIMUFrame0 = 1 << 0,
    BadIMUFrame1 = 1 << 1,
    BadIMUFrame2 = 1 << 2,
    BadIMUFrame3 = 1 << 3,
    BadIMUFrame4 = 1 << 4,
    BadIMUFrame5 = 1 << 5,
    BadIMUFrame6 = 1 << 6,
    BadIMUFrame7 = 1 << 7,
    BadIMUFrame8 = 1 << 8,
    BadIMUFrame9 = 1 << 9,
    BadIMUFrame10 = 1 << 10,
    BadIMUFrame11 = 1 << 11,
    BadIMUFrame12 = 1 << 12,
    BadIMUFrame13 = 1 << 13,
    BadIMUFrame14 = 1 << 14,
    BadIMUFrame15 = 1 << 15,
}
