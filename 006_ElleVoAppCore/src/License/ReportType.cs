/*
 * Report flags; All is 0xF, the bitwise OR of the four single bits.
 */
using System;

namespace ElleVo.AppCore.License
{
    [Flags]
    public enum ReportType
    {
        None = 0x0,
        NavView = 0x1,
        System = 0x2,
        Assembly = 0x4,
        Project = 0x8,
        All = 0xF,
    };
}
