using System;
using System.Collections.Generic;

namespace ElleVo.Common.Extensions
{
    public static class FindIndexExtensions
    {
        /// <summary>
        /// The zero-based position of the first element equal to item (default equality), or -1
        /// when there is none.
        /// </summary>
        public static int FindIndex<T>(this IEnumerable<T> source, T item)
        {
            var comparer = EqualityComparer<T>.Default;
            int index = 0;
            foreach (var element in source)
            {
                if (comparer.Equals(element, item))
                    return index;
                index++;
            }
            return -1;
        }

        /// <summary>
        /// The zero-based position of the first element that matches, or -1 when none does.
        /// </summary>
        public static int FindIndex<T>(this IEnumerable<T> source, Predicate<T> match)
        {
            int index = 0;
            foreach (var element in source)
            {
                if (match(element))
                    return index;
                index++;
            }
            return -1;
        }
    }
}
