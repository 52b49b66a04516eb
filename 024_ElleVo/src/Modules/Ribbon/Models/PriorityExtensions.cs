using System.Collections.Generic;

namespace ElleVo.Modules.Ribbon.Models
{
    public static class PriorityExtensions
    {
        /// <summary>
        /// Inserts the item before the first item of higher priority, so the collection stays in
        /// ascending priority order and items of equal priority keep the order they were added in.
        /// </summary>
        public static void InsertByPriority<T>(this IList<T> collection, T item) where T : IHavePriority
        {
            var index = 0;
            while (index < collection.Count && collection[index].Priority <= item.Priority)
            {
                index++;
            }

            collection.Insert(index, item);
        }
    }
}
