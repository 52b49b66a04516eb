/*
 * Names each bit of a 32-bit extended status word, so a raw uint can be cast to this type and
 * tested with HasFlag or masks. For example, 0x00000240 reads as PrimaryReceiverIonoGuardOn |
 * POSScintillationMitigationOn.
 */
using System;

namespace ElleVo.IO.PosMv.Models;

/// <summary>
/// Extended Status 2 (32 bits)
/// </summary>
[Flags]
public enum ExtendedStatus2 : uint
{
    None = 0,
    PrimaryGNSSInMarinestarG2PlusMode = 1 << 0,
    PrimaryGNSSInMarinestarG4PlusMode = 1 << 1,
    Reserved2 = 1 << 2,
    Reserved3 = 1 << 3,
    Reserved4 = 1 << 4,
    Reserved5 = 1 << 5,
    PrimaryReceiverIonoGuardOn = 1 << 6,
    SecondaryReceiverIonoGuardOn = 1 << 7,
    ScintillationEventDetected = 1 << 8,
    POSScintillationMitigationOn = 1 << 9,
    Reserved10 = 1 << 10,
    Reserved11 = 1 << 11,
    Reserved12 = 1 << 12,
    Reserved13 = 1 << 13,
    Reserved14 = 1 << 14,
    Reserved15 = 1 << 15,
    Reserved16 = 1 << 16,
    Reserved17 = 1 << 17,
    Reserved18 = 1 << 18,
    Reserved19 = 1 << 19,
    Reserved20 = 1 << 20,
    Reserved21 = 1 << 21,
    Reserved22 = 1 << 22,
    Reserved23 = 1 << 23,
    Reserved24 = 1 << 24,
    Reserved25 = 1 << 25,
    Reserved26 = 1u << 26,
    Reserved27 = 1u << 27,
    Reserved28 = 1u << 28,
    Reserved29 = 1u << 29,
    Reserved30 = 1u << 30,
    /// <summary>
    /// Bit 31 needs the unsigned literal because 1 &lt;&lt; 31 is a negative int and cannot be a
    /// uint constant.
    /// </summary>
    Reserved31 = 1u << 31,
}
