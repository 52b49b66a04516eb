using System;
using System.Collections.Generic;

namespace ElleVo.Common.Collections
{
    /// <summary>
    /// Searches in lists that are sorted by a key.
    /// </summary>
    public static class CollectionExtensions<T>
    {
        /// <summary>
        /// Index of the first item in [index, index + count) whose key is at or after the value
        /// (index + count when none is); the items must be sorted by the key.
        /// </summary>
        public static int BinarySearchIndex<TKey>(IList<T> items, int index, int count, TKey value, Func<T, TKey> keySelector)
            where TKey : IComparable<TKey>
        {
            int low = index, high = index + count;
            while (low < high)
            {
                int mid = low + (high - low) / 2;
                if (keySelector(items[mid]).CompareTo(value) < 0)
                    low = mid + 1;
                else
                    high = mid;
            }
            return low;
        }
    }
}
