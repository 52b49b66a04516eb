/*
 * Draws a map polyline into this entity's drawing, either from plain points or from nodes that may
 * carry arc radius and bulge data, and exports the same shape as CAD entities. Assigning Points or
 * Nodes clears the other source, resets the reduction state, recomputes WorldRect and re-culls.
 * Render then picks the vertices to draw with a Douglas-Peucker reduction sized by scale. It clips
 * segments against CullRect with Cohen-Sutherland unless the whole shape lies inside it, and draws
 * one label plus optional direction arrows. The pen, the reduced indices and the arrow spacing are
 * cached in fields shared across Render calls, and the UpdateConfig overloads copy style settings
 * and force the pen to be rebuilt.
 */
using ElleVo.Common;
using ElleVo.Common.Cad;
using ElleVo.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Maps
{
    /// <summary>
    /// Only one of points and nodes holds data at a time, because each setter nulls the other;
    /// Render and the CAD export branch on whichever is non-empty.
    /// </summary>
    public class MapPolylineEntity : MapEntity
    {
        /// <summary>
        /// Fraction along a drawn segment where the arrowhead tip sits; 0.5 is the midpoint. Unlike
        /// TextPositionOnLine it is not clamped.
        /// </summary>
        public double DirectionPositionOnLine { get; set; } = 0.5;

        /// <summary>
        /// Douglas-Peucker tolerance in screen units that Render divides by scale. With the default
        /// 2.0 at scale 4 the world tolerance is 0.5. The same value also hides shapes whose extent
        /// is below it in both directions.
        /// </summary>
        public double ReductionTolerance { get; set; } = 2.0;

        // cache the pen to avoid creating a new one on each render call to save memory and GC overhead
        private double cachedPenScale = double.NaN;

        #region Constructor

        public MapPolylineEntity(Map map,
                                 Helpers loadHelper = null, object tag = null) : base(map, tag)
        {
            // Defaults give a red, solid, one-unit stroke and red 11-unit text with reduction on;
            // nothing draws until Points or Nodes is assigned.
            Stroke = Brushes.Red;
            DashStyle = DashStyles.Solid;
            DashCap = PenLineCap.Flat;

            Thickness = 1.0;

            IsTextVisible = true;
            Typeface = DefaultTypeFace;
            EmSize = 11.0;
            TextMinimumScale = 0.03;
            Foreground = Brushes.Red;
            TextPosition = PositionOrigin.TopLeft;
            DirectionSizePix = 10;
            ShouldReduce = true;
        }
        #endregion
        #region Properties

        #region Style

        public SolidColorBrush Stroke { get; set; }

        public DashStyle DashStyle { get; set; }

        public PenLineCap DashCap { get; set; }

        public double Thickness { get; set; }

        #endregion

        #region Geometry

        /// <summary>
        /// When true, an extra segment joins the last drawn vertex back to the first, but only if
        /// more than two vertices are drawn.
        /// </summary>
        public bool Closed { get; set; }

        #endregion

        #region Direction

        public bool ShowDirection { get; set; }

        /// <summary>
        /// Arrow barb length in screen units; it is divided by scale at draw time.
        /// </summary>
        public int DirectionSizePix { get; set; }

        #endregion

        #region Text

        public bool IsTextVisible { get; set; }

        /// <summary>
        /// Below this scale DrawLabel draws nothing, while the line itself still draws.
        /// </summary>
        public double TextMinimumScale { get; set; }

        public string Text { get; set; }

        public double EmSize { get; set; }

        public SolidColorBrush Foreground { get; set; }

        public Typeface Typeface { get; set; }

        public SolidColorBrush TextBackground { get; set; }

        private double textPositionOnLine;

        /// <summary>
        /// Clamped to 0..1 on set, so 1.5 is stored as 1.0. DrawLabel and the CAD export pass it to
        /// GetTextPositionOnLine to place text along the first segment.
        /// </summary>
        public double TextPositionOnLine
        {
            get => textPositionOnLine;
            set => textPositionOnLine = 
                ElleVo.Common.Helpers.MathHelpers.Clamp(value, 0.0, 1.0);
        }

        public PositionOrigin TextPosition { get; set; }

        #endregion

        #region Geometry

        /// <summary>
        /// Indices into points or nodes that Render draws, taken from the last reduction or the
        /// full range; null means not yet computed.
        /// </summary>
        private IList<int> indicesToRender;
        /// <summary>
        /// Scale at which indicesToRender was last reduced; -1 after new geometry so the next
        /// eligible Render reduces again.
        /// </summary>
        private double lastReducedScale;
        /// <summary>
        /// Tolerance at which reduction last kept at least 90% of the vertices; at or below it
        /// Render skips reduction. When null, a floor of 0.01 is used instead.
        /// </summary>
        private double? minReductionTolerance;

        private IList<Point> points;
        public IList<Point> Points
        {
            get => points;
            // Invalid points are removed from the assigned list itself. Unlike Nodes, assigning
            // the same list again still resets the caches and recomputes the bounds.
            set
            {
                points = value;
                nodes = null;
                EnsureValid(points);
                lastReducedScale = -1.0;
                indicesToRender = null;
                minReductionTolerance = null;

                // Bounds must be recomputed before Cull so culling tests the new extent.
                WorldRect = GetBounds(points);
                Cull(CullRect);
            }
        }

        public bool IsWorldCoordinates { get; set; }

        private IList<PolylineNodeR> nodes;
        public IList<PolylineNodeR> Nodes
        {
            get => nodes;
            set
            {
                // Reassigning the same list returns early, so in-place edits to that list leave
                // the old bounds and reduction in effect.
                if (nodes == value) return;
                nodes = value;
                points = null;
                EnsureNodesValidForCad(nodes);
                lastReducedScale = -1.0;
                indicesToRender = null;
                minReductionTolerance = null;

                WorldRect = GetBounds(nodes);
                Cull(CullRect);
            }
        }

        /// <summary>
        /// Walks backwards so that RemoveAt does not shift indices still to be checked.
        /// </summary>
        private static void EnsureValid(IList<Point> points)
        {
            if (points == null)
                return;
            for (var index = points.Count - 1; index >= 0; index--)
            {
                var t = points[index];
                if (t.IsValid())
                    continue;
                points.RemoveAt(index);
            }
        }

        public bool ShouldReduce { get; set; }

        /// <summary>
        /// Retrieves Extent from the single passed in edge
        /// </summary>
        /// <param name="points"></param>
        private Rect GetBounds(IEnumerable<Point> points)
        {
            if (!IsValid(points))
                return Rect.Empty;

            // Starting from the opposite extremes lets the first point set all four limits. Plain
            // points are never Y-flipped here, unlike nodes.
            double minX = double.MaxValue, maxX = double.MinValue, minY = double.MaxValue, maxY = double.MinValue;
            foreach (var point in points)
            {
                if (point.X < minX)
                    minX = point.X;
                if (point.X > maxX)
                    maxX = point.X;
                if (point.Y < minY)
                    minY = point.Y;
                if (point.Y > maxY)
                    maxY = point.Y;
            }

            return new Rect(new Point(minX, minY), new Point(maxX, maxY));
        }

        /// <summary>
        /// Computes the extent of the nodes, widened by each arc's curve bounds because an arc can
        /// bulge past both of its endpoints. It then negates Y for world coordinates so the
        /// rectangle matches the flipped geometry Render draws.
        /// </summary>
        private Rect GetBounds(IList<PolylineNodeR> nodes)
        {
            if (!IsValid(nodes))
                return Rect.Empty;

            double minX = double.MaxValue, maxX = double.MinValue, minY = double.MaxValue, maxY = double.MinValue;
            foreach (var node in nodes)
            {
                if (node.X < minX)
                    minX = node.X;
                if (node.X > maxX)
                    maxX = node.X;
                if (node.Y < minY)
                    minY = node.Y;
                if (node.Y > maxY)
                    maxY = node.Y;
            }

            // A node's radius describes the curve to the following node, so each pair is measured
            // from its earlier node.
            for (var index = 1; index < nodes.Count; index++)
            {
                var node0 = nodes[index - 1];
                if (!node0.HasRadius)
                    continue;
                var curveBounds = node0.GetCurveBounds(
                    nodes[index], true);

                if (curveBounds.Left < minX)
                    minX = curveBounds.Left;
                if (curveBounds.Right > maxX)
                    maxX = curveBounds.Right;
                if (curveBounds.Top < minY)
                    minY = curveBounds.Top;
                if (curveBounds.Bottom > maxY)
                    maxY = curveBounds.Bottom;
            }

            // A Rect built from two corner points spans both whatever their order, so negating min
            // and max Y still yields a valid rectangle.
            if (!IsWorldCoordinates)
                return new Rect(new Point(minX, minY), new Point(maxX, maxY));
            else
                return new Rect(new Point(minX, -minY), new Point(maxX, -maxY));
        }

        private bool IsValid(IEnumerable<Point> points)
        {
            return points != null && points.Any();
        }

        private bool IsValid(IEnumerable<PolylineNodeR> nodes)
        {
            return nodes != null && nodes.Any();
        }

        /// <summary>
        /// True when either geometry source has at least one entry; Render and the CAD export stop
        /// early otherwise.
        /// </summary>
        private bool IsValid()
        {
            return IsValid(points) || IsValid(nodes);
        }

        #endregion

        #endregion

        /// <summary>
        /// Returns the cached pen while scale matches the last one within 1e-05; otherwise it
        /// builds a new pen whose width is Thickness divided by scale, e.g. Thickness 1 at scale 4
        /// gives 0.25. Style properties set directly take effect only when the pen is rebuilt,
        /// which the UpdateConfig methods force by resetting cachedPenScale.
        /// </summary>
        private Pen GetPen(double scale)
        {
            if (scale.EQ(cachedPenScale, 1e-05))
            {
                return cachedPen;
            }

            cachedPen = new Pen(Stroke, Thickness / scale) { DashCap = DashCap };
            // A null DashStyle leaves the pen with its default solid style.
            if (DashStyle != null)
                cachedPen.DashStyle = DashStyle;
            cachedPenScale = scale;

            return cachedPen;
        }

        /// <summary>
        /// True while the drawing is known to be empty, so repeated hidden renders skip reopening
        /// it.
        /// </summary>
        private bool isClear = true;
        /// <summary>
        /// Rebuilds this entity's drawing for the given scale. Each geometry path first settles
        /// indicesToRender and then opens the drawing once, drawing every segment, the label and
        /// any arrows into it.
        /// </summary>
        public override void Render(double scale)
        {
            // World-unit tolerance used both for reduction and for the too-small test below.
            var tolerance = ReductionTolerance / scale;
            // An opacity within 0.1 of zero counts as hidden. For example, ReductionTolerance 2 at
            // scale 4 gives 0.5, so a shape 0.3 wide and 0.4 high is cleared.
            if (Visibility != Visibility.Visible || IsCulled || this.Opacity.EQ(0.0, 0.1) || scale < this.MinimumScale || !IsValid() || 
                (WorldRect.Height < tolerance && WorldRect.Width < tolerance))
            {
                if (isClear)
                {
                    return;
                }
                // Opening and closing the drawing with nothing in it replaces the previous content
                // with an empty drawing.
                using (RenderOpen())
                { }
                isClear = true;
                return;
            }

            isClear = false;
            // Null lets the first arrow of this pass draw without distance throttling.
            cummulativeArrowDistance = null;
            
            if (IsValid(points))
            {
                // Polylines of five points or fewer skip reduction and keep their current indices,
                // which is the full range after a geometry change.
                if (ShouldReduce && points.Count > 5)
                {
                    // At or below a tolerance where reduction proved useless, every vertex is
                    // drawn; a shorter list left over from a coarser zoom is dropped by the length
                    // check.
                    if (tolerance <= (minReductionTolerance ?? 0.01))
                    {
                        if (indicesToRender?.Count != points.Count)
                        {
                            indicesToRender = null;
                        }
                    }
                    else if (scale != lastReducedScale)
                    {
                        // Reduction reruns only when scale has changed. If it keeps at least 90%
                        // of the vertices, e.g. 95 of 100, the tolerance is remembered so that
                        // smaller tolerances skip reduction, and all vertices are drawn.
                        indicesToRender = DouglasPeuker.DouglasPeuckerReduction(points, tolerance);
                        lastReducedScale = scale;
                        if (indicesToRender.Count >= points.Count*0.9)
                        {
                            minReductionTolerance = tolerance;
                            indicesToRender = null;
                        }
                    }
                }

                // Null here means reduction was skipped, rejected or never run, so every vertex is
                // drawn.
                if (indicesToRender == null)
                {
                    // just use all the points
                    indicesToRender = Enumerable.Range(0, points.Count).ToList();
                }

                // When the whole extent lies inside CullRect no segment needs clipping, so
                // segments are drawn straight from the indices.
                if (CullRect.Contains(WorldRect))
                {
                    using (var dc = RenderOpen())
                    {
                        var pen = GetPen(scale);
                        Point point1 = new Point();
                        for (var index = 1; index < indicesToRender.Count; index++)
                        {
                            var point0 = MapToView(points[indicesToRender[index - 1]]);
                            point1 = MapToView(points[indicesToRender[index]]);
                            if (index == 1)
                            {
                                // The label follows the first segment only.
                                DrawLabel(dc, scale, point0, point1, TextPositionOnLine);
                            }
                            // inline rendering, no culling as we know it all is in the viewport
                            dc.DrawLine(pen, point0, point1);
                            if (ShowDirection)
                                DrawDirectionArrow(dc, scale, pen, point0,
                                                   point1, DirectionPositionOnLine);
                        }

                        // Closing segment from the last drawn vertex back to the first; point1
                        // still holds the last mapped vertex from the loop.
                        if (Closed && indicesToRender.Count > 2)
                        {
                            dc.DrawLine(pen, point1,
                                        MapToView(points[
                                                      indicesToRender[0]
                                                  ]));

                            if (ShowDirection)
                                DrawDirectionArrow(dc, scale, pen, point1,
                                                   MapToView(points[
                                                                 indicesToRender[0]
                                                             ]), DirectionPositionOnLine);
                        }
                    }
                }
                else
                {
                    // we need to cull these lines
                    var linesToDraw = new List<Point>();
                    // Clipping runs in map coordinates before MapToView. Surviving segments are
                    // stored as consecutive pairs, so each even index starts one segment.
                    for (var index = 1; index < indicesToRender.Count; index++)
                    {
                        var pt1 = points[indicesToRender[index - 1]];
                        var pt2 = points[indicesToRender[index]];
                        if (CohenSutherland.LineClip(CullRect, ref pt1, ref pt2))
                        {
                            linesToDraw.Add(pt1);
                            linesToDraw.Add(pt2);
                        }
                    }

                    if (Closed && indicesToRender.Count > 2)
                    {
                        var pt1 = points[indicesToRender.Last()];
                        var pt2 = points[indicesToRender.First()];
                        if (CohenSutherland.LineClip(CullRect, ref pt1, ref pt2))
                        {
                            linesToDraw.Add(pt1);
                            linesToDraw.Add(pt2);
                        }
                    }

                    using (var dc = RenderOpen())
                    {
                        var pen = GetPen(scale);
                        for (var index = 0; index < linesToDraw.Count; index+=2)
                        {
                            var point0 = MapToView(linesToDraw[index]);
                            var point1 = MapToView(linesToDraw[index+1]);
                            // The label goes on the first segment that survives clipping, which
                            // need not be the polyline's first segment.
                            if (index == 0)
                            {
                                DrawLabel(dc, scale, point0, point1, TextPositionOnLine);
                            }
                            dc.DrawLine(pen, point0, point1);
                            if (ShowDirection)
                                DrawDirectionArrow(dc, scale, pen, point0,
                                                   point1, DirectionPositionOnLine);
                        }
                    }
                }
            }
            else if (IsValid(nodes))
            {
                // Same reduction rules as the point path, applied to the node count.
                if (ShouldReduce && nodes.Count > 5)
                {
                    if (tolerance <= (minReductionTolerance ?? 0.01))
                    {
                        if (indicesToRender?.Count != nodes.Count)
                        {
                            indicesToRender = null;
                        }
                    }
                    else if (scale != lastReducedScale)
                    {
                        indicesToRender = DouglasPeuker.DouglasPeuckerReduction(nodes, tolerance, !IsWorldCoordinates);
                        lastReducedScale = scale;
                        if (indicesToRender.Count >= nodes.Count*0.9)
                        {
                            minReductionTolerance = tolerance;
                            indicesToRender = null;
                        }
                    }
                }

                if (indicesToRender == null)
                {
                    // just use all the points
                    indicesToRender = Enumerable.Range(0, nodes.Count).ToList();
                }

                using (var dc = RenderOpen())
                {
                    var pen = GetPen(scale);
                    // World-coordinate nodes are Y-flipped here, matching the flip in GetBounds,
                    // so they draw in the same frame as WorldRect.
                    var node0 = IsWorldCoordinates ? nodes[indicesToRender[0]].FlipYAxis() : nodes[indicesToRender[0]];
                    bool labelDrawn = false;
                    for (var index = 1; index < indicesToRender.Count; index++)
                    {
                        var node1 = IsWorldCoordinates ? nodes[indicesToRender[index]].FlipYAxis() : nodes[indicesToRender[index]];
                        // Adjacent indices mean no vertex was dropped between them, so the earlier
                        // node's arc data still describes this segment.
                        if (indicesToRender[index] - indicesToRender[index - 1] == 1)
                        {
                            DrawNodes(dc, pen, node0, node1, CullRect, ref labelDrawn, scale);
                        }
                        else
                        {
                            // because previous node has been removed from list, we don't have radius or bulge information, so we just ignore the radius/bulge
                            var node = (PolylineNodeR)(Point)node0;
                            DrawNodes(dc,pen, node, node1, CullRect, ref labelDrawn, scale);
                        }
                        node0 = node1;
                    }

                    if (Closed && indicesToRender.Count > 2)
                    {
                        // The closing segment starts at the last node, so that node's radius, if
                        // any, curves the closing edge.
                        DrawNodes(dc, pen, node0, IsWorldCoordinates ? nodes[indicesToRender[0]].FlipYAxis() : nodes[indicesToRender[0]], CullRect, ref labelDrawn, scale);
                    }
                }
            }
        }

        /// <summary>
        /// Sum of squared segment lengths since the last arrow was drawn; it is reset to null at
        /// the start of each Render.
        /// </summary>
        private double? cummulativeArrowDistance;
        /// <summary>
        /// Threshold that is divided by scale before comparison; 100*100 gives 10000.
        /// </summary>
        private const double MinArrowDistancePixSquared = 100*100;
        /// <summary>
        /// Draws an arrowhead with its tip at arrowPosition along the segment, but skips it while
        /// the segments passed since the last arrow are too short. At scale 1, segments of length
        /// 40 and 50 add 1600 + 2500 = 4100, which is below 10000, so no arrow is drawn until more
        /// length builds up.
        /// </summary>
        private void DrawDirectionArrow(DrawingContext dc, double scale, Pen pen, Point point0,
                                        Point point1, double arrowPosition=0.5)
        {
            var vector = (point1 - point0);
            var half = point0 + vector*arrowPosition;


            if (cummulativeArrowDistance != null)
            {
                cummulativeArrowDistance = cummulativeArrowDistance + vector.LengthSquared;
                if (cummulativeArrowDistance < MinArrowDistancePixSquared / scale)
                {
                    return;
                }
            }
            // Drawing an arrow restarts the count.
            cummulativeArrowDistance = 0.0;
            vector.Normalize();
            var ds = DirectionSizePix / scale;
            vector *= ds;

            // These are cos 30° and sin 30°. The two barbs are the direction rotated by +30° (v1,
            // v2) and by -30° (v3, v4), scaled to DirectionSizePix/scale and drawn back from the
            // tip.
            double factorI = 0.866;
            double factorR = 0.5;

            var v1 = factorI*vector.X - factorR*vector.Y;
            var v2 = factorR*vector.X + factorI*vector.Y;
            var v3 = factorI*vector.X + factorR*vector.Y;
            var v4 = -factorR*vector.X + factorI*vector.Y;

            dc.DrawLine(pen,
                        new Point(half.X - v1, half.Y - v2),
                        half);
            dc.DrawLine(pen,
                        new Point(half.X - v3, half.Y - v4),
                        half);
        }

        /// <summary>
        /// Draws one segment between two nodes: an arc when the earlier node has a radius,
        /// otherwise a clipped straight line. Only straight lines can carry the label or an arrow,
        /// and labelDrawn is shared by reference across the whole polyline so the label appears
        /// once.
        /// </summary>
        private void DrawNodes(DrawingContext dc, Pen pen, 
            PolylineNodeR previousNode, PolylineNodeR currentNode, Rect cullRect, ref bool labelDrawn, double scale)
        {
            if (previousNode.HasRadius)
            {
                // An arc whose radius is at most 2/scale draws nothing at all for this segment.
                if (Math.Abs(previousNode.Radius) > 2.0 / scale)
                {
                    // transitioned through a bulge line;
                    var bounds = previousNode.GetCurveBounds(currentNode, true);
                    // Arcs are not clipped; they are drawn whole whenever their curve bounds touch
                    // the cull rectangle.
                    if (cullRect.Contains(bounds) || cullRect.IntersectsWith(bounds))
                    {
                        var point0 = MapToView((Point)previousNode);
                        var point1 = MapToView((Point)currentNode);
                        var radius = Math.Abs(previousNode.Radius);
                        var isLargeArc = previousNode.IsLargeArc;
                        DrawArc(dc, Brushes.Transparent, pen, point0, point1, new Size(radius,radius),
                                previousNode.IsCounterClockwise ? SweepDirection.Counterclockwise :
                                SweepDirection.Clockwise, isLargeArc, 0);
                    }
                }
            }
            else // simple line
            {
                var pt1 = (Point)previousNode;
                var pt2 = (Point)currentNode;
                if (CohenSutherland.LineClip(cullRect,
                                         ref pt1, ref pt2))
                {
                    var point0 = MapToView(pt1);
                    var point1 = MapToView(pt2);
                    if (!labelDrawn)
                    {
                        DrawLabel(dc, scale, point0, point1, TextPositionOnLine);
                        labelDrawn = true;
                    }
                    dc.DrawLine(pen, point0, point1);

                    if (ShowDirection)
                        DrawDirectionArrow(dc, scale, pen, point0,
                                           point1, DirectionPositionOnLine);
                }
            }
        }

        /// <summary>
        /// Places Text along pt1 to pt2 through GetTextPositionOnLine, taking the map's window
        /// rotation into account. It returns without drawing when the text is hidden or empty,
        /// EmSize is not positive, or the scale is below TextMinimumScale.
        /// </summary>
        private void DrawLabel(DrawingContext dc, double scale, Point pt1, Point pt2, double position=0.0)
        {
            if (!IsTextVisible || string.IsNullOrEmpty(Text) || EmSize <= 0 || scale < TextMinimumScale)
                return;

            LineTextPosition lineTextPosition = pt1.GetTextPositionOnLine(
                pt2, TextPositionOnLine, TextPosition, Map.WindowRotation.DecimalDegrees);
            
            // For example, EmSize 11 at scale 2 gives a drawn size of 5.5.
            var em = EmSize / scale;
            DrawText(dc, lineTextPosition.Origin, Text, em, -lineTextPosition.Rotation,
                     lineTextPosition.Alignment, Typeface, Foreground, 2.0 / scale, 0.0, TextAlignment.Left, TextBackground);
        }

        /// <summary>
        /// Yields nothing when the entity is hidden, culled, transparent or empty; unlike Render it
        /// does not check MinimumScale or the too-small test. Because this is an iterator, the
        /// checks run only when the sequence is enumerated.
        /// </summary>
        public override IEnumerable<AutoCadEntity> RenderToCadEntities()
        {
            if (Visibility != Visibility.Visible || IsCulled || this.Opacity.EQ(0.0, 0.1) || !IsValid())
            {
                yield break;
            }

            {
                PolylineEntity entity;
                if (IsValid(points))
                {
                    // Points are exported with Y negated, and the text is placed along the first
                    // exported segment using these flipped coordinates.
                    entity = PolylineEntity.Create(points.Select(i => new PolylineNode(i.X, -i.Y)).ToList());
                    entity.Brush = Stroke;
                    yield return entity;
                    if (!string.IsNullOrWhiteSpace(Text) && entity.Nodes.Count > 1)
                    {
                        LineTextPosition lineTextPosition = ((Point)entity.Nodes[0]).GetTextPositionOnLine(
                                                                                                  (Point)entity.Nodes[1], TextPositionOnLine, TextPosition, Map.WindowRotation.DecimalDegrees);

                        // text rotation goes counter clockwise in Cad, wpf coords are flipped y.
                        var textEntity = new TextEntity() { TextString = Text, Origin = lineTextPosition.Origin, Rotation = lineTextPosition.Rotation * Math.PI / 180, Height = EmSize / Map.Scale };
                        // Rotation is converted from degrees to radians and height is EmSize
                        // divided by Map.Scale; the text takes the line's Stroke colour, not
                        // Foreground.
                        textEntity.Brush = Stroke;
                        textEntity.AttachmentPoint = lineTextPosition.Alignment.ToAttachmentPoint();
                        yield return textEntity;
                    }
                }
                else if (IsValid(Nodes))
                {
                    // Nodes keep their bulge. Y is negated only for non-world nodes, so
                    // world-coordinate nodes are exported as stored.
                    entity = PolylineEntity.Create(Nodes.Select(i => new PolylineNode(i.X, IsWorldCoordinates ? i.Y : -i.Y, i.Bulge)).ToList());
                    entity.Brush = Stroke;
                    yield return entity;
                    if (!string.IsNullOrWhiteSpace(Text) && entity.Nodes.Count > 1)
                    {
                        LineTextPosition lineTextPosition = ((Point)entity.Nodes[0]).GetTextPositionOnLine(
                                                                                                  (Point)entity.Nodes[1], TextPositionOnLine, TextPosition, Map.WindowRotation.DecimalDegrees);

                        // text rotation goes counter clockwise in Cad, wpf coords are flipped y.
                        var textEntity = new TextEntity() { TextString = Text, Origin = lineTextPosition.Origin, Rotation = lineTextPosition.Rotation * Math.PI/180, Height = EmSize / Map.Scale };
                        textEntity.Brush = Stroke;
                        textEntity.AttachmentPoint = lineTextPosition.Alignment.ToAttachmentPoint();
                        yield return textEntity;
                    }
                }
            }
        }

        private static void EnsureNodesValidForCad(IList<PolylineNodeR> nodes)
        {
            if (nodes == null)
            {
                return;
            }
            var anyBadNodes = nodes.Any(i => i.HasRadius && i.Bulge == 0);
        }

        #region Config
        /// <summary>
        /// Pen reused by GetPen while cachedPenScale still matches the requested scale.
        /// </summary>
        private Pen cachedPen;

        /// <summary>
        /// Copies the line, direction, scale range and text settings from a graphic config; a null
        /// config changes nothing.
        /// </summary>
        public void UpdateConfig(PolylineGraphicConfig config)
        {
            if (config == null)
            {
                return;
            }
            VerifyAccess();

            ShowDirection = config.ShowDirection;
            DirectionSizePix = config.DirectionSizePix;
            Visibility = config.ShowLine ? Visibility.Visible : Visibility.Collapsed;
            Stroke = new SolidColorBrush(config.LineColor);
            Thickness = config.LineThickness;
            DashStyle = new DashStyle(config.LineDashArray, 0);
            // Zero-length dashes show only with a square cap, which draws them as dots, while flat
            // caps keep dash lengths exact.
            DashCap = DashStyle.Dashes.Contains(0) ? PenLineCap.Square : PenLineCap.Flat;
            MinimumScale = config.LineMinimumScale;
            MaximumScale = config.LineMaximumScale;
            IsTextVisible = config.ShowText;
            TextMinimumScale = config.TextMinimumScale;
            Foreground = new SolidColorBrush(config.TextColor);
            EmSize = config.TextEmSize;
            TextPositionOnLine = config.TextPositionOnLine;

            // Forces GetPen to build a new pen from the updated style on the next Render.
            cachedPenScale = double.NaN;
        }

        /// <summary>
        /// Applies entity-level visibility, opacity and scale range, then the nested line settings,
        /// then the text settings. The text values set here override any that the nested call
        /// wrote, so the order matters.
        /// </summary>
        public void UpdateConfig(PolylineEntityConfig config)
        {
            if (config == null)
            {
                return;
            }
            VerifyAccess();

            Visibility = config.IsVisible ? Visibility.Visible : Visibility.Collapsed;

            Opacity = config.Opacity;

            MinimumScale = config.MinimumScale;
            MaximumScale = config.MaximumScale;

            UpdateConfig(config.Line);

            IsTextVisible = config.Text.IsVisible;
            TextMinimumScale = config.Text.MinimumScale;
            Foreground = new SolidColorBrush(config.Text.Color);
            EmSize = config.Text.Size;
            cachedPenScale = double.NaN;
        }

        /// <summary>
        /// Text is always hidden for this config, although Foreground and EmSize are still set,
        /// from the line colour and a fixed 5.0.
        /// </summary>
        public void UpdateConfig(LineEntityConfig config)
        {
            if (config == null)
            {
                return;
            }
            VerifyAccess();

            Visibility = config.IsVisible ? Visibility.Visible : Visibility.Collapsed;

            Opacity = config.Opacity;

            UpdateConfig(config.Line);

            IsTextVisible = false;
            Foreground = new SolidColorBrush(config.Line.Color);
            EmSize = 5.0;
            cachedPenScale = double.NaN;
        }

        public void UpdateConfig(LineConfig config)
        {
            if (config == null)
            {
                return;
            }
            VerifyAccess();

            Stroke = new SolidColorBrush(config.Color);
            Thickness = config.Thickness;
            DashStyle = new DashStyle(config.DashArray, 0);
            DashCap = DashStyle.Dashes.Contains(0) ? PenLineCap.Square : PenLineCap.Flat;
            cachedPenScale = double.NaN;
        }

        /// <summary>
        /// The text uses the same brush object as the stroke.
        /// </summary>
        public void UpdateConfig(GeometryGraphicsConfig config)
        {
            if (config == null)
            {
                return;
            }
            VerifyAccess();

            Stroke = new SolidColorBrush(config.Stroke);
            Thickness = config.Thickness;
            DashStyle = new DashStyle(config.DashArray, 0);
            DashCap = DashStyle.Dashes.Contains(0) ? PenLineCap.Square : PenLineCap.Flat;
            EmSize = config.EmSize;
            Foreground = Stroke;

            cachedPenScale = double.NaN;
        }

        /// <summary>
        /// Invisible maps to zero opacity rather than Collapsed, and Render treats opacity near
        /// zero as hidden. DashCap is left unchanged by this overload.
        /// </summary>
        public void UpdateConfig(LineGraphicConfig config)
        {
            if (config == null)
            {
                return;
            }
            VerifyAccess();

            Opacity = config.IsVisible ? config.Opacity : 0.0;

            MinimumScale = config.MinimumScale;
            MaximumScale = config.MaximumScale;

            Stroke = new SolidColorBrush(config.Color);
            Thickness = config.Thickness;
            DashStyle = new DashStyle(config.DashArray, 0);
            cachedPenScale = double.NaN;
        }

        /// <summary>
        /// Only text settings change here; TextPosition is derived from the horizontal and vertical
        /// alignment together.
        /// </summary>
        public void UpdateConfig(TextGraphicConfig config)
        {
            if (config == null)
            {
                return;
            }
            VerifyAccess();

            IsTextVisible = config.IsVisible;
            TextMinimumScale = config.MinimumScale;
            Foreground = new SolidColorBrush(config.Foreground);
            EmSize = config.Size;
            
            TextPosition = Extensions.MapAlignment(config.TextAlignment, config.VerticalAlignment);

            cachedPenScale = double.NaN;
        }
        #endregion
    }
}
