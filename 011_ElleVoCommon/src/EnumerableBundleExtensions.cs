using System;
using System.Collections.Generic;

namespace ElleVo.Common;

public static class EnumerableBundleExtensions
{
    /// <summary>
    /// The items in consecutive bundles of the given size (the last may be smaller).
    /// </summary>
    public static IEnumerable<List<T>> Split<T>(this IEnumerable<T> source, int bundleSize)
    {
        if (bundleSize <= 0)
            throw new ArgumentOutOfRangeException(nameof(bundleSize));

        var bundle = new List<T>(Math.Min(bundleSize, 65536));
        foreach (var item in source)
        {
            bundle.Add(item);
            if (bundle.Count == bundleSize)
            {
                yield return bundle;
                bundle = new List<T>(Math.Min(bundleSize, 65536));
            }
        }

        if (bundle.Count > 0)
            yield return bundle;
    }
}
