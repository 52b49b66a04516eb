/*
 * Flags for command-line arguments. AtMostOnce is zero, so it means none of the other flags is
 * set, and LastOccurenceWins has the same value as Multiple.
 */
using System;

namespace ElleVo.Common.CommandLine
{
    [Flags]
    public enum ArgumentType
    {
        Required = 0x1,
        Unique   = 0x2,
        Multiple = 0x4,
        AtMostOnce = 0,
        LastOccurenceWins = Multiple,
        MultipleUnique = Unique | Multiple
    }
}
