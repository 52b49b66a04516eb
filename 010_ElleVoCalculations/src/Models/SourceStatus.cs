/*
 * Bit flags for source status; Unknown is zero, meaning no bits are set.
 */
using System;

namespace ElleVo.Calculations.Models
{
    [Flags]
    public enum SourceStatus
    {
        Unknown = 0,
        Valid = 2,
        Stale = 4,
        BadData = 16,
        IsUsed = 64
    }
}
