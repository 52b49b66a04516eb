/*
 * Turns coordinate handlers into context-menu trees, for either a list of projected points or a
 * single point. A handler with no children becomes a leaf action item bound to the coordinates
 * through its Process and CanProcess. A handler with children becomes a plain submenu whose
 * children are built recursively in the same way. The enumerable overloads then drop any top-level
 * tree in which no action item can execute.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Modules.Menu.Models;

namespace ElleVo.Maps.Tools;

internal static class AcceptCoordinatesExtensions
{
    public static IEnumerable<StandardMenuItem> ToMenuItem(this IEnumerable<IAcceptCoordinates> handlers,
        IList<Projected2D> coordinates)
    {
        // This is deferred LINQ, so the trees are built only when the result is enumerated, and
        // built again on every enumeration. Only top-level items are filtered, so a kept submenu
        // may still hold nested branches with nothing executable.
        return handlers.Select(handler => ToMenuItem(handler, coordinates)).Where(menuItem =>
            menuItem.All.OfType<ActionMenuItem<IList<Projected2D>>>().Any(i => i.CanExecute));
    }

    public static StandardMenuItem ToMenuItem(IAcceptCoordinates value, IList<Projected2D> coordinates)
    {
        StandardMenuItem menuItem;
        // A null Children list and an empty one both count as a leaf, so a handler that has
        // children never gets its own Process action.
        if (value.Children == null || value.Children.Count == 0)
        {
            menuItem = new ActionMenuItem<IList<Projected2D>>(value.DisplayName, value.Process, value.CanProcess,
                coordinates);
        }
        else
        {
            menuItem = new MenuItem(value.DisplayName);
            foreach (var child in value.Children)
            {
                menuItem.Children.Add(ToMenuItem(child, coordinates));
            }
        }

        return menuItem;
    }


    public static IEnumerable<StandardMenuItem> ToMenuItem(this IEnumerable<IAcceptCoordinates> handlers,
        Projected2D coordinate)
    {
        return handlers.Select(handler => ToMenuItem(handler, coordinate)).Where(menuItem =>
            menuItem.All.OfType<ActionMenuItem<Projected2D>>().Any(i => i.CanExecute));
    }

    public static StandardMenuItem ToMenuItem(IAcceptCoordinates value, Projected2D coordinate)
    {
        StandardMenuItem menuItem;
        if (value.Children == null || value.Children.Count == 0)
        {
            menuItem = new ActionMenuItem<Projected2D>(value.DisplayName, value.Process, value.CanProcess, coordinate);
        }
        else
        {
            menuItem = new MenuItem(value.DisplayName);
            foreach (var child in value.Children)
            {
                menuItem.Children.Add(ToMenuItem(child, coordinate));
            }
        }

        return menuItem;
    }
}
