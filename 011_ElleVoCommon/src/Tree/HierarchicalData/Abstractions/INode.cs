using System;
using System.ComponentModel.Composition;

namespace ElleVo.Common.Tree.HierarchicalData.Abstractions
{
    /// <summary>
    /// An interface representing a component node. Different types of components will implement
    /// this interface and the <seealso cref="IStructuralNode"/> or <seealso cref="ILeafNode"/>
    /// interfaces.
    /// </summary>
    public interface INode
    {
        /// <summary>
        /// An ID which is provided by the component node source.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// The friendly name for presentation.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// String which is used when composing a file path.
        /// </summary>
        string PathPart { get; }

        /// <summary>
        /// General node type.
        /// </summary>
        NodeType Type { get; }

        /// <summary>
        /// A reference to the parent node.
        /// </summary>
        IStructuralNode Parent { get; set; }


        /// <summary>
        /// Three-state check: null means the node's children are only partly checked.
        /// </summary>
        bool? IsChecked { get; }

        /// <summary>
        /// The flags decide whether the change spreads down to the children and up to the parent.
        /// </summary>
        void SetIsChecked(bool? value, bool updateChildren, bool updateParent);
    }
}
