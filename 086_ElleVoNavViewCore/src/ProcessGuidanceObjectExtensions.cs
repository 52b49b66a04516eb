/*
 * Builds a context menu for a guidance object from every IProcessGuidanceObject registered in the
 * Caliburn.Micro IoC container, one top-level entry each. Processors with children become
 * submenus, built recursively. Leaf processors become items whose action and enabled check are
 * bound to the given object.
 */
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Guidance;
using ElleVo.Modules.Menu.Models;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.NavViewCore
{
    public static class ProcessGuidanceObjectExtensions
    {
        public static IEnumerable<MenuItem> BuildMenu(this IGuidanceObject guidanceObject)
        {
            // Select is deferred, so the menu items are built when the result is enumerated.
            return IoC.GetAll<IProcessGuidanceObject>().Select(item => BuildMenu(item, guidanceObject));
        }

        private static MenuItem BuildMenu(IProcessGuidanceObject item, IGuidanceObject guidanceObject)
        {
            if (item.Children == null || !item.Children.Any())
            {
                // A processor with null or empty Children is a leaf. The lambdas capture the
                // object, so Process and CanProcess run only when the menu invokes them.
                return new MenuItem(item.Name, () => item.Process(guidanceObject), () => item.CanProcess(guidanceObject));
            }

            var result = new MenuItem(item.Name);
            foreach (var child in item.Children)
            {
                result.Add(BuildMenu(child, guidanceObject));
            }

            return result;
        }
    }
}
