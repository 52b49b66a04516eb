/*
 * 16-bit flags; Enabled is bit 0, and None means no option is set.
 */
using System;

namespace ElleVo.AppCore.License.KeyLok.Models
{
    [Flags]
    public enum AuroraProductOptions : ushort
    {
        None = 0x0000,
        Enabled = 0x0001
    };
}
