/*
 * A selectable map item with a settable mouse position and a context menu.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Modules.Menu;

namespace ElleVo.Maps
{
    public interface ISelectable
    {
        Projected2D MousePosition { set; get; }
        IMenu ContextMenu { get; }
    }
}
