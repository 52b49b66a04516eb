using System.Windows;
using System.Windows.Media;

namespace ElleVo.Common.Expressions
{
    public static class FrameworkHelper
    {
        /// <summary>
        /// Walks up from the element (visual parent, else logical parent) to the nearest ancestor of type T.
        /// False, with a null parent, when there is none or the element is not in a tree.
        /// </summary>
        public static bool TryFindParent<T>(object child, out T parent) where T : DependencyObject
        {
            var current = child as DependencyObject;
            while (current != null)
            {
                current = (current is Visual ? VisualTreeHelper.GetParent(current) : null) ?? LogicalTreeHelper.GetParent(current);
                if (current is T found)
                {
                    parent = found;
                    return true;
                }
            }

            parent = null;
            return false;
        }
    }
}
