/*
 * Tree leaf carrying a typed payload that registers itself with its parent during construction;
 * when its check state changes it can ask the parent to re-evaluate its own state, then raises an
 * IsChecked change notification.
 */
using System;

using ElleVo.Common.Tree.HierarchicalData.Abstractions;

namespace ElleVo.Common.Tree.HierarchicalData.Implementations
{
    public class LeafNode<TPayload> : Node, ILeafNode<TPayload> where TPayload: Payload
    {
        public LeafNode(Guid id, string name, string pathPart, IStructuralNode parent, TPayload payload) : base(id, name, pathPart, NodeType.Leaf, parent)
        {
            Payload = payload;
            // Payload is assigned first so the parent receives a leaf whose payload is already
            // set.
            if (parent != null) parent.AddChild(this);
        }

        Payload ILeafNode.Payload => Payload;

        public TPayload Payload { get; }

        /// <summary>
        /// updateChildren is ignored because a leaf has no children.
        /// </summary>
        public override void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (Equals(value, _isChecked)) return;
            _isChecked = value;

            if (updateParent && Parent != null) Parent.VerifyCheckState();
            OnPropertyChanged("IsChecked");
        }
    }
}
