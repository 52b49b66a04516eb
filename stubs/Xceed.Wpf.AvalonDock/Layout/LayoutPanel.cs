// Stand-in for Xceed.Wpf.AvalonDock: a panel laying out panes and further panels side by side.
using System.Windows.Controls;

namespace Xceed.Wpf.AvalonDock.Layout
{
    public class LayoutPanel : LayoutGroup<LayoutElement>
    {
        public Orientation Orientation { get; set; }
    }
}
