using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace ElleVo.Common.Tree.HierarchicalData.Abstractions
{
    /// <summary>
    /// A component node which represents some arbitrary aggregation of one or more
    /// child nodes. An example might be a CardHolder.
    /// </summary>
    public interface IStructuralNode : INode
    {
        /// <summary>
        /// This event should be raised when adding any child node.
        /// </summary>
        event ChildNodeAddedEventHandler ChildNodeAdded;
        
        /// <summary>
        /// This event should be raised when a child node has been removed.
        /// </summary>
        /// <remarks>
        /// Only custom (non leaf) nodes are allowed to be removed.
        /// </remarks>
        event ChildNodeRemovedEventHandler ChildNodeRemoved;
        
        /// <summary>
        /// All child nodes.
        /// </summary>
        IReadOnlyCollection<INode> Children { get; }
        
        /// <summary>
        /// Adds the specified child node.
        /// </summary>
        /// <param name="child"></param>
        void AddChild(INode child);
        
        /// <summary>
        /// Removes the specified child node.
        /// </summary>
        /// <param name="child"></param>
        /// <remarks>
        /// Only custom (non leaf) nodes are allowed to be removed.
        /// </remarks>
        void RemoveChild(INode child);
        
        /// <summary>
        /// Returns a dictionary made up of the keys of type <see cref="Guid"/> from the 
        /// <see cref="INode.Id"/> property and values of type <see cref="INode"/> for this
        /// node and all of its children recursively.
        /// </summary>
        /// <returns></returns>
        IReadOnlyDictionary<Guid, INode> GetFlatChildren();

        /// <summary>
        /// Recomputes this node's check state from the states of its children.
        /// </summary>
        void VerifyCheckState();
    }
}
