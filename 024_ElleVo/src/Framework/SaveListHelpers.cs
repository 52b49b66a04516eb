using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Framework
{
    /// <summary>
    /// Use to handle the nuiances of IList containers with saving data
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public static class SaveListHelpers<T>
    {
        /// <summary>
        /// Determines the items added
        /// </summary>
        /// <param name="master"></param>
        /// <param name="local"></param>
        /// <returns></returns>
        public static List<T> ItemsAddedToLocal(IEnumerable<T> master, IEnumerable<T> local)
        {
            // Except is a set difference using default equality. Duplicates collapse, and local
            // order is kept. Example: master [a,b], local [b,c,c] gives [c].
            return local.Except(master).ToList();
        }

        /// <summary>
        /// Determines the item removed
        /// </summary>
        /// <param name="master"></param>
        /// <param name="local"></param>
        /// <returns></returns>
        public static List<T> ItemRemovedFromLocal(IEnumerable<T> master, IEnumerable<T> local)
        {
            // Example: master [a,b], local [b,c] gives [a].
            return master.Except(local).ToList();
        }

        /// <summary>
        /// Determines if the order has changed
        /// </summary>
        /// <param name="master"></param>
        /// <param name="local"></param>
        /// <returns></returns>
        public static bool OrderMatches(IEnumerable<T> master, IEnumerable<T> local)
        {
            // True only for the same items in the same order and count. Example: [a,b] against
            // [b,a] gives false.
            return master.SequenceEqual(local);
        }
    }
}
