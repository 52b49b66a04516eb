/*
 * Buckets time error by powers of ten in nanoseconds, with Unknown for a quality that is not
 * rated.
 */
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using ElleVo.Geodetics;

namespace ElleVo.IO.Gnss.SymmetricomXli
{
    internal enum TimeQualityFlag
    {
        LessThan1e3ns,
        LessThan1e4ns,
        LessThan1e5ns,
        LessThan1e6ns,
        GreaterThan1e6ns,
        Unknown,
    }
}
