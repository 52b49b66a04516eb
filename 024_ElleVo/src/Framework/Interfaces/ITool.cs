using ElleVo.Framework.Services;

namespace ElleVo.Framework
{
    /// <summary>
    /// A dockable tool window of a workspace.
    /// </summary>
    public interface ITool : ILayoutItem
    {
        bool IsVisible { get; set; }

        PaneLocation PreferredLocation { get; }

        double PreferredWidth { get; }

        double PreferredHeight { get; }
    }
}
