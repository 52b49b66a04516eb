/*
 * Builds a context menu for a polyline from every IProcessPolyline in the IoC container. It
 * follows the same recursive scheme as the guidance-object menu: processors with children become
 * submenus, and leaves get Process and CanProcess bound to the polyline.
 */
using Caliburn.Micro;
using ElleVo.Common.Cad;
using ElleVo.Modules.Menu.Models;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.NavViewCore
{
    public static class ProcessPolylineExtensions
    {
        public static IEnumerable<MenuItem> BuildMenu(this PolylineEntity polyline)
        {
            return IoC.GetAll<IProcessPolyline>().Select(item => BuildMenu(item, polyline));
        }

        private static MenuItem BuildMenu(IProcessPolyline item, PolylineEntity polyline)
        {
            // A processor with null or empty Children becomes an actionable leaf instead of a
            // submenu.
            if (item.Children == null || !item.Children.Any())
            {
                return new MenuItem(item.Name, () => item.Process(polyline), () => item.CanProcess(polyline));
            }

            var result = new MenuItem(item.Name);
            foreach (var child in item.Children)
            {
                result.Add(BuildMenu(child, polyline));
            }

            return result;
        }
    }
}
