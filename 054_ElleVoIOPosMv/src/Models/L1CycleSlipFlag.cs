using System;

namespace ElleVo.IO.PosMv.Models;

/// <summary>
/// Messages containing GPS data can have up to 12 channels.
/// If a particular channel is set it will indicate the corresponding SV had a cycle slip.
/// </summary>
[Flags]
public enum L1CycleSlipFlag : ushort
{
    None = 0,
    /// <summary>
    /// Bit n-1 marks a slip on channel n. For example 0x0005 means channels 1 and 3 slipped, and
    /// bits 12 to 15 are not channels.
    /// </summary>
    Channel1Slip = 1 << 0,
    Channel2Slip = 1 << 1,
    Channel3Slip = 1 << 2,
    Channel4Slip = 1 << 3,
    Channel5Slip = 1 << 4,
    Channel6Slip = 1 << 5,
    Channel7Slip = 1 << 6,
    Channel8Slip = 1 << 7,
    Channel9Slip = 1 << 8,
    Channel10Slip = 1 << 9,
    Channel11Slip = 1 << 10,
    Channel12Slip = 1 << 11,
    Reserved12 = 1 << 12,
    Reserved13 = 1 << 13,
    Reserved14 = 1 << 14,
    Reserved15 = 1 << 15,
}
