using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Tree.HierarchicalData.Implementations;

namespace ElleVo.Common.Tree
{
    public static class StructuralNodeExtensions
    {
        /// <summary>
        /// Builds a tree whose branches come from category paths and whose leaves are the items.
        /// Sibling order follows the sorted category key.
        /// </summary>
        public static HierarchicalData.Implementations.StructuralNode CreateStructuralNode<T>
            (this IEnumerable<T> items, string rootName, Func<T, string> categorySelector) where T : IUniqueName
        {
            var root = new HierarchicalData.Implementations.StructuralNode(Guid.NewGuid(), rootName, rootName, null, null);
            // Items with a null category go under "Default". Sorting makes the branch creation
            // order deterministic.
            var groupedByCategory = items.GroupBy(i => categorySelector(i) ?? "Default").OrderBy(i => i.Key);
            // Layers are contained in subsystem categories [A:B;C;D]
            foreach (var category in groupedByCategory)
            {
                // Start at the root and work our way down
                var current = root;
                // Create the entire category tree if needed
                foreach (var section in category.Key.Split(':', ';', ','))
                {
                    // Create a unique Id for each section entry keyed by the subsystem tag/abbreviation
                    var layerId = GuidUtility.Create(current.Id, section);
                    // Check if we already have the section (GUID) present
                    if (current.Children.OfType<HierarchicalData.Implementations.StructuralNode>()
                            .FirstOrDefault(i => i.Id == layerId) is { } child)
                    {
                        current = child;
                    }
                    else
                    {
                        // if not create the section
                        var node = new HierarchicalData.Implementations.StructuralNode(layerId, section, section, null, null);
                        current.AddChild(node);
                        current = node;
                    }
                }

                // Add the actual data collection to the deepest section
                foreach (var payload in category)
                {
                    // Each leaf takes the item's Id. It is added without a duplicate check, so the
                    // same item listed twice gives two leaves.
                    var node = new LeafNode<HierarchicalData.Abstractions.Payload<T>>(payload.Id, payload.Name, payload.Name, null, 
                        new HierarchicalData.Abstractions.Payload<T>(payload));
                    current.AddChild(node);
                }
            }

            return root;
        }
    }
}
