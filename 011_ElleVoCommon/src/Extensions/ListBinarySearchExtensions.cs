using System;
using System.Collections.Generic;

namespace ElleVo.Common.Extensions
{
    public static class ListBinarySearchExtensions
    {
        /// <summary>
        /// Binary search of a list sorted in ascending order of the key, with the result of
        /// Array.BinarySearch: the index of a matching item, or else the bitwise complement of the
        /// index of the first item after the key (the list's count if there is none).
        /// <paramref name="compare"/>(key, item) is negative when the key comes before the item,
        /// zero when it matches and positive when it comes after.
        /// </summary>
        public static int BinarySearch<T, TKey>(this IList<T> list, TKey key, Func<TKey, T, int> compare)
        {
            if (list == null)
            {
                throw new ArgumentNullException(nameof(list));
            }

            if (compare == null)
            {
                throw new ArgumentNullException(nameof(compare));
            }

            var low = 0;
            var high = list.Count - 1;
            while (low <= high)
            {
                var middle = low + (high - low) / 2;
                var result = compare(key, list[middle]);
                if (result == 0)
                {
                    return middle;
                }

                if (result > 0)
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
    }
}
