/*
 * Reserves all sixteen bits of a 16-bit flags word with placeholder names, one for each bit from
 * 0x0001 to 0x8000, so values combine with bitwise OR.
 */
using System;

namespace ElleVo.AppCore.License.KeyLok.Models
{
    [Flags]
    public enum Features3 : ushort
    {
        None = 0x0000,
        Reserved0 = 0x0001,
        Reserved1 = 0x0002,
        Reserved2 = 0x0004,
        Reserved3 = 0x0008,
        Reserved4 = 0x0010,
        Reserved5 = 0x0020,
        Reserved6 = 0x0040,
        Reserved7 = 0x0080,
        Reserved8 = 0x0100,
        Reserved9 = 0x0200,
        Reserved10 = 0x0400,
        Reserved11 = 0x0800,
        Reserved12 = 0x1000,
        Reserved13 = 0x2000,
        Reserved14 = 0x4000,
        Reserved15 = 0x8000
    };
}
