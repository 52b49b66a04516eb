/*
 * 16-bit flags; the two calculation options can be set alone or together, which gives the value 3.
 */
using System;

namespace ElleVo.AppCore.License.KeyLok.Models
{
    [Flags]
    public enum MetrologyCalculatorOptions : ushort
    {
        None = 0x0000,
        MetrologyCalculations = 0x0001,
        NetworkCalculations = 0x0002
    };
}
