/*
 * Supplies, through a getter property, the ITool used for the context menu.
 */
namespace ElleVo.Common.Interfaces
{
    public interface ISupportsContextMenu
    {
        ITool GetContextTool { get; }
    }
}
