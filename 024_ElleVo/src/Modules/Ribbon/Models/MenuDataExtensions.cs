/*
 * Finds or creates nested MenuData nodes under a root menu, one level per label in the path, and
 * returns the deepest one. An empty path returns the root itself.
 */
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Modules.Ribbon.Models
{
    public static class MenuDataExtensions
    {
        public static MenuData EnsureMenuPath(this MenuData root, IEnumerable<string> path)
        {
            var node = root;

            foreach (var header in path)
            {
                // Only MenuData children are matched, and only by exact Label.
                var menu = node.ControlDataCollection.OfType<MenuData>().FirstOrDefault(md => md.Label == header);

                if (menu == null)
                {
                    menu = new MenuData(header);

                    node.Add(menu);
                }

                node = menu;
            }

            return node;
        }
    }
}
