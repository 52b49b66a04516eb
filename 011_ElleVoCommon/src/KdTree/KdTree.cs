/*
 * Stores points of a fixed dimension count, each with a value, and finds the nearest of them to a
 * search point. AddPoint walks from the root down to a leaf, widening every node's bounding box on
 * the way, and splits the leaf once it holds more than bucketCapacity points. NearestNeighbors
 * walks the nodes depth first, keeping the best candidates so far in a max-heap keyed by distance.
 * It skips every node whose box is farther than maxDistance, or no nearer than the worst candidate
 * once the heap is full. The heap is then emptied into arrays ordered nearest first.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.KdTree.DistanceFunctions;

namespace ElleVo.Common.KdTree
{
    /// <summary>
    /// A k-d tree of points with a value of type T at each point. Leaves hold up to a bucket of
    /// points; a full bucket is split at the median of its widest dimension, so points added in
    /// sorted order (grids, scans) still give a balanced tree.
    /// Distances are those of the distance function given to the search, by default the squared
    /// Euclidean distance, so a maximum distance is a squared radius.
    /// </summary>
    public class KdTree<T>
    {
        private readonly int dimensions;
        private readonly int bucketCapacity;
        /// <summary>
        /// The root starts as an empty leaf and becomes an inner node at its first split, but the
        /// reference itself never changes.
        /// </summary>
        private readonly Node root;

        public KdTree(int dimensions, int bucketCapacity = 24)
        {
            if (dimensions < 1)
                throw new ArgumentOutOfRangeException(nameof(dimensions));
            if (bucketCapacity < 1)
                throw new ArgumentOutOfRangeException(nameof(bucketCapacity));
            this.dimensions = dimensions;
            this.bucketCapacity = bucketCapacity;
            root = new Node(dimensions, bucketCapacity);
        }

        public int Dimensions => dimensions;

        /// <summary>
        /// Every point added is counted at the root: leaves count in Add, inner nodes count in
        /// Extend.
        /// </summary>
        public int Size => root.Count;

        public void AddPoint(double[] point, T value)
        {
            if (point == null)
                throw new ArgumentNullException(nameof(point));
            if (point.Length != dimensions)
                throw new ArgumentException("The point has " + point.Length + " dimensions, the tree " + dimensions + ".", nameof(point));

            // The tree keeps its own copy, so later changes to the caller's array cannot move a
            // stored point outside the bounding boxes that hold it.
            var copy = (double[])point.Clone();
            var node = root;
            while (true)
            {
                // Each node on the path takes the point into its box before the walk descends, so
                // every box bounds all points below it; the search's pruning depends on this.
                node.Extend(copy);
                if (node.IsLeaf)
                {
                    node.Add(copy, value);
                    // Split can return without splitting when all points are equal, so a leaf may
                    // hold more than bucketCapacity points.
                    if (node.Count > bucketCapacity)
                        node.Split(bucketCapacity);
                    return;
                }
                // A coordinate equal to SplitValue goes left, the same rule Split uses to share
                // out existing points.
                node = copy[node.SplitDimension] <= node.SplitValue ? node.Left : node.Right;
            }
        }

        /// <summary>
        /// The nearest points to <paramref name="searchPoint"/>, nearest first: at most
        /// <paramref name="maxReturned"/> of them, and where <paramref name="maxDistance"/> is not
        /// negative, only those whose distance is at most that.
        /// </summary>
        public NearestNeighbour<T> NearestNeighbors(double[] searchPoint, int maxReturned, double maxDistance = -1)
        {
            return NearestNeighbors(searchPoint, new SquareEuclideanDistanceFunction(), maxReturned, maxDistance);
        }

        public NearestNeighbour<T> NearestNeighbors(double[] searchPoint, IDistanceFunction distanceFunction, int maxReturned, double maxDistance = -1)
        {
            if (searchPoint == null)
                throw new ArgumentNullException(nameof(searchPoint));
            if (searchPoint.Length != dimensions)
                throw new ArgumentException("The point has " + searchPoint.Length + " dimensions, the tree " + dimensions + ".", nameof(searchPoint));
            if (distanceFunction == null)
                throw new ArgumentNullException(nameof(distanceFunction));

            // maxReturned of zero or less, or an empty tree, leaves the heap empty and gives an
            // empty result.
            var found = new MaxHeap();
            if (maxReturned > 0 && root.Count > 0)
            {
                var stack = new Stack<Node>();
                stack.Push(root);
                while (stack.Count > 0)
                {
                    var node = stack.Pop();
                    // The least distance any point inside the node's box can have: for the squared
                    // Euclidean distance, search point (0,0) and box x 3..5, y -1..1 give 3² + 0²
                    // = 9.
                    double bound = distanceFunction.DistanceToRectangle(searchPoint, node.Minimum, node.Maximum);
                    if (maxDistance >= 0 && bound > maxDistance)
                        continue;
                    // Once the heap is full, a box no nearer than the worst candidate cannot hold
                    // a better point; an equal distance is not taken either, so earlier-found
                    // points win ties.
                    if (found.Count >= maxReturned && bound >= found.MaxKey)
                        continue;

                    if (node.IsLeaf)
                    {
                        for (int i = 0; i < node.Count; i++)
                        {
                            double d = distanceFunction.Distance(searchPoint, node.Points[i]);
                            // A negative maxDistance means no limit.
                            if (maxDistance >= 0 && d > maxDistance)
                                continue;
                            if (found.Count < maxReturned)
                            {
                                found.Push(d, node.Values[i]);
                            }
                            else if (d < found.MaxKey)
                            {
                                found.Pop();
                                found.Push(d, node.Values[i]);
                            }
                        }
                    }
                    else
                    {
                        // The nearer child is pushed last so that it is searched first.
                        if (searchPoint[node.SplitDimension] <= node.SplitValue)
                        {
                            stack.Push(node.Right);
                            stack.Push(node.Left);
                        }
                        else
                        {
                            stack.Push(node.Left);
                            stack.Push(node.Right);
                        }
                    }
                }
            }

            // The heap gives up the farthest candidate first, so the arrays are filled from the
            // end. With keys 1, 4 and 9, 9 goes to index 2, 4 to index 1 and 1 to index 0. MaxKey
            // is read before Pop removes that entry.
            var distances = new double[found.Count];
            var values = new T[found.Count];
            for (int i = found.Count - 1; i >= 0; i--)
            {
                distances[i] = found.MaxKey;
                values[i] = found.Pop();
            }
            return new NearestNeighbour<T>(values, distances);
        }

        private sealed class Node
        {
            public Node(int dimensions, int capacity)
            {
                Minimum = new double[dimensions];
                Maximum = new double[dimensions];
                Points = new List<double[]>(capacity + 1);
                Values = new List<T>(capacity + 1);
            }

            public double[] Minimum { get; }
            public double[] Maximum { get; }
            public List<double[]> Points { get; private set; }
            public List<T> Values { get; private set; }
            public int Count { get; private set; }
            public bool IsLeaf => Left == null;
            public int SplitDimension { get; private set; }
            public double SplitValue { get; private set; }
            public Node Left { get; private set; }
            public Node Right { get; private set; }

            /// <summary>
            /// While Count is 0 the point itself becomes the box. A leaf's Count grows in Add,
            /// which follows Extend, and an inner node's Count grows here.
            /// </summary>
            public void Extend(double[] point)
            {
                for (int i = 0; i < point.Length; i++)
                {
                    if (Count == 0 || point[i] < Minimum[i])
                        Minimum[i] = point[i];
                    if (Count == 0 || point[i] > Maximum[i])
                        Maximum[i] = point[i];
                }
                if (!IsLeaf)
                    Count++;
            }

            public void Add(double[] point, T value)
            {
                Points.Add(point);
                Values.Add(value);
                Count++;
            }

            public void Split(int capacity)
            {
                // Starting below zero lets a first dimension of width 0 be chosen, so only a
                // bucket whose points are all equal leaves widest at 0.
                int dim = 0;
                double widest = -1;
                for (int i = 0; i < Minimum.Length; i++)
                {
                    double width = Maximum[i] - Minimum[i];
                    if (width > widest)
                    {
                        widest = width;
                        dim = i;
                    }
                }
                // All points equal: keep them in one (larger) bucket.
                if (!(widest > 0))
                    return;

                var coords = new double[Points.Count];
                for (int i = 0; i < coords.Length; i++)
                    coords[i] = Points[i][dim];
                Array.Sort(coords);
                // The lower median: with 25 points, index 12.
                double split = coords[(coords.Length - 1) / 2];
                // The median can equal the maximum when many points share it: split below it then.
                if (split >= Maximum[dim])
                {
                    // Example: coordinates 1, 2, 5, 5, 5 with maximum 5 give a median of 5, so j
                    // steps back to 1 and the split value is 2. Left gets 1 and 2, right gets the
                    // three 5s. Because the widest dimension has some coordinate below its
                    // maximum, the split value is always below the maximum and neither child is
                    // empty.
                    int j = (coords.Length - 1) / 2;
                    while (j > 0 && coords[j] >= Maximum[dim])
                        j--;
                    split = coords[j];
                }

                var left = new Node(Minimum.Length, capacity);
                var right = new Node(Minimum.Length, capacity);
                for (int i = 0; i < Points.Count; i++)
                {
                    // The split value is at least the minimum and below the maximum, so both
                    // children receive points.
                    var target = Points[i][dim] <= split ? left : right;
                    target.Extend(Points[i]);
                    target.Add(Points[i], Values[i]);
                }

                SplitDimension = dim;
                SplitValue = split;
                Left = left;
                Right = right;
                // An inner node keeps only its box, count and children; the points now live in the
                // two new leaves.
                Points = null;
                Values = null;
            }
        }

        /// <summary>
        /// A binary max-heap stored as two parallel lists, where a key and its item share an index
        /// and the parent of index i is at (i - 1) / 2. MaxKey and Pop assume the heap is not
        /// empty.
        /// </summary>
        private sealed class MaxHeap
        {
            private readonly List<double> keys = new List<double>();
            private readonly List<T> items = new List<T>();

            public int Count => keys.Count;

            public double MaxKey => keys[0];

            public void Push(double key, T item)
            {
                keys.Add(key);
                items.Add(item);
                int i = keys.Count - 1;
                while (i > 0)
                {
                    int parent = (i - 1) / 2;
                    // Sifting up stops once the parent's key is at least the new key, so the
                    // largest key stays at index 0.
                    if (keys[parent] >= keys[i])
                        break;
                    Swap(i, parent);
                    i = parent;
                }
            }

            public T Pop()
            {
                T top = items[0];
                int last = keys.Count - 1;
                // The last entry is moved to the top and the old top is removed; the loop below
                // then sifts the moved entry down below any larger child.
                Swap(0, last);
                keys.RemoveAt(last);
                items.RemoveAt(last);
                int i = 0;
                while (true)
                {
                    int l = 2 * i + 1, r = l + 1, largest = i;
                    if (l < keys.Count && keys[l] > keys[largest])
                        largest = l;
                    if (r < keys.Count && keys[r] > keys[largest])
                        largest = r;
                    if (largest == i)
                        break;
                    Swap(i, largest);
                    i = largest;
                }
                return top;
            }

            private void Swap(int a, int b)
            {
                double k = keys[a];
                keys[a] = keys[b];
                keys[b] = k;
                T t = items[a];
                items[a] = items[b];
                items[b] = t;
            }
        }
    }
}
