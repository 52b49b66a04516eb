/*
 * Checks that AddChild re-parents a node: the child built under oldParent is gone from that node's
 * Children, sits only in newParent's, and its Parent now points at newParent.
 */
using System;
using ElleVo.Common.Tree.HierarchicalData.Implementations;
using Xunit;

namespace ElleVo.Common.Tests
{
    public class NodeTests
    {
        [Fact]
        public void ANodeMovedToAnotherParentLeavesTheOldOne()
        {
            var oldParent = new StructuralNode(Guid.NewGuid(), "a", "a", null, null);
            var newParent = new StructuralNode(Guid.NewGuid(), "b", "b", null, null);
            var child = new StructuralNode(Guid.NewGuid(), "c", "c", oldParent, null);

            newParent.AddChild(child);

            Assert.Empty(oldParent.Children);
            Assert.Single(newParent.Children);
            Assert.Same(newParent, child.Parent);
        }
    }
}
