/*
 * Extension methods that walk an alarm tree through Parent links and IHiearchAlarm.Items, giving
 * the root, a depth-first listing and a slash-separated path.
 */
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Alarm.Models
{
    internal static class AlarmExtensions
    {
        public static IHiearchAlarm GetRoot(this IAlarm item)
        {
            // Climbs Parent until it is null; the top alarm is returned as IHiearchAlarm, or null
            // if it is not one.
            if (item.Parent == null)
                return item as IHiearchAlarm;

            return GetRoot(item.Parent);
        }

        /// <summary>
        /// Pre-order: the item itself, then each child's All in turn.
        /// </summary>
        public static IEnumerable<IAlarm> GetAll(this IAlarm item)
        {
            yield return item;

            var hierarchy = item as IHiearchAlarm;
            if (hierarchy == null)
                yield break;

            foreach (var child in hierarchy.Items)
            {
                foreach (var descendant in child.All)
                    yield return descendant;
            }
        }

        internal static IEnumerable<IAlarm> GetChildren(this IAlarm item)
        {
            var hierarchy = item as IHiearchAlarm;
            return hierarchy != null ? hierarchy.Items : Enumerable.Empty<IAlarm>();
        }

        /// <summary>
        /// For example, Pump under Station under Site gives Site/Station/Pump.
        /// </summary>
        public static string GetFullName(this IAlarm item)
        {
            var fullName = item.Name;
            var ancestor = item.Parent;
            while (ancestor != null)
            {
                fullName = ancestor.Name + "/" + fullName;
                ancestor = ancestor.Parent;
            }

            return fullName;
        }
    }
}
