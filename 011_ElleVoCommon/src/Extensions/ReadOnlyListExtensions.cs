using System;
using System.Collections.Generic;

namespace ElleVo.Common.Extensions
{
    public static class ReadOnlyListExtensions
    {
        /// <summary>
        /// Binary search of a list sorted by the key that compare reads. compare(value, item) is
        /// negative when value lies before item, zero on a match and positive after it. Returns the
        /// index of a match, or, as List.BinarySearch does, the bitwise complement of the index at
        /// which value would be inserted.
        /// </summary>
        public static int BinarySearchReadonly<T, TValue>(this IReadOnlyList<T> list, TValue value, Func<TValue, T, int> compare)
        {
            var low = 0;
            var high = list.Count - 1;
            while (low <= high)
            {
                var middle = low + ((high - low) >> 1);
                var order = compare(value, list[middle]);
                if (order == 0)
                {
                    return middle;
                }

                if (order > 0)
                {
                    low = middle + 1;
                }
                else
                {
                    high = middle - 1;
                }
            }

            return ~low;
        }

        /// <summary>
        /// The items from last to first, read by index as they are enumerated, so unlike
        /// Enumerable.Reverse nothing is copied first.
        /// </summary>
        public static IEnumerable<T> FastReverse<T>(this IReadOnlyList<T> list)
        {
            for (var i = list.Count - 1; i >= 0; i--)
            {
                yield return list[i];
            }
        }
    }
}
