using System;
using System.Collections.Generic;

namespace ElleVo.Common.Extensions
{
    public static class FindIndexPredicateExtensions
    {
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
