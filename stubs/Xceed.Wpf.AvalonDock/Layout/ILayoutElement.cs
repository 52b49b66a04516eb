// Stand-in for Xceed.Wpf.AvalonDock: an element of the layout model.
namespace Xceed.Wpf.AvalonDock.Layout
{
    public interface ILayoutElement
    {
        /// <summary>The container holding this element, or null when it is in none.</summary>
        ILayoutContainer Parent { get; }
    }
}
