// Stand-in for Infragistics WPF: Utilities, finding elements in the visual tree.
using System;
using System.Windows;
using System.Windows.Media;

namespace Infragistics.Windows
{
    public static class Utilities
    {
        /// <summary>
        /// The first descendant (depth first) whose Name is the given name, or null.
        /// </summary>
        public static DependencyObject GetDescendantFromName(DependencyObject parent, string name)
        {
            if (parent == null)
                return null;

            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is FrameworkElement element && element.Name == name)
                    return child;

                var found = GetDescendantFromName(child, name);
                if (found != null)
                    return found;
            }

            return null;
        }

        /// <summary>
        /// The first descendant (depth first) of the given type (or of a derived type when
        /// allowSubclass is true), or null.
        /// </summary>
        public static DependencyObject GetDescendantFromType(DependencyObject parent, Type type, bool allowSubclass)
        {
            if (parent == null)
                return null;

            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var childType = child.GetType();
                if (childType == type || (allowSubclass && type.IsAssignableFrom(childType)))
                    return child;

                var found = GetDescendantFromType(child, type, allowSubclass);
                if (found != null)
                    return found;
            }

            return null;
        }

        /// <summary>
        /// The nearest ancestor, starting with the element itself, of the given type (or
        /// of a derived type when allowSubclass is true), or null.
        /// </summary>
        public static DependencyObject GetAncestorFromType(DependencyObject descendant, Type type, bool allowSubclass)
        {
            var current = descendant;
            while (current != null)
            {
                var currentType = current.GetType();
                if (currentType == type || (allowSubclass && type.IsAssignableFrom(currentType)))
                    return current;

                current = current is Visual || current is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(current)
                    : LogicalTreeHelper.GetParent(current);
            }

            return null;
        }
    }
}
