// Stand-in for Xceed.Wpf.AvalonDock: a layout element holding other elements.
using System.Collections.Generic;

namespace Xceed.Wpf.AvalonDock.Layout
{
    public interface ILayoutContainer : ILayoutElement
    {
        IEnumerable<ILayoutElement> Children { get; }

        /// <summary>Takes the element out of this container; its parent becomes null.</summary>
        void RemoveChild(ILayoutElement element);
    }
}
