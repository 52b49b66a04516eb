using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Common.Cad.SpatialIndex
{
    /// <summary>
    /// R-tree spatial index of items that carry their own envelope. Items are found by envelope
    /// overlap. Inserting splits an overfull node by the axis and position that give the least
    /// margin and overlap; BulkLoad packs many items at once into a well-filled tree (sort-tile
    /// packing), which is much faster than inserting them one by one.
    /// </summary>
    public class RBush<T> : ISpatialDatabase<T>, ISpatialIndex<T> where T : ISpatialData
    {
        private const int DefaultMaxEntries = 9;
        private const int MinimumMaxEntries = 4;
        private const int MinimumMinEntries = 2;
        private const double DefaultFillFactor = 0.4;

        private static readonly IComparer<ISpatialData> CompareMinX =
            Comparer<ISpatialData>.Create((x, y) => x.Envelope.MinX.CompareTo(y.Envelope.MinX));

        private static readonly IComparer<ISpatialData> CompareMinY =
            Comparer<ISpatialData>.Create((x, y) => x.Envelope.MinY.CompareTo(y.Envelope.MinY));

        private readonly int maxEntries;
        private readonly int minEntries;

        private Node root;

        public RBush() : this(DefaultMaxEntries)
        {
        }

        /// <summary>
        /// maxEntries is the most children a node holds before it splits; it is raised to at
        /// least 4.
        /// </summary>
        public RBush(int maxEntries)
        {
            this.maxEntries = Math.Max(MinimumMaxEntries, maxEntries);
            minEntries = Math.Max(MinimumMinEntries, (int)Math.Ceiling(this.maxEntries * DefaultFillFactor));
            Clear();
        }

        /// <summary>
        /// A tree bulk-loaded with the items.
        /// </summary>
        public RBush(IEnumerable<T> items, int maxEntries) : this(maxEntries)
        {
            BulkLoad(items);
        }

        public int Count { get; private set; }

        /// <summary>
        /// Bounds of everything in the tree; Envelope.EmptyBounds when the tree is empty.
        /// </summary>
        public ref readonly Envelope Envelope => ref root.Envelope;

        public void Clear()
        {
            root = new Node(new List<ISpatialData>(), 1);
            Count = 0;
        }

        /// <summary>
        /// Every item in the tree.
        /// </summary>
        public IReadOnlyList<T> Search()
        {
            var result = new List<T>(Count);
            CollectAll(root, result);
            return result;
        }

        /// <summary>
        /// Items whose envelope overlaps the box; touching edges count as overlapping.
        /// </summary>
        public IReadOnlyList<T> Search(in Envelope boundingBox)
        {
            var result = new List<T>();
            if (!root.Envelope.Intersects(boundingBox))
            {
                return result;
            }

            var stack = new Stack<Node>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                var node = stack.Pop();
                foreach (var child in node.Children)
                {
                    if (!boundingBox.Intersects(child.Envelope))
                    {
                        continue;
                    }

                    if (node.IsLeaf)
                    {
                        result.Add((T)child);
                    }
                    else if (boundingBox.Contains(child.Envelope))
                    {
                        // Everything below a wholly covered node matches, so no further tests.
                        CollectAll((Node)child, result);
                    }
                    else
                    {
                        stack.Push((Node)child);
                    }
                }
            }

            return result;
        }

        public void Insert(T item)
        {
            Insert(item, 1);
            Count++;
        }

        /// <summary>
        /// Adds all items at once. Into an empty tree the items are packed directly; otherwise the
        /// packed items are merged into the existing tree as one subtree.
        /// </summary>
        public void BulkLoad(IEnumerable<T> items)
        {
            if (items == null)
            {
                return;
            }

            var data = items.Cast<ISpatialData>().ToList();
            if (data.Count == 0)
            {
                return;
            }

            // A few items into a small tree are simply inserted.
            if (data.Count < minEntries)
            {
                foreach (var item in data)
                {
                    Insert(item, 1);
                }

                Count += data.Count;
                return;
            }

            var tree = BuildTree(data);
            Count += data.Count;

            if (root.Children.Count == 0)
            {
                root = tree;
            }
            else if (root.Height == tree.Height)
            {
                // Same height: both become children of a new root.
                root = new Node(new List<ISpatialData> { root, tree }, root.Height + 1);
            }
            else
            {
                if (root.Height < tree.Height)
                {
                    var swap = root;
                    root = tree;
                    tree = swap;
                }

                // The lower tree goes in as a subtree at the level where it fits.
                Insert(tree, tree.Height + 1);
            }
        }

        /// <summary>
        /// Removes the item (matched by Equals) if the tree holds it; otherwise nothing changes.
        /// </summary>
        public void Delete(T item)
        {
            if (item == null || !root.Envelope.Contains(item.Envelope))
            {
                return;
            }

            var path = new List<Node>();
            if (!FindPath(root, item, path))
            {
                return;
            }

            var leaf = path[path.Count - 1];
            var comparer = EqualityComparer<T>.Default;
            var index = leaf.Children.FindIndex(c => comparer.Equals((T)c, item));
            leaf.Children.RemoveAt(index);
            Count--;

            if (Count == 0)
            {
                Clear();
                return;
            }

            // Empty nodes are dropped from their parents, and every envelope on the path shrinks
            // to what is left below it.
            for (var i = path.Count - 1; i >= 0; i--)
            {
                var node = path[i];
                if (node.Children.Count == 0 && i > 0)
                {
                    path[i - 1].Children.Remove(node);
                }
                else
                {
                    node.ResetEnvelope();
                }
            }

            // A root left with a single child node is replaced by that child.
            while (!root.IsLeaf && root.Children.Count == 1)
            {
                root = (Node)root.Children[0];
            }
        }

        private static void CollectAll(Node node, List<T> result)
        {
            var stack = new Stack<Node>();
            stack.Push(node);
            while (stack.Count > 0)
            {
                var current = stack.Pop();
                if (current.IsLeaf)
                {
                    foreach (var child in current.Children)
                    {
                        result.Add((T)child);
                    }
                }
                else
                {
                    foreach (var child in current.Children)
                    {
                        stack.Push((Node)child);
                    }
                }
            }
        }

        private static bool FindPath(Node node, T item, List<Node> path)
        {
            path.Add(node);
            if (node.IsLeaf)
            {
                var comparer = EqualityComparer<T>.Default;
                if (node.Children.Any(c => comparer.Equals((T)c, item)))
                {
                    return true;
                }
            }
            else
            {
                foreach (var child in node.Children)
                {
                    if (child.Envelope.Contains(item.Envelope) && FindPath((Node)child, item, path))
                    {
                        return true;
                    }
                }
            }

            path.RemoveAt(path.Count - 1);
            return false;
        }

        /// <summary>
        /// Puts data into a node of the given height (1 for items, higher for subtrees), then
        /// splits overfull nodes from there up to the root.
        /// </summary>
        private void Insert(ISpatialData data, int level)
        {
            var envelope = data.Envelope;
            var path = new List<Node>();
            var node = root;
            while (true)
            {
                path.Add(node);
                if (node.Height <= level)
                {
                    break;
                }

                node = ChooseSubtree(node, envelope);
            }

            node.Add(data);
            for (var i = path.Count - 2; i >= 0; i--)
            {
                path[i].Extend(envelope);
            }

            for (var i = path.Count - 1; i >= 0; i--)
            {
                if (path[i].Children.Count <= maxEntries)
                {
                    break;
                }

                var sibling = Split(path[i]);
                if (i == 0)
                {
                    root = new Node(new List<ISpatialData> { path[0], sibling }, path[0].Height + 1);
                }
                else
                {
                    path[i - 1].Add(sibling);
                }
            }
        }

        /// <summary>
        /// The child that needs the least enlargement to take the envelope; ties go to the
        /// smaller child.
        /// </summary>
        private static Node ChooseSubtree(Node node, in Envelope envelope)
        {
            Node best = null;
            var minEnlargement = double.PositiveInfinity;
            var minArea = double.PositiveInfinity;

            foreach (var child in node.Children)
            {
                var area = child.Envelope.Area;
                var enlargement = child.Envelope.Extend(envelope).Area - area;

                if (enlargement < minEnlargement || (enlargement == minEnlargement && area < minArea))
                {
                    minEnlargement = enlargement;
                    minArea = area;
                    best = (Node)child;
                }
            }

            return best ?? (Node)node.Children[0];
        }

        /// <summary>
        /// Moves the upper part of an overfull node's children into a new sibling node, which is
        /// returned.
        /// </summary>
        private Node Split(Node node)
        {
            var children = node.Children;
            var count = children.Count;

            // The axis whose distributions have the smaller total margin gives squarer nodes.
            children.Sort(CompareMinX);
            var marginX = AllDistributionsMargin(children);
            children.Sort(CompareMinY);
            var marginY = AllDistributionsMargin(children);
            if (marginX < marginY)
            {
                children.Sort(CompareMinX);
            }

            var splitIndex = ChooseSplitIndex(children);

            var sibling = new Node(children.GetRange(splitIndex, count - splitIndex), node.Height);
            children.RemoveRange(splitIndex, count - splitIndex);
            node.ResetEnvelope();
            return sibling;
        }

        private double AllDistributionsMargin(List<ISpatialData> children)
        {
            var count = children.Count;
            var margin = 0.0;

            var left = Envelope.EmptyBounds;
            for (var i = 0; i < count; i++)
            {
                left = left.Extend(children[i].Envelope);
                if (i + 1 >= minEntries && i + 1 <= count - minEntries)
                {
                    margin += left.Margin;
                }
            }

            var right = Envelope.EmptyBounds;
            for (var i = count - 1; i >= 0; i--)
            {
                right = right.Extend(children[i].Envelope);
                if (i >= minEntries && i <= count - minEntries)
                {
                    margin += right.Margin;
                }
            }

            return margin;
        }

        /// <summary>
        /// The split with the least overlap between the two halves; ties go to the least total
        /// area. Each half keeps at least minEntries children.
        /// </summary>
        private int ChooseSplitIndex(List<ISpatialData> children)
        {
            var count = children.Count;
            var bestIndex = count - minEntries;
            var minOverlap = double.PositiveInfinity;
            var minArea = double.PositiveInfinity;

            for (var index = minEntries; index <= count - minEntries; index++)
            {
                var first = GetEnclosingEnvelope(children, 0, index);
                var second = GetEnclosingEnvelope(children, index, count);

                var overlap = first.IntersectionArea(second);
                var area = first.Area + second.Area;

                if (overlap < minOverlap || (overlap == minOverlap && area < minArea))
                {
                    minOverlap = overlap;
                    minArea = area;
                    bestIndex = index;
                }
            }

            return bestIndex;
        }

        private Node BuildTree(List<ISpatialData> data)
        {
            var height = (int)Math.Ceiling(Math.Log(data.Count) / Math.Log(maxEntries));
            height = Math.Max(1, height);
            var rootMaxEntries = (int)Math.Ceiling(data.Count / Math.Pow(maxEntries, height - 1));
            return BuildNodes(data, 0, data.Count - 1, height, rootMaxEntries);
        }

        /// <summary>
        /// Packs data[left..right] into a subtree of the given height: sorted into vertical slices
        /// by X, each slice sorted by Y and cut into runs that become the child nodes.
        /// </summary>
        private Node BuildNodes(List<ISpatialData> data, int left, int right, int height, int nodeMaxEntries)
        {
            var count = right - left + 1;

            if (count <= nodeMaxEntries)
            {
                if (height <= 1)
                {
                    return new Node(data.GetRange(left, count), 1);
                }

                // Too few items to fill this level: a single child keeps every leaf at the same
                // depth.
                return new Node(new List<ISpatialData> { BuildNodes(data, left, right, height - 1, maxEntries) }, height);
            }

            data.Sort(left, count, CompareMinX);

            var nodeSize = (count + nodeMaxEntries - 1) / nodeMaxEntries;
            var sliceSize = nodeSize * (int)Math.Ceiling(Math.Sqrt(nodeMaxEntries));

            var children = new List<ISpatialData>();
            for (var sliceStart = left; sliceStart <= right; sliceStart += sliceSize)
            {
                var sliceEnd = Math.Min(sliceStart + sliceSize - 1, right);
                data.Sort(sliceStart, sliceEnd - sliceStart + 1, CompareMinY);

                for (var nodeStart = sliceStart; nodeStart <= sliceEnd; nodeStart += nodeSize)
                {
                    var nodeEnd = Math.Min(nodeStart + nodeSize - 1, sliceEnd);
                    children.Add(BuildNodes(data, nodeStart, nodeEnd, height - 1, maxEntries));
                }
            }

            return new Node(children, height);
        }

        private static Envelope GetEnclosingEnvelope(List<ISpatialData> items, int start, int end)
        {
            var envelope = Envelope.EmptyBounds;
            for (var i = start; i < end; i++)
            {
                envelope = envelope.Extend(items[i].Envelope);
            }

            return envelope;
        }

        /// <summary>
        /// A tree node: at height 1 its children are the items, above that they are nodes.
        /// </summary>
        private sealed class Node : ISpatialData
        {
            private Envelope envelope;

            public Node(List<ISpatialData> children, int height)
            {
                Children = children;
                Height = height;
                ResetEnvelope();
            }

            public List<ISpatialData> Children { get; }

            public int Height { get; }

            public bool IsLeaf => Height == 1;

            public ref readonly Envelope Envelope => ref envelope;

            public void Add(ISpatialData child)
            {
                Children.Add(child);
                envelope = envelope.Extend(child.Envelope);
            }

            public void Extend(in Envelope other)
            {
                envelope = envelope.Extend(other);
            }

            public void ResetEnvelope()
            {
                envelope = GetEnclosingEnvelope(Children, 0, Children.Count);
            }
        }
    }
}
