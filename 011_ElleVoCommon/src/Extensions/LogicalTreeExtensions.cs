using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ElleVo.Common.Extensions
{
    public static class LogicalTreeExtensions
    {
        /// <summary>
        /// The element's descendants in the logical tree that are of type T, depth first.
        /// </summary>
        public static IEnumerable<T> LogicalDescendantsOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            foreach (var child in LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>())
            {
                if (child is T match)
                {
                    yield return match;
                }

                foreach (var descendant in child.LogicalDescendantsOfType<T>())
                {
                    yield return descendant;
                }
            }
        }
    }
}
