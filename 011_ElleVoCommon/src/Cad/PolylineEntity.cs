/*
 * Represents a polyline whose nodes may carry bulges, making each segment either a straight line
 * or a circular arc. Construction turns input nodes into PolylineNodeR values, each with a radius
 * derived from its bulge and the following node, and gathers bounds that include arc extents.
 * GetGeometry walks those nodes to build a StreamGeometry, using each node's radius for the
 * segment that leaves it. GetIndicesToRender returns node indices thinned by DouglasPeuker for a
 * display scale, caching results per tolerance after the helper Extensions class truncates it to
 * two significant digits.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common.Extensions;

namespace ElleVo.Common.Cad
{
    public class PolylineEntity : AutoCadEntity
    {
        /// <summary>
        /// Fewer than two nodes throws before any indexing. Closedness is inferred: a first and
        /// last node within 0.001 in both X and Y make the polyline closed.
        /// </summary>
        public static PolylineEntity Create(IList<PolylineNode> polylineNodes)
        {
            if (polylineNodes.Count < 2)
            {
                throw new System.ArgumentException("Polyline requires at least two nodes.");
            }
            var first = polylineNodes[0];
            var last = polylineNodes[polylineNodes.Count - 1];
            var closed = first.X.EQ(last.X, 0.001) && first.Y.EQ(last.Y, 0.001);
            return new PolylineEntity(polylineNodes, closed);
        }

        /// <summary>
        /// Plain points are converted one by one with the explicit PolylineNode conversion, then go
        /// through the bulge-aware constructor.
        /// </summary>
        public PolylineEntity(IList<Point> items, bool closed)
           : this(items.Select(i=>(PolylineNode)i).ToList(), closed)
        {
        }

        /// <summary>
        /// Reduced index lists keyed by truncated tolerance. The Lazy wrappers let GetOrAdd run
        /// each reduction at most once per key, even under concurrent calls.
        /// </summary>
        private readonly ConcurrentDictionary<double, Lazy<IList<int>>> renderIndicesCache =
            new ConcurrentDictionary<double, Lazy<IList<int>>>();
        /// <summary>
        /// Cache keys in insertion order, used to evict the oldest entry once the cache grows past
        /// five.
        /// </summary>
        private readonly ConcurrentQueue<double> renderIndicesOrder = new ConcurrentQueue<double>();
        private readonly List<PolylineNodeR> nodes;
        /// <summary>
        /// Index list 0..Count-1, built once on first use in a thread-safe way, and returned
        /// whenever no reduction is wanted.
        /// </summary>
        private readonly Lazy<IList<int>> lazyAllIndices;
        /// <summary>
        /// Last tolerance whose reduction kept at least 80% of the nodes; null until such a
        /// reduction happens.
        /// </summary>
        private double? minReductionTolerance;

        public PolylineEntity(IList<PolylineNode> items, bool closed)
        {
            if (items.Count < 2)
            {
                throw new System.ArgumentException("Polyline requires at least two nodes.");
            }

            Closed = closed;
            nodes = new List<PolylineNodeR>(items.Count);

            // As in the polygon, yMax collects the smallest Y and yMin the largest. The Rect built
            // at the end orders the corners itself.
            double xMin = double.MaxValue;
            double xMax = double.MinValue;
            double yMax = double.MaxValue;
            double yMin = double.MinValue;

            PolylineNodeR? previousNode = null;
            // The loop stops before the last item because each node's radius needs the following
            // node. The last item is added after the loop, in a way that depends on Closed.
            for (int i = 0; i < (items.Count - 1); i++)
            {
                var node = new PolylineNodeR
                {
                    X = items[i].X,
                    Y = items[i].Y,
                    Bulge = items[i].Bulge,
                    Radius = items[i].HasBulge ? PolylineHelpers.RadiusFromBulge(items[i], items[i + 1]) : 0
                };

                this.nodes.Add(node);

                if (node.HasRadius)
                {
                    this.HasCurves = true;
                }

                // The segment from the previous node to this one is an arc, so that curve's bounds
                // are used in place of this node's point.
                if (previousNode?.HasRadius == true)
                {
                    var bounds = previousNode.Value.GetCurveBounds(node);

                    if (bounds.Left < xMin) { xMin = bounds.Left; }
                    if (bounds.Right > xMax) { xMax = bounds.Right; }
                    if (bounds.Top < yMax) { yMax = bounds.Top; }
                    if (bounds.Bottom > yMin) { yMin = bounds.Bottom; }
                }
                else
                {
                    if (node.X < xMin) { xMin = node.X; }
                    if (node.X > xMax) { xMax = node.X; }
                    if (node.Y < yMax) { yMax = node.Y; }
                    if (node.Y > yMin) { yMin = node.Y; }
                }

                previousNode = node;
            }

            // For a closed polyline, the last node keeps its bulge for the segment back to the
            // start. That closing arc and the last node are added to the bounds.
            if (this.Closed)
            {
                // The closing node keeps its bulge, with the radius measured towards the first
                // item, so GetGeometry can draw an arc back to the start.
                var startNode = items[0];
                var lastNode = items[items.Count - 1];
                this.nodes.Add(new PolylineNodeR
                {
                    X = lastNode.X,
                    Y = lastNode.Y,
                    Bulge = lastNode.Bulge,
                    Radius = lastNode.HasBulge ? PolylineHelpers.RadiusFromBulge(lastNode, startNode) : 0
                });

                if (lastNode.X < xMin) { xMin = lastNode.X; }
                if (lastNode.X > xMax) { xMax = lastNode.X; }
                if (lastNode.Y < yMax) { yMax = lastNode.Y; }
                if (lastNode.Y > yMin) { yMin = lastNode.Y; }

                // The closing arc runs from the node just added to nodes[0].
                var closingNode = this.nodes[this.nodes.Count - 1];
                if (closingNode.HasRadius)
                {
                    var closingBounds = closingNode.GetCurveBounds(this.nodes[0]);

                    if (closingBounds.Left < xMin) { xMin = closingBounds.Left; }
                    if (closingBounds.Right > xMax) { xMax = closingBounds.Right; }
                    if (closingBounds.Top < yMax) { yMax = closingBounds.Top; }
                    if (closingBounds.Bottom > yMin) { yMin = closingBounds.Bottom; }
                }
            }
            else
            {
                // An open polyline's last node has no outgoing segment, so its bulge and radius
                // are dropped.
                var lastNode = items[items.Count - 1];
                this.nodes.Add(new PolylineNodeR
                {
                    X = lastNode.X,
                    Y = lastNode.Y
                });

                if (lastNode.X < xMin) { xMin = lastNode.X; }
                if (lastNode.X > xMax) {xMax = lastNode.X;}
                if (lastNode.Y < yMax) { yMax = lastNode.Y; }
                if (lastNode.Y > yMin) { yMin = lastNode.Y; }
            }

            // previousNode is still the second-to-last node. Its segment to the final node was
            // never reached in the loop, so that arc's bounds are added here.
            if (previousNode?.HasRadius == true)
            {
                var lastBounds = previousNode.Value.GetCurveBounds(this.nodes[this.nodes.Count - 1]);

                if (lastBounds.Left < xMin) { xMin = lastBounds.Left; }
                if (lastBounds.Right > xMax) { xMax = lastBounds.Right; }
                if (lastBounds.Top < yMax) { yMax = lastBounds.Top; }
                if (lastBounds.Bottom > yMin) { yMin = lastBounds.Bottom; }
            }

            this.Bounds = new Rect(new Point(xMin, yMin), new Point(xMax, yMax));

            this.lazyAllIndices = new Lazy<IList<int>>(() => Enumerable.Range(0, this.Nodes.Count).ToList(), true);
        }

        /// <summary>
        /// Builds from nodes whose radii are already set. Bounds come from the node points only,
        /// with no arc extents, and an empty sequence throws ArgumentException.
        /// </summary>
        public PolylineEntity(IEnumerable<PolylineNodeR> nodes, bool closed)
        {
            this.nodes = new List<PolylineNodeR>(nodes);
            if (!this.nodes.Any())
            {
                throw new System.ArgumentException();
            }

            this.Closed = closed;

            var rect = Rect.Empty;
            foreach (var node in nodes)
            {
                rect.Union((Point)node);
            }

            HasCurves = nodes.Any(s => s.HasRadius);
            Bounds = rect;
            Thickness = 1;

            this.lazyAllIndices = new Lazy<IList<int>>(() => Enumerable.Range(0, this.Nodes.Count).ToList(), true);
        }

        public IList<PolylineNodeR> Nodes
        {
            get { return nodes; }
        }

        public bool HasCurves { get; }

        public double Thickness { get; set; }

        public bool Closed { get; }

        private Point GetPoint(PolylineNodeR plNode, Point layerOrigin)
        {
            return new Point(plNode.X - layerOrigin.X, plNode.Y - layerOrigin.Y);
        }

        /// <summary>
        /// Returns null when there are no nodes. A positive radius draws clockwise and a negative
        /// one counter-clockwise; arcs with a bulge magnitude above one use the large-arc option.
        /// </summary>
        public override Geometry GetGeometry(Point layerOrigin)
        {
         
                // Each segment takes the radius of the node it leaves: an arc when that node has a
                // radius, otherwise a straight line.
                if( Nodes != null && Nodes.Any()) {
                var geom = new StreamGeometry();
                using (var sgc = geom.Open())
                {
                    var nodes = this.Nodes;
                    var previousNode = nodes.First();
                    sgc.BeginFigure(GetPoint(this.Nodes.First(),layerOrigin), false, this.Closed);
                    for (int i = 1; i < nodes.Count; i++)
                    {
                        var current = nodes[i];
                        if (previousNode.HasRadius)
                        {
                            var radius = System.Math.Abs(previousNode.Radius);
                            // The arc size uses the radius magnitude, and the sign picks the
                            // sweep. Bulge is the tangent of a quarter of the included angle, so a
                            // magnitude above one means more than half a circle.
                            sgc.ArcTo(GetPoint((Point)current,layerOrigin), new Size(radius, radius), 0.0, System.Math.Abs(previousNode.Bulge) > 1,
                                previousNode.Radius > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, false);
                        }
                        else

                        {
                            var point=GetPoint((Point)current,layerOrigin);
                            sgc.LineTo(point, true, false);
                        }

                        previousNode = current;
                    }

                    // Passing Closed to BeginFigure alone would close the figure with a straight
                    // line. An explicit segment back to the first node is therefore added, as an
                    // arc when the final node has a radius.
                    if (this.Closed)
                    {
                        var startNode = nodes.First();
                        if (previousNode.HasRadius)
                        {
                            var radius = System.Math.Abs(previousNode.Radius);
                            sgc.ArcTo(GetPoint((Point)startNode,layerOrigin), new Size(radius, radius), 0.0, System.Math.Abs(previousNode.Bulge) > 1,
                                previousNode.Radius > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise,
                                true, false);
                        }
                        else
                        {
                            sgc.LineTo(GetPoint((Point)startNode,layerOrigin), true, false);
                        }
                    }
                }
                return geom;
            }
            return null;
        }

        public IList<int> GetIndicesToRender(double scale)
        {
            // Polylines of ten nodes or fewer are returned in full.
            if (this.Nodes.Count <= 10)
            {
                return this.lazyAllIndices.Value;
            }

            // Tolerance shrinks as scale grows. Example: scale 3 gives 0.6666…, truncated to 0.66,
            // and scale 3.01 gives 0.6644…, also truncated to 0.66, so nearby scales share one
            // cache entry.
            var tolerance = 2 / scale;

            tolerance = Extensions.TruncateToSignificantDigits(tolerance, 2);

            // Once some tolerance has kept at least 80% of the nodes, any tolerance at or below it
            // returns all indices without reducing. While minReductionTolerance is null the lifted
            // comparison is false, so this branch is skipped.
            if (tolerance <= this.minReductionTolerance)
            {
                return this.lazyAllIndices.Value;
            }

            // Only tolerances not yet cached are queued. A dequeued key may already be gone, or
            // may still be in use.
            if (!this.renderIndicesCache.ContainsKey(tolerance))
            {
                this.renderIndicesOrder.Enqueue(tolerance);
            }
            // The Lazy value makes the reduction run at most once per key. Curved polylines pass
            // the nodes themselves; straight ones pass only X and Y selectors.
            var mostRecent = this.renderIndicesCache.GetOrAdd(tolerance, x => new Lazy<IList<int>>(() =>
            {
                if (this.HasCurves)
                {
                    var result = DouglasPeuker.DouglasPeuckerReduction(this.Nodes, tolerance);
                    // A result that keeps 80% or more of the nodes records this tolerance, so
                    // later calls with smaller tolerances skip reduction.
                    if (result.Count >= this.Nodes.Count * 0.8)
                    {
                        this.minReductionTolerance = tolerance;
                    }
                    return result;
                }
                else
                {
                    var result = DouglasPeuker.DouglasPeuckerReduction(this.Nodes, n => n.X, n => n.Y, tolerance);
                    if (result.Count >= this.Nodes.Count * 0.8)
                    {
                        this.minReductionTolerance = tolerance;
                    }
                    return result;
                }
            }, true));

            // Beyond five entries the oldest queued key is removed. The local mostRecent still
            // holds its Lazy, so it stays usable after any eviction.
            if (this.renderIndicesCache.Count > 5)
            {
                if (this.renderIndicesOrder.TryDequeue(out double oldest))
                {
                    this.renderIndicesCache.TryRemove(oldest, out Lazy<IList<int>> removed);
                }
            }

            return mostRecent.Value;

        }

    }

    internal static class Extensions
    {
        /// <summary>
        /// scale is the power of ten just above |d|, so d / scale lies in [0.1, 1) before rounding.
        /// Example: 0.6666 with 2 digits uses scale 1 and gives 0.67. Zero is returned directly
        /// because Log10(0) is negative infinity.
        /// </summary>
        public static double RoundToSignificantDigits(this double d, int digits)
        {
            if (d == 0d)
                return 0d;
            double scale = System.Math.Pow(10, System.Math.Floor(System.Math.Log10(System.Math.Abs(d))) + 1);
            return scale * System.Math.Round(d / scale, digits);
        }

        /// <summary>
        /// scale is the place value of the last kept digit, and Truncate cuts towards zero.
        /// Example: 0.6666 with 2 digits uses scale 10^(-1 + 1 - 2) = 0.01 and gives 0.66. Zero is
        /// returned directly for the same Log10 reason.
        /// </summary>
        public static double TruncateToSignificantDigits(this double d, int digits)
        {
            if (d == 0d)
                return 0d;
            double scale = System.Math.Pow(10, System.Math.Floor(System.Math.Log10(System.Math.Abs(d))) + 1 - digits);
            return scale * System.Math.Truncate(d / scale);
        }
    }

}
