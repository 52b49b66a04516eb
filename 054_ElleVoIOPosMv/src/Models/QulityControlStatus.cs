/*
 * Holds three quality-control validity bits in a ulong. Only bits 0 to 31 are named, so ToString
 * prints a plain number for any value with a higher bit set.
 */
using System;

namespace ElleVo.IO.PosMv.Models;

/// <summary>
/// Contains Quality Control Status
/// </summary>
[Flags]
public enum QulityControlStatus : ulong
{
    None = 0,
    QualityControl1Valid = 1 << 0,
    QualityControl2Valid = 1 << 1,
    QualityControl3Valid = 1 << 2,
    Reserved3 = 1 << 3,
    Reserved4 = 1 << 4,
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
    Reserved26 = 1 << 26,
    Reserved27 = 1 << 27,
    Reserved28 = 1 << 28,
    Reserved29 = 1 << 29,
    Reserved30 = 1 << 30,
    /// <summary>
    /// Bit 31 needs the ulong literal because 1 &lt;&lt; 31 is a negative int and cannot be a ulong
    /// constant.
    /// </summary>
    Reserved31 = 1ul << 31
}
