/*
 * Builds one context menu for a set of map graphics. Every item from each graphic's selectable
 * context menu goes under a single top-level item named by displayName, and that item is wrapped
 * in a new menu model.
 */
using System.Collections.Generic;
using ElleVo.Modules.Menu;

namespace ElleVo.Maps
{
    public static class SpatialMapGraphicExtensions
    {
        public static IMenu? BuildMenu(this IReadOnlyList<SpatialMapGraphic> items, string displayName)
        {
            // A null or empty list gives null, not an empty menu.
            if (items == null || items.Count == 0)
            {
                return null;
            }

            var baseMenuItem = new Modules.Menu.Models.MenuItem(displayName);

            foreach (var item in items)
            {
                var mapGraphic = item.MapGraphic;
                // The builder runs each time the menu is built. Items with a null MapGraphic,
                // builder, selectable or context menu add nothing, but the model is still
                // returned, even if it ends up with no items.
                var selectable = mapGraphic?.SelectableBuilder?.Invoke();
                if (selectable?.ContextMenu is { } contextMenu)
                {
                    foreach (var menuItemBase in contextMenu)
                    {
                        baseMenuItem.Add(menuItemBase);
                    }
                }
            }

            var model = new Modules.Menu.Models.MenuModel();
            model.Add(baseMenuItem);

            return model;
        }
    }
}
