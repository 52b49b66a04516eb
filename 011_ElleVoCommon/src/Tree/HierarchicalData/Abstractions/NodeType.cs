/*
 * Structural or leaf node. No member has the value 0, so default(NodeType) matches neither of
 * them.
 */
using System.ComponentModel.Composition;

namespace ElleVo.Common.Tree.HierarchicalData.Abstractions
{
    public enum NodeType
    {
        Structural = 1,
        Leaf = 2
    }
}
