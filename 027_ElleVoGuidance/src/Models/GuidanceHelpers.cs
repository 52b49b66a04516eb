/*
 * Builds a tree of GuidanceSource nodes from a guidance object hierarchy for use in selection
 * lists. A child is kept only if some object in its AllItemsInHierarchy matches the selection
 * predicate. A second predicate decides separately whether each kept node can be picked. Every
 * node gets the same command, with its own guidance object as the command parameter. The ordered
 * variant also sorts the children by name at every level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.NavViewCore.Guidance;

namespace ElleVo.Guidance.Models
{
    public static class GuidanceHelpers
    {
        public static IEnumerable<IGuidanceObject> GetChildren(IGuidanceObject dataSource,
            Func<IGuidanceObject, bool> predicate)
        {
            // Example: a child is pruned together with its whole subtree when nothing in its
            // AllItemsInHierarchy satisfies the predicate, and it is kept when any single item
            // there does.
            return dataSource.Children.Where(ds => ds.AllItemsInHierarchy.Any(predicate));
        }

        public static GuidanceSource CreateItem(IGuidanceObject guidanceObject,
            Func<IGuidanceObject, bool> selectionPredicate, Func<IGuidanceObject, bool> selectablePredicate,
            System.Windows.Input.ICommand command = null)
        {
            // Recursion runs only on children that passed the filter, and the node passed in is
            // always returned, even when it fails the selection predicate itself.
            var children = GetChildren(guidanceObject, selectionPredicate)
                .Select(i => CreateItem(i, selectionPredicate, selectablePredicate, command)).ToList();

            return new GuidanceSource
            {
                Name = guidanceObject.Name,
                GuidanceObject = guidanceObject,
                Children = children,
                IsSelectable = selectablePredicate.Invoke(guidanceObject),
                Command = command,
                CommandParameter = guidanceObject
            };
        }

        public static GuidanceSource CreateItemOrderedByName(IGuidanceObject guidanceObject,
            Func<IGuidanceObject, bool> selectionPredicate, Func<IGuidanceObject, bool> selectablePredicate,
            System.Windows.Input.ICommand command = null)
        {
            // Each level's children are built recursively and then sorted by Name before they are
            // stored.
            var children = GetChildren(guidanceObject, selectionPredicate)
                .Select(i => CreateItemOrderedByName(i, selectionPredicate, selectablePredicate, command)).OrderBy(o => o.Name).ToList();

            return new GuidanceSource
            {
                Name = guidanceObject.Name,
                GuidanceObject = guidanceObject,
                Children = children,
                IsSelectable = selectablePredicate.Invoke(guidanceObject),
                Command = command,
                CommandParameter = guidanceObject
            };
        }
    }
}
