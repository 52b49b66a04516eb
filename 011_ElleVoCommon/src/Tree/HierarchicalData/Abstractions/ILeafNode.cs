using System.ComponentModel.Composition;

namespace ElleVo.Common.Tree.HierarchicalData.Abstractions
{
    /// <summary>
    /// Interface for an component node which can not have child nodes. Examples of this
    /// type of node might be a card or datum value.
    /// </summary>
    public interface ILeafNode : INode
    {
        /// <summary>
        /// The data item the leaf carries.
        /// </summary>
        Payload Payload { get; }
    }

    /// <summary>
    /// A typed view of the leaf; because it is covariant, a specific leaf can be used as a more
    /// general one.
    /// </summary>
    public interface ILeafNode<out TPayload> : ILeafNode, INode where TPayload : Payload
    {
        new TPayload Payload { get; }
    }
}
