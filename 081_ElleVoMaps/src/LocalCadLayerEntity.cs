/*
 * Draws the entities of a CAD spatial index onto a map visual, and builds a context menu for the
 * line or polyline nearest the mouse. Render(scale) is the entry point. It clears the drawing when
 * the layer should not show; otherwise it shifts the last drawing to follow the view and starts
 * RefreshAsync on the thread pool. RefreshAsync waits 250 ms, runs the search off the UI thread
 * and hands the result to the private Render on the UI scheduler captured at construction. That
 * Render redraws the entities through CadCoordinateToView and records where the view stood. The
 * cancellation source field is shared by successive refreshes, so each new request cancels the one
 * before it.
 */
using ElleVo.Common.Cad;
using ElleVo.Common.Cad.SpatialIndex;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Geodetics;
using ElleVo.Modules.Menu;
using ElleVo.Modules.Menu.Models;
using ElleVo.NavViewCore;
using ElleVo.ResourceLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Maps
{
    /// <summary>
    /// Entity layer based on underlying spatial index
    /// </summary>
    public sealed class LocalCadLayerEntity : MapEntity, ISelectable
    {
        /// <summary>
        /// Read in two ways: the parameterless Search feeds each redraw, and an envelope Search
        /// around the mouse feeds the context menu.
        /// </summary>
        private readonly ISpatialIndex<SpatialEntity<Common.Cad.AutoCadEntity>> data;
        private readonly TaskScheduler uiTaskScheduler;
        /// <summary>
        /// Stored together with renderedViewOrigin only after a drawing finishes; both stay null
        /// until the first complete draw, and no pan shift is applied before that.
        /// </summary>
        private Point? renderedWindowLocation;
        /// <summary>
        /// View position of renderedWindowLocation, taken as a CAD point, at the time of the last
        /// complete draw; Render(scale) compares it with the current position to shift the stale
        /// drawing.
        /// </summary>
        private Point? renderedViewOrigin;
        /// <summary>
        /// Multiplies both axes of the placement transform, which is only applied when Rz, Dx or Dy
        /// is non-zero.
        /// </summary>
        public double ScaleFactor { get; set; } = 1.0;

        public LocalCadLayerEntity(Map map, ISpatialIndex<SpatialEntity<Common.Cad.AutoCadEntity>> data, object tag = null)
            : base(map, tag)
        {
            this.data = data;
            // The constructor must run on a thread with a synchronization context, since
            // FromCurrentSynchronizationContext throws otherwise; drawing continuations are later
            // sent back to that thread, where the visual can be opened.
            uiTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            this.Foreground = Brushes.White;
            MinimumScale = 0;
            IsSelectable = true;
        }

        /// <summary>
        /// Foreground color
        /// </summary>
        public SolidColorBrush Foreground { get; set; }

        /// <summary>
        /// Fallback for text entities that carry no typeface of their own; it is never set here, so
        /// it may be null.
        /// </summary>
        public Typeface Typeface { get; set; }

        /// <summary>
        /// Rz, Rx, Ry, Dx and Dy are set only through UpdateState; angles are in radians and Dx, Dy
        /// are CAD offsets.
        /// </summary>
        public double Rz { get; private set; }

        public double Rx { get; private set; }

        public double Ry { get; private set; }

        public double Dx { get; private set; }

        public double Dy { get; private set; }

        /// <summary>
        /// When false, ContextMenu returns null without searching.
        /// </summary>
        public bool IsSelectable { get; set; }

        /// <summary>
        /// Places the drawing: the CAD origin at (dx, dy), turned by rz and tilted by rx and ry
        /// (radians), drawn at scaleFactor. The caller renders when ready.
        /// </summary>
        public void UpdateState(double dx, double dy, double rz, double rx, double ry, double scaleFactor)
        {
            // Only stores values; nothing is redrawn until Render is called again.
            Dx = dx;
            Dy = dy;
            Rz = rz;
            Rx = rx;
            Ry = ry;
            ScaleFactor = scaleFactor;
        }


        public override void Render(double scale)
        {
            // Hidden, culled or below MinimumScale: any queued refresh is cancelled, and an empty
            // RenderOpen block replaces the visual's content with nothing.
            if (Visibility != Visibility.Visible || IsCulled || scale < MinimumScale)
            {
                cts?.Cancel();
                using (RenderOpen())
                { }
                return;
            }

            // Until the background redraw arrives, the old drawing is moved by how far a fixed CAD
            // point has moved in the view. For example, an origin drawn at (50, 40) that now maps
            // to (70, 40) gives a 20-unit shift right.
            if (renderedWindowLocation.HasValue && renderedViewOrigin.HasValue)
            {
                var updatedViewOrigin = CadCoordinateToView(renderedWindowLocation.Value);

                var diff = updatedViewOrigin - renderedViewOrigin.Value;

                var matrix = Matrix.Identity;
                matrix.Translate(diff.X, diff.Y);

                Transform = new MatrixTransform(matrix);
            }

            // Fire and forget, so the caller returns at once; the actual drawing happens later on
            // the UI scheduler.
            Task.Run(() => RefreshAsync(scale));
        }

        /// <summary>
        /// Shared by every refresh; replaced on each RefreshAsync call after the previous one is
        /// cancelled.
        /// </summary>
        CancellationTokenSource cts = null;

        private Task RefreshAsync(double scale)
        {
            // Cancelled before the culled check, so a layer that became culled also drops its
            // pending redraw.
            cts?.Cancel();

            if (IsCulled)
            {
                return Task.CompletedTask;
            }

            cts = new CancellationTokenSource();

            // The 250 ms delay collapses a burst of Render calls into one search. A cancelled
            // delay ends as Canceled, so OnlyOnRanToCompletion skips the search entirely.
            return Task.Delay(250, cts.Token)
                .ContinueWith(_ =>
                {
                    return Task.Run(() =>
                    {
                        // The search runs on the thread pool, so a large index does not block the
                        // UI thread.
                        return data.Search();
                    }).
                    ContinueWith((t) =>
                     {
                         // Runs on uiTaskScheduler because the visual can only be opened on its
                         // owning thread. A faulted search never reaches this point, because of
                         // OnlyOnRanToCompletion.
                         this.Render(t.Result, scale, cts.Token);
                     }, cts.Token,
                        TaskContinuationOptions.OnlyOnRanToCompletion, uiTaskScheduler);
                },
                TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        /// <summary>
        /// Adds Dx to X, then negates Y and subtracts Dy before MapToView. For example, CAD (10, 5)
        /// with Dx 100 and Dy 200 becomes (110, -205).
        /// </summary>
        Point CadCoordinateToView(Point cadPoint)
        {
            return MapToView(new Point(cadPoint.X + Dx, -cadPoint.Y - Dy));
        }

        private void Render(IReadOnlyList<SpatialEntity<Common.Cad.AutoCadEntity>> searchResult, double scale, CancellationToken ct)
        {
            // The fresh drawing reflects the current view, so the temporary pan shift from
            // Render(scale) is removed.
            Transform = null;
            using (var dc = RenderOpen())
            {
                // Leaving the using block here saves an empty drawing. The return also skips
                // recording the rendered location, so the previous values stay.
                if (searchResult.Count == 0)
                {
                    return;
                }

                // Rx, Ry or ScaleFactor alone do not trigger this transform; at least one of Rz,
                // Dx or Dy must be non-zero.
                if (Rz != 0 ||
                    Dx != 0 ||
                    Dy != 0)
                {
                    // Has transformation matrix

                    var centerPoint = WorldToView(new Point(Dx, Dy));

                    var matrix = Matrix.Identity;
                    // Scale comes first and rotation second, both about the view point of (Dx,
                    // Dy). Tilt shortens an axis by its cosine: Rx of π/3 halves Y, and
                    // ScaleFactor 2 then doubles it back to 1×.
                    matrix.ScaleAt(Math.Cos(Ry) * ScaleFactor, Math.Cos(Rx) * ScaleFactor, centerPoint.X, centerPoint.Y);
                    // Radians become degrees and are negated; Rz of π/2 becomes a -90° WPF
                    // rotation.
                    matrix.RotateAt(-Rz * 180 / Math.PI, centerPoint.X, centerPoint.Y);

                    var transform = new MatrixTransform(matrix);
                    dc.PushTransform(transform);
                }

                var pen = new Pen(Foreground, 1.0 / scale);
                // Stroke width is divided by the map scale to keep a fixed on-screen width. At
                // scale 4 the stroke is 0.25 units and minSize is 0.75.
                var thickness = 1.0 / scale;
                var minSize = thickness * 3;
                foreach (var sp in searchResult)
                {
                    // An entity is skipped only when both sides are below minSize. At scale 2,
                    // minSize is 1.5, so a 1×1 entity is dropped but a 1×5 one is drawn.
                    if (sp.Entity.Bounds.Height < minSize && sp.Entity.Bounds.Width < minSize)
                    {
                        // do not render anything that's smaller then 3 pixels
                        continue;
                    }

                    // Checked for each drawn entity so a newer refresh stops this loop. Returning
                    // here saves what was drawn so far and leaves the rendered location unchanged.
                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }

                    // A fresh pen for each entity keeps one entity's thickness from carrying over
                    // to the next. Ellipses, elliptical arcs and polylines keep this default
                    // 1/scale width.
                    pen = new Pen(Foreground, thickness);
                    switch (sp.Entity)
                    {
                        case Common.Cad.ArcEntity arc:
                            {
                                // A zero or negative thickness counts as 1. Thickness 3 at scale 2
                                // gives a pen of 1.5.
                                pen.Thickness = (arc.Thickness > 0 ? arc.Thickness : 1) / scale;

                                var startPoint = CadCoordinateToView(arc.StartPoint);
                                var endPoint = CadCoordinateToView(arc.EndPoint);

                                DrawArc(dc, null,
                                    pen,
                                    startPoint, endPoint,
                                    new Size(arc.Radius, arc.Radius),
                                    arc.Clockwise ? SweepDirection.Clockwise : SweepDirection.Counterclockwise,
                                    arc.IsLargeArc);
                                break;
                            }
                        case Common.Cad.CircleEntity circle:
                            {
                                pen.Thickness = (circle.Thickness > 0 ? circle.Thickness : 1) / scale;
                                var centerPoint = CadCoordinateToView(circle.Center);

                                dc.DrawEllipse(null,
                                    pen,
                                    centerPoint,
                                    circle.Radius, circle.Radius);
                                break;
                            }
                        case Common.Cad.EllipseEntity ellipse:
                            {
                                // The pen keeps the default 1/scale width, because the ellipse's
                                // own thickness is not read here.
                                var centerPoint = CadCoordinateToView(ellipse.Center);

                                if (ellipse.Rotation.NE(0))
                                {
                                    // rotation is radian counterclockwise!!!!(this is different to DrawArc)
                                    dc.PushTransform(new RotateTransform(-ellipse.Rotation * 180 / Math.PI, centerPoint.X, centerPoint.Y));

                                    // The rotation pushed around the centre applies only to this
                                    // ellipse, because it is popped right after drawing and so
                                    // does not affect later entities or the outer placement
                                    // transform.
                                    dc.DrawEllipse(null,
                                  pen,
                                  centerPoint,
                                  ellipse.MajorRadius, ellipse.MinorRadius);

                                    dc.Pop();
                                }
                                else
                                {
                                    dc.DrawEllipse(null,
                                      pen,
                                      centerPoint,
                                      ellipse.MajorRadius, ellipse.MinorRadius);
                                }

                                break;
                            }
                        case Common.Cad.EllipticalArc eArc:
                            {
                                var startPoint = CadCoordinateToView(eArc.StartPoint);
                                var endPoint = CadCoordinateToView(eArc.EndPoint);

                                // The rotation is converted from radians to negated degrees,
                                // matching the sign used for Rz; π/6 becomes -30°.
                                DrawArc(dc, null,
                                  pen,
                                  startPoint, endPoint,
                                  new Size(eArc.MajorRadius, eArc.MinorRadius),
                                  eArc.Clockwise ? SweepDirection.Clockwise : SweepDirection.Counterclockwise,
                                  eArc.IsLargeArc,
                                  -eArc.Rotation * 180 / Math.PI);
                                break;
                            }
                        case Common.Cad.GeometryEntity _:
                            {
                                break;
                            }
                        case Common.Cad.LineEntity line:
                            {
                                // Unlike the arc and circle cases, a missing thickness falls back
                                // to the shared 1/scale width.
                                pen.Thickness = line.Thickness > 0 ? line.Thickness / scale : thickness;

                                dc.DrawLine(pen,
                                    CadCoordinateToView(line.StartPoint),
                                    CadCoordinateToView(line.EndPoint));
                                break;
                            }
                        case Common.Cad.PointEntity point:
                            {
                                pen.Thickness = (point.Thickness > 0 ? point.Thickness : 1) / scale;
                                var pt1 = CadCoordinateToView(point.Origin);
                                // A point is drawn as a short segment one stroke width long,
                                // running downward in view space from its origin, so it shows as a
                                // dot.
                                var pt2 = new Point(pt1.X, pt1.Y + thickness);
                                dc.DrawLine(pen, pt1, pt2);
                                break;
                            }
                        case Common.Cad.PolylineEntity pe:
                            {
                                // CadCoordinateToView is passed as a delegate so the static helper
                                // converts nodes with this layer's Dx and Dy.
                                DrawPolyline(dc, pe, CadCoordinateToView, pen, scale);
                                break;
                            }
                        case Common.Cad.TextEntity te:
                            {
                                var location = CadCoordinateToView(te.Origin);

                                // The text's own brush and typeface win; the layer's Foreground
                                // and Typeface are used only when those are null.
                                var brush = te.Brush ?? Foreground;
                                var typeface = te.Typeface ?? Typeface;
                                // Pixel-sized text is divided by scale so it keeps its screen
                                // size; other heights stay in map units. The rotation is converted
                                // to degrees without the negation used for arcs.
                                var height = te.IsSizePixel ? te.Height / scale : te.Height;
                                DrawText(dc, location, te.TextString, height, te.Rotation * 180 / Math.PI, te.AttachmentPoint.MapAttachmentPoint(), typeface, brush);
                                break;
                            }
                    }
                }
            }

            // Recorded after a complete draw so later Render(scale) calls can shift this drawing
            // while a new one is prepared.
            renderedWindowLocation = Map.WindowRect.Location;
            renderedViewOrigin = CadCoordinateToView(renderedWindowLocation.Value);
        }

        /// <summary>
        /// Draws the nodes chosen by GetIndicesToRender for the given scale, with a curved path and
        /// a cheaper straight-only path.
        /// </summary>
        static void DrawPolyline(DrawingContext dc, Common.Cad.PolylineEntity polylineEntity, Func<Point, Point> cadCoordinateToView, Pen pen, double scale)
        {
            var indicesToRender = polylineEntity.GetIndicesToRender(scale);

            if (polylineEntity.HasCurves)
            {
                PolylineNodeR previousNode = polylineEntity.Nodes[indicesToRender.First()];
                for (int i = 1; i < indicesToRender.Count; i++)
                {
                    var currentNode = polylineEntity.Nodes[indicesToRender[i]];
                    // A node's arc data describes the segment to the next node. The arc is used
                    // only when the two indices are adjacent, such as 3 then 4.
                    if (indicesToRender[i] - indicesToRender[i - 1] == 1)
                    {
                        DrawNodes(dc, previousNode, currentNode, cadCoordinateToView, pen, scale);
                    }
                    else
                    {
                        // cast the node to straight line node
                        var upr = (PolylineNodeR)(Point)previousNode;
                        // When indices skip nodes, such as 3 then 7, the arc of node 3 belongs to
                        // segment 3–4, so the joining segment is drawn from its plain point.
                        DrawNodes(dc, upr, currentNode, cadCoordinateToView, pen, scale);
                    }
                    previousNode = currentNode;
                }

                // More than two indices are required, so a two-point polyline does not draw its
                // only segment a second time backwards.
                if (polylineEntity.Closed &&
                    indicesToRender.Count > 2)
                {
                    // draw last one
                    DrawNodes(dc, previousNode, polylineEntity.Nodes[indicesToRender[0]], cadCoordinateToView, pen, scale);
                }
            }
            else
            {
                // it's simpler, only straight lines
                for (int i = 1; i < indicesToRender.Count; i++)
                {
                    // Without curves, every pair of consecutive chosen nodes is joined by a
                    // straight line.
                    var pt1 = cadCoordinateToView((Point)polylineEntity.Nodes[indicesToRender[i - 1]]);
                    var pt2 = cadCoordinateToView((Point)polylineEntity.Nodes[indicesToRender[i]]);
                    dc.DrawLine(pen, pt1, pt2);
                }

                if (polylineEntity.Closed &&
                   indicesToRender.Count > 2)
                {
                    // Joins the last chosen node back to the first to close the outline.
                    var pt1 = cadCoordinateToView((Point)polylineEntity.Nodes[indicesToRender[indicesToRender.Count - 1]]);
                    var pt2 = cadCoordinateToView((Point)polylineEntity.Nodes[indicesToRender[0]]);
                    dc.DrawLine(pen, pt1, pt2);
                }
            }
        }

        /// <summary>
        /// Draws the segment from previousNode to currentNode, as an arc when previousNode carries
        /// a radius.
        /// </summary>
        static void DrawNodes(DrawingContext dc, PolylineNodeR previousNode, PolylineNodeR currentNode, Func<Point, Point> cadCoordinateToView, Pen pen, double scale)
        {
            if (previousNode.HasRadius)
            {
                // Small arcs are dropped, not replaced by a chord. At scale 4, any radius up to
                // 0.5 in magnitude draws nothing.
                if (Math.Abs(previousNode.Radius) <= 2.0 / scale)
                {// do not render anything that's smaller then 2 pixels
                    return;
                }

                var startPoint = cadCoordinateToView((Point)previousNode);
                var endPoint = cadCoordinateToView((Point)currentNode);
                // The radius sign is ignored for size; the sweep direction comes only from
                // IsCounterClockwise.
                var r = Math.Abs(previousNode.Radius);
                var largeArc = previousNode.IsLargeArc;

                DrawArc(dc, Brushes.Transparent,
                    pen,
                    startPoint, endPoint,
                    new Size(r, r),
                    previousNode.IsCounterClockwise ? SweepDirection.Counterclockwise : SweepDirection.Clockwise,
                    largeArc);
            }
            else
            {
                var linePoint1 = (Point)previousNode;
                var linePoint2 = (Point)currentNode;
                var pt1 = cadCoordinateToView(linePoint1);
                var pt2 = cadCoordinateToView(linePoint2);
                dc.DrawLine(pen, pt1, pt2);

            }
        }

        /// <summary>
        /// Menu operates in the real world of CAD (not the ship system)
        /// </summary>
        public Projected2D MousePosition { get; set; }

        /// <summary>
        /// Context menu for this layer
        /// </summary>
        public IMenu ContextMenu
        {
            // Finds the line or polyline closest to MousePosition and offers its conversion
            // entries. Returns null when the layer is not selectable, nothing lies near the
            // cursor, or no candidate is found.
            get
            {
                if (!IsSelectable)
                {
                    return null;
                }

                // The half-width of the search box is one over the map scale; at scale 2, the box
                // is 1 unit across around the cursor.
                double linejoinAvoidId = 1 / Map.Scale;
                var e = new Common.Cad.SpatialIndex.Envelope(MousePosition.Easting.Value - linejoinAvoidId,
                    MousePosition.Northing.Value - linejoinAvoidId,
                    MousePosition.Easting.Value + linejoinAvoidId,
                    MousePosition.Northing.Value + linejoinAvoidId); // edge rendering
                var rows = data.Search(ref e);

                if (rows.Count == 0)
                { // no data
                    return null;
                }

                // find the closest line object under the cursor

                Common.Cad.AutoCadEntity sp = null;
                double minDist = double.MaxValue;
                var mousePoint = new Point(MousePosition.Easting.Projected2DValue, MousePosition.Northing.Projected2DValue);
                foreach (var row in rows)
                {
                    // Uses a fixed size of 2 in entity units, unlike the scale-based limit used
                    // when drawing.
                    if (row.Entity.Bounds.Height < 2 && row.Entity.Bounds.Width < 2)
                    {
                        continue;
                    }

                    switch (row.Entity)
                    {
                        case Common.Cad.LineEntity le:
                            {
                                var dist = Math.Abs(mousePoint.OffLineDistance(le.StartPoint, le.EndPoint));

                                // A strictly farther line is skipped; an equal distance replaces
                                // the current candidate.
                                if (dist > minDist)
                                {
                                    continue;
                                }
                                minDist = dist;
                                sp = le;
                                break;
                            }
                        case Common.Cad.PolylineEntity pe:
                            {
                                // must have at least one line entity
                                if (pe.Nodes.Count >= 2)
                                { // has enough node to compute distance

                                    var firstNode = pe.Nodes[0];

                                    for (int i = 1; i < pe.Nodes.Count; ++i)
                                    {
                                        var secondNode = pe.Nodes[i];

                                        // Each segment takes its shape from its first node. An arc
                                        // distance of NaN is ignored, so such a segment can never
                                        // be chosen.
                                        if (firstNode.HasRadius)
                                        {
                                            var distToCurve = Math.Abs(firstNode.DistanceFromCurve(secondNode, mousePoint));
                                            if (double.IsNaN(distToCurve) == false && distToCurve < minDist)
                                            {
                                                minDist = distToCurve;
                                                sp = pe;
                                            }
                                        }
                                        else
                                        {
                                            var distToLine = Math.Abs(mousePoint.OffLineDistance((Point)firstNode, (Point)secondNode));
                                            if (distToLine < minDist)
                                            {
                                                minDist = distToLine;
                                                sp = pe;
                                            }
                                        }

                                        // The loop only visits consecutive node pairs, from index
                                        // 0 to Count-1.
                                        firstNode = secondNode;
                                    }
                                }
                                break;
                            }
                    }
                }

                if (sp == null)
                {// no line
                    return null;
                }

                Common.Cad.PolylineEntity polylineEntity;
                string entityType;

                switch (sp)
                {
                    case Common.Cad.LineEntity le:
                        {
                            // A line is turned into a polyline so both kinds share the same menu
                            // builder.
                            polylineEntity = le.ToPolylineEntity();
                            entityType = "line";
                            break;
                        }
                    case Common.Cad.PolylineEntity pe:
                        {
                            polylineEntity = pe;
                            entityType = "polyline";
                            break;
                        }
                    default:
                        {
                            return null;
                        }
                }

                var menu = new Modules.Menu.ViewModels.MenuViewModel();
                // The title uses Name, then UniqueName's name, then an empty string, e.g. "Convert
                // Roads line to".
                var entity = new MenuItem($"Convert {Name ?? UniqueName?.Name ?? string.Empty} {entityType} to");

                menu.Add(entity);

                // The entries from BuildMenu become children of the single top-level item.
                var items = polylineEntity.BuildMenu();

                foreach (var item in items)
                {
                    entity.Add(item);
                }

                return menu;
            }
        }
    }
}
