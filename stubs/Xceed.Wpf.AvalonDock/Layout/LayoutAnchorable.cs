// Stand-in for Xceed.Wpf.AvalonDock: a tool pane's content, which can be closed.
namespace Xceed.Wpf.AvalonDock.Layout
{
    public class LayoutAnchorable : LayoutContent
    {
        /// <summary>Takes the anchorable out of the layout (out of its pane or the hidden list).</summary>
        public void Close()
        {
            IsActive = false;
            Parent?.RemoveChild(this);
        }
    }
}
