using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Common.Extensions;

/// <summary>
/// Matching, comparing and walking collections, mostly for bringing a list of live items into
/// line with a list of configurations.
/// </summary>
public static class CollectionJoinExtensions
{
    /// <summary>
    /// Pairs every item of both sequences: each inner item with each outer item that matches it,
    /// an inner item with no match with default (null) for the outer, and an outer item with no
    /// match with default for the inner. So (item, null) is an item to remove, (null, config) one to
    /// create and (item, config) one to update. Inner items come first, in order, then the unmatched
    /// outer items in order.
    /// </summary>
    public static IEnumerable<(TInner inner, TOuter outer)> FullOuterJoin<TInner, TOuter>(
        this IEnumerable<TInner> inner,
        IEnumerable<TOuter> outer,
        Func<TInner, TOuter, bool> match)
    {
        var innerList = inner?.ToList() ?? new List<TInner>();
        var outerList = outer?.ToList() ?? new List<TOuter>();
        var outerMatched = new bool[outerList.Count];

        foreach (var i in innerList)
        {
            var found = false;
            for (var k = 0; k < outerList.Count; k++)
            {
                if (match(i, outerList[k]))
                {
                    found = true;
                    outerMatched[k] = true;
                    yield return (i, outerList[k]);
                }
            }

            if (!found)
                yield return (i, default);
        }

        for (var k = 0; k < outerList.Count; k++)
        {
            if (!outerMatched[k])
                yield return (default, outerList[k]);
        }
    }

    /// <summary>
    /// Whether both sequences hold equal items (Equals) in the same order. Two nulls are equal; a
    /// null and a sequence are not.
    /// </summary>
    public static bool EqualsAll<T>(this IEnumerable<T> source, IEnumerable<T> other)
    {
        if (ReferenceEquals(source, other))
            return true;
        if (source == null || other == null)
            return false;

        return source.SequenceEqual(other);
    }

    /// <summary>
    /// Runs the action on every item, in order.
    /// </summary>
    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        if (source == null)
            return;

        foreach (var item in source.ToList())
            action(item);
    }

    /// <summary>
    /// The item after the first one that matches, going round to the first item after the last
    /// (e.g. the next free channel after the one last used). With no match, or when there is only
    /// one item, the first item; default for an empty sequence.
    /// </summary>
    public static T FindNext<T>(this IEnumerable<T> source, Func<T, bool> match)
    {
        var list = source?.ToList() ?? new List<T>();
        if (list.Count == 0)
            return default;

        var index = list.FindIndex(i => match(i));
        return index < 0 ? list[0] : list[(index + 1) % list.Count];
    }

    /// <summary>
    /// The items in the order of their keys in the given key order; items whose key is not in
    /// it come last, in their own order.
    /// </summary>
    public static IEnumerable<T> SortBy<T, TKey>(this IEnumerable<T> source, IEnumerable<TKey> keyOrder, Func<T, TKey> keySelector)
    {
        var positions = new Dictionary<TKey, int>();
        var position = 0;
        foreach (var key in keyOrder ?? Enumerable.Empty<TKey>())
        {
            if (key != null && !positions.ContainsKey(key))
                positions[key] = position;
            position++;
        }

        return source
            .Select((item, index) => (item, index))
            .OrderBy(p =>
            {
                var key = keySelector(p.item);
                return key != null && positions.TryGetValue(key, out var at) ? at : int.MaxValue;
            })
            .ThenBy(p => p.index)
            .Select(p => p.item);
    }

    /// <summary>
    /// Runs the action on the items of both sequences taken pairwise, as far as the shorter one
    /// goes, and returns the first sequence's items that were paired.
    /// </summary>
    public static IEnumerable<TFirst> ZipDo<TFirst, TSecond>(this IEnumerable<TFirst> first, IEnumerable<TSecond> second, Action<TFirst, TSecond> action)
    {
        var done = new List<TFirst>();
        using (var e1 = first.GetEnumerator())
        using (var e2 = second.GetEnumerator())
        {
            while (e1.MoveNext() && e2.MoveNext())
            {
                action(e1.Current, e2.Current);
                done.Add(e1.Current);
            }
        }

        return done;
    }

    /// <summary>
    /// The items from the last to the first, by index, so that the loop may remove the item it is
    /// at from the list.
    /// </summary>
    public static IEnumerable<T> BackwardsIterator<T>(this IList<T> list)
    {
        for (var i = list.Count - 1; i >= 0; i--)
        {
            if (i < list.Count)
                yield return list[i];
        }
    }

    /// <summary>
    /// The largest value minus the smallest; zero for an empty sequence.
    /// </summary>
    public static double Spread(this IEnumerable<double> source)
    {
        var min = double.PositiveInfinity;
        var max = double.NegativeInfinity;
        var any = false;
        foreach (var value in source)
        {
            any = true;
            if (value < min) min = value;
            if (value > max) max = value;
        }

        return any ? max - min : 0.0;
    }

    /// <summary>
    /// The first item of each key, in order.
    /// </summary>
    public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
    {
        var seen = new HashSet<TKey>();
        foreach (var item in source)
        {
            if (seen.Add(keySelector(item)))
                yield return item;
        }
    }
}
