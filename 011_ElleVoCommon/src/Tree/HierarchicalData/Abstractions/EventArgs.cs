/*
 * Handlers for tree child changes. Each receives the structural parent and the child that was
 * added or removed.
 */
namespace ElleVo.Common.Tree.HierarchicalData.Abstractions
{
    public delegate void ChildNodeAddedEventHandler(object sender, IStructuralNode node, INode added);
    public delegate void ChildNodeRemovedEventHandler(object sender, IStructuralNode node, INode removed);
}
