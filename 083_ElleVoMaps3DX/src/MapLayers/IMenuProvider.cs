/*
 * Contract for objects that supply a list of WPF menu items.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace ElleVo.Maps3DX.MapLayers
{
    public interface IMenuProvider
    {
        List<MenuItem> GetMenuItems();
    }
}
