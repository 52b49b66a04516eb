// Stand-in for Xceed.Wpf.AvalonDock: a pane of tool contents.
namespace Xceed.Wpf.AvalonDock.Layout
{
    public class LayoutAnchorablePane : LayoutGroup<LayoutAnchorable>
    {
    }
}
