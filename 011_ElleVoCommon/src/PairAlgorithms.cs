using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Common
{
    /// <summary>
    /// A utility class defining extension methods over generic Pairs
    /// </summary>
    public static class PairAlgorithms
    {
        /// <summary>
        /// Extension method to merge a list of ranges into a non-overlapping list of ranges
        /// </summary>
        /// <typeparam name="T">A class that implements IComparable</typeparam>
        /// <param name="ranges">The list of Pairs to normalized</param>
        /// <returns>A normalized list of pairs</returns>
        public static List<Pair<T, T>> MergeRanges<T>(this List<Pair<T, T>> ranges) where T : System.IComparable
        {
            List<Pair<T, T>> outputs = new List<Pair<T, T>>();

            // An empty input gives an empty result, because First() below would throw on an empty
            // list.
            if (ranges.Count == 0)
            {
                return outputs;
            }

            // Sorting the caller's list in place by start is what lets a single pass merge it; the
            // caller sees the new order afterwards.
            ranges.Sort((x, y) => x.First.CompareTo(y.First));


            Pair<T, T> curr = ranges.First();

            foreach (var next in ranges.Skip(1))
            {
                // Only a strict overlap merges, so ranges that merely touch stay separate: [1,3]
                // and [3,5] remain two ranges, while [1,4] and [3,5] become [1,5].
                if (curr.Second.CompareTo(next.First) > 0)
                {
                    // The existing pair object is extended, so input pairs can be changed by the
                    // merge and can also appear in the result.
                    curr.Second = curr.Second.CompareTo(next.Second) > 0 ? curr.Second : next.Second;
                }
                else
                {
                    outputs.Add(curr);
                    curr = next;
                }
            }
            // The last open range is never added inside the loop, so it is added here.
            outputs.Add(curr);
            return outputs;
        }

        /// <summary>
        /// Extension method to merge a list of ranges into a non-overlapping list of ranges
        /// </summary>
        /// <param name="ranges">A list of pairs to merge</param>
        /// <returns>A list of pairs with no overlap</returns>
        public static List<Pair<double, double>> MergeRanges(this List<Pair<double, double>> ranges)
        {
            List<Pair<double, double>> outputs = new List<Pair<double, double>>();

            if (ranges.Count == 0)
            {
                return outputs;
            }

            // Sorting the caller's list in place by start is what lets a single pass merge it.
            ranges.Sort((x, y) => x.First.CompareTo(y.First));

            Pair<double, double> curr = ranges.First();

            foreach (var next in ranges.Skip(1))
            {
                // This uses the same strict test as the generic version: [1,3] and [3,5] stay
                // apart, while [1,4] and [2,6] become [1,6].
                if (curr.Second > next.First)
                {
                    curr.Second = System.Math.Max(curr.Second, next.Second);
                }
                else
                {
                    outputs.Add(curr);
                    curr = next;
                }
            }
            outputs.Add(curr);
            return outputs;
        }
    }
}
