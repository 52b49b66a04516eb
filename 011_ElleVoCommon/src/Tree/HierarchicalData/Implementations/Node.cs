/*
 * Base class for tree nodes with a fixed Guid, name, path segment and node type, a settable parent
 * and a three-state check flag. Changing Parent keeps the parents' child lists in step, and
 * setting IsChecked hands off to the subclass with child and parent updates both on.
 */
using System;
using System.Linq;
using System.Windows;
using ElleVo.Common.Tree.HierarchicalData.Abstractions;
using ElleVo.Common.ViewModel;

namespace ElleVo.Common.Tree.HierarchicalData.Implementations
{
    public abstract class Node : BindableObject, INode
    {
        protected Node(Guid id, string name, string pathPart, NodeType type, IStructuralNode parent)
        {
            Id = id;
            Name = name;
            PathPart = pathPart;
            Type = type;
            Parent = parent;
        }

        private IStructuralNode _parent;
        protected bool? _isChecked = false;

        public Guid Id { get; }
        public string Name { get; }
        public string PathPart { get; }
        public NodeType Type { get; }

        public IStructuralNode Parent
        {
            get => _parent;
            set
            {
                // The node leaves its old parent and joins the new one only if no child there
                // already has the same Id. Setting null removes the node from the old parent.
                if (_parent != value)
                {
                    if (_parent != null && value != null)
                        _parent.RemoveChild(this);
                    if (value != null && value.Children.All(c => c.Id != Id))
                        value.AddChild(this);
                    else if (value == null)
                        _parent.RemoveChild(this);
                    _parent = value;
                }
            }
        }

        public bool? IsChecked
        {
            get => _isChecked;
            set => SetIsChecked(value, true, true);
        }

        public abstract void SetIsChecked(bool? value, bool updateChildren, bool updateParent);
    }
}
