// Stand-in for Xceed.Wpf.AvalonDock: walks the layout model.
using System.Collections.Generic;

namespace Xceed.Wpf.AvalonDock.Layout
{
    public static class LayoutExtensions
    {
        /// <summary>All elements below element, depth first (parents before their children).</summary>
        public static IEnumerable<ILayoutElement> Descendents(this ILayoutElement element)
        {
            if (element is ILayoutContainer container)
            {
                foreach (var child in container.Children)
                {
                    yield return child;
                    foreach (var descendent in child.Descendents())
                    {
                        yield return descendent;
                    }
                }
            }
        }
    }
}
