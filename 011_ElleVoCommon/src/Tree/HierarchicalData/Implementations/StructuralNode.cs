/*
 * Keeps a node's children in an observable list that outside code sees only as read-only, raises
 * added and removed events, and keeps a three-state check value in step both ways. Setting a value
 * pushes it down to every child. Any change in the children is summed up again through
 * VerifyCheckState and passed on to the parent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ElleVo.Common.Tree.HierarchicalData.Abstractions;

namespace ElleVo.Common.Tree.HierarchicalData.Implementations
{
    /// <summary>
    /// A node holding child nodes. Its check state follows its children: checked when all are,
    /// unchecked when none are, and null (partly checked) otherwise.
    /// </summary>
    public class StructuralNode : Node, IStructuralNode
    {
        private readonly ObservableCollection<INode> _children = new ObservableCollection<INode>();

        public StructuralNode(Guid id, string name, string pathPart, IStructuralNode parent, IEnumerable<INode> children)
            : base(id, name, pathPart, NodeType.Structural, parent)
        {
            Children = new ReadOnlyObservableCollection<INode>(_children);
            if (children != null)
            {
                foreach (var child in children)
                {
                    AddChild(child);
                }
            }
        }

        public event ChildNodeAddedEventHandler ChildNodeAdded;
        public event ChildNodeRemovedEventHandler ChildNodeRemoved;

        public IReadOnlyCollection<INode> Children { get; }

        public void AddChild(INode child)
        {
            // A child already present (same Id) is not added again; Node.Parent and LeafNode both
            // call AddChild for the same node.
            if (child == null || _children.Any(c => c.Id == child.Id)) return;

            _children.Add(child);
            child.Parent = this;
            ChildNodeAdded?.Invoke(this, this, child);
            VerifyCheckState();
        }

        public void RemoveChild(INode child)
        {
            if (child == null || !_children.Remove(child)) return;

            // Parent is cleared only if it still points here, so a child already moved under
            // another node keeps its new parent.
            if (child.Parent == this) child.Parent = null;
            ChildNodeRemoved?.Invoke(this, this, child);
            VerifyCheckState();
        }

        public IReadOnlyDictionary<Guid, INode> GetFlatChildren()
        {
            var result = new Dictionary<Guid, INode>();
            // The result starts with this node itself and holds every descendant by Id; a repeated
            // Id keeps the last node met.
            AddFlat(this, result);
            return result;
        }

        public void VerifyCheckState()
        {
            // With no children the current state is left as it is.
            if (_children.Count == 0) return;

            // Example: children true, true, false give null; all true give true.
            bool? state = _children[0].IsChecked;
            for (var i = 1; i < _children.Count; i++)
            {
                if (_children[i].IsChecked != state)
                {
                    state = null;
                    break;
                }
            }

            // Children are not updated here, so the summed state is not pushed back down, but the
            // parent is asked to recompute.
            SetIsChecked(state, false, true);
        }

        public override void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            // Returning on an unchanged value ends the chain of parent recomputations once a level
            // stays the same.
            if (Equals(value, _isChecked)) return;
            _isChecked = value;

            // A partial state (null) is only ever computed from the children, never pushed down.
            if (updateChildren && value.HasValue)
            {
                foreach (var child in _children.ToList())
                {
                    // Passing updateParent false stops each child from making this node recompute
                    // while the loop runs.
                    child.SetIsChecked(value, true, false);
                }
            }

            if (updateParent && Parent != null) Parent.VerifyCheckState();
            OnPropertyChanged("IsChecked");
        }

        private static void AddFlat(INode node, Dictionary<Guid, INode> result)
        {
            result[node.Id] = node;
            if (node is IStructuralNode structural)
            {
                foreach (var child in structural.Children)
                {
                    AddFlat(child, result);
                }
            }
        }
    }
}
