/*
 * Bit flags, so separators combine: Comma | Tab equals 5.
 */
using System;

namespace ElleVo.Surface.SqlSurface.Models
{
    [Flags]
    enum Separators
    {
        None = 0,
        Comma = 1,
        Space = 2,
        Tab = 4
    }
}
