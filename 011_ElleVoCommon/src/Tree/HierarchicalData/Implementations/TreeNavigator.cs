/*
 * Stateless helpers that walk a tree through Parent links and through the root's GetFlatChildren
 * map keyed by Id. They build a node's path, look nodes up by Id or predicate, and measure a
 * node's depth below a given root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Tree.HierarchicalData.Abstractions;

namespace ElleVo.Common.Tree.HierarchicalData.Implementations
{
    public class TreeNavigator
    {
        public string[] GetNodeFullPath(INode node)
        {
            // Walks up through Parent, inserting each part at the front, so the result runs from
            // the topmost ancestor down to the node; e.g. "a" > "b" > "c" gives ["a","b","c"].
            List<string> res = [node.PathPart];
            IStructuralNode tmp = node.Parent;
            while (tmp != null)
            {
                res.Insert(0, tmp.PathPart);
                tmp = tmp.Parent;
            }

            return [.. res];
        }

        public INode SearchById(IStructuralNode root, Guid id)
        {
            // A null root, or an Id absent from the map, returns null.
            return root != null && root.GetFlatChildren().ContainsKey(id) ? root.GetFlatChildren()[id] : null;
        }

        public IList<INode> Search(IStructuralNode root, Func<INode, bool> predicate)
        {
            IReadOnlyDictionary<Guid, INode> nodes = root?.GetFlatChildren();
            // A null root yields an empty list rather than null.
            return nodes?.Where(entry => predicate(entry.Value)).Select(entry => entry.Value).ToList() ?? [];
        }

        public int FindNodeDepth(IStructuralNode root, INode node)
        {
            if (SearchById(root, node.Id) != null)
            {
                int depth = 0;
                IStructuralNode parent = node.Parent;
                while (parent != null)
                {
                    // Counts parent steps up to and including root, so a direct child of root
                    // gives 1 and a grandchild gives 2.
                    depth++;
                    if (parent.Id == root.Id) break;
                    parent = parent.Parent;
                }

                return depth;
            }

            // A node not found under root, or a null root, also gives 0.
            return 0;
        }
    }
}
