// Stand-in for Xceed.Wpf.AvalonDock: the base of the layout model's elements, knowing its parent and root.
namespace Xceed.Wpf.AvalonDock.Layout
{
    public abstract class LayoutElement : ILayoutElement
    {
        public ILayoutContainer Parent { get; internal set; }

        /// <summary>The root this element belongs to, found through its parents.</summary>
        internal LayoutRoot Root
        {
            get
            {
                ILayoutElement element = this;
                while (element != null && !(element is LayoutRoot))
                {
                    element = element.Parent;
                }

                return element as LayoutRoot;
            }
        }
    }
}
