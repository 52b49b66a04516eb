/*
 * 16-bit flags with a single Enabled bit at 0x0001; None is zero.
 */
using System;

namespace ElleVo.AppCore.License.KeyLok.Models
{
    [Flags]
    public enum ProductOptions : ushort
    {
        None = 0x0000,
        Enabled = 0x0001
    };
}
