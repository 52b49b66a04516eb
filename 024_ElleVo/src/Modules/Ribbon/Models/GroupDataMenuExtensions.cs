/*
 * Walks or builds a chain of nested MenuData nodes inside a ribbon group, following a sequence of
 * labels. The first label is looked up among the group's direct MenuData children. Each later
 * label is looked up among the children of the node found or created in the step before, so
 * repeated calls with the same path reuse the existing menus. The deepest node is returned so
 * callers can add items to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Modules.Ribbon.Models
{
    public static class GroupDataMenuExtensions
    {
        /// <summary>
        /// Ensures the menu path.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="path">The path.</param>
        /// <exception cref="System.ArgumentException">
        /// Path must contain at least one element.;path
        /// </exception>
        /// <exception cref="System.ArgumentNullException"></exception>
        public static MenuData EnsureMenuPath(this GroupData group, IEnumerable<string> path)
        {
            if (group == null)
            {
                throw new ArgumentNullException("group");
            }

            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            using (var enumerator = path.GetEnumerator())
            {
                // An empty path is rejected, because there would be no first-level menu to return.
                if (!enumerator.MoveNext())
                {
                    throw new ArgumentException("Path must contain at least one element.", "path");
                }

                // Only MenuData children are matched by exact Label, so another control type with
                // the same label is ignored and a new menu is added beside it. For example, the
                // path File, Export finds or adds File in the group, then finds or adds Export
                // under File.
                var node = group.ControlDataCollection.OfType<MenuData>().FirstOrDefault(md => md.Label == enumerator.Current);

                if (node == null)
                {
                    node = new MenuData(enumerator.Current);

                    // GroupData.Add inserts by priority rather than appending.
                    group.Add(node);
                }

                while (enumerator.MoveNext())
                {
                    var tmp = node.ControlDataCollection.OfType<MenuData>().FirstOrDefault(md => md.Label == enumerator.Current);

                    if (tmp == null)
                    {
                        tmp = new MenuData(enumerator.Current);

                        node.Add(tmp);
                    }

                    node = tmp;
                }

                return node;
            }
        }
    }
}
