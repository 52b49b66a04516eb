/*
 * Each value packs the LAS version into a ushort: the major number is in the high byte and the
 * minor number in the low byte, so 0x0102 is 1.2.
 */
using System.ComponentModel.Composition;

namespace ElleVo.Common.Las.Core
{
    public enum LasVersion: ushort
    {
        Las10=0x0100,
        Las11=0x0101,
        Las12=0x0102,
        Las13=0x0103,
        Las14=0x0104
    }
}
