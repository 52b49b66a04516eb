using System;
using System.Threading;

namespace ElleVo.Common;

/// <summary>
/// A Random for the calling thread (System.Random is not thread safe), seeded differently on each
/// thread so that threads started together do not get the same numbers.
/// </summary>
public static class StaticRandom
{
    private static int seed = Environment.TickCount;

    private static readonly ThreadLocal<Random> random =
        new ThreadLocal<Random>(() => new Random(Interlocked.Increment(ref seed)));

    public static Random Instance => random.Value;
}
