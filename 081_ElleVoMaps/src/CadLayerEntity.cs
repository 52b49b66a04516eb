using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common.Cad;
using ElleVo.Common.Cad.SpatialIndex;
using ElleVo.Common.Extensions;

namespace ElleVo.Maps
{
    /// <summary>
    /// Draws the CAD entities of a spatial index on the map, placed by Dx and Dy (the projected
    /// position of the CAD origin), turned by Rz (radians, clockwise on the map like a heading)
    /// and scaled by ScaleFactor. Only the entities inside the visible window are drawn.
    /// </summary>
    /// <remarks>
    /// Unlike <see cref="LocalCadLayerEntity"/>, which redraws in the background, this entity
    /// draws at once on Render, so it follows moving objects such as vessel outlines.
    /// </remarks>
    public class CadLayerEntity : MapEntity
    {
        private ISpatialIndex<SpatialEntity<AutoCadEntity>> data;
        private double dx;
        private double dy;
        private double rz;
        private double scaleFactor = 1.0;

        public CadLayerEntity(Map map, ISpatialIndex<SpatialEntity<AutoCadEntity>> data, object tag = null)
            : base(map, tag)
        {
            this.data = data;
            Foreground = Brushes.White;
            Typeface = DefaultTypeFace;
            Thickness = 1.0;
            MinimumScale = 0;
            UpdateWorldRect();
        }

        /// <summary>
        /// The spatial index drawn; callers compare it by reference to see whether their entity
        /// list has been replaced.
        /// </summary>
        public ISpatialIndex<SpatialEntity<AutoCadEntity>> Data => data;

        /// <summary>
        /// When set, every entity is drawn with the pen it makes; otherwise with Foreground and
        /// the entity's own thickness (or Thickness when it has none).
        /// </summary>
        public IPenFactory OverridePenFactory { get; set; }

        public SolidColorBrush Foreground { get; set; }

        public Typeface Typeface { get; set; }

        /// <summary>
        /// Line width in screen pixels for entities that have no thickness of their own.
        /// </summary>
        public double Thickness { get; set; }

        public double Dx
        {
            get => dx;
            set { dx = value; UpdateWorldRect(); }
        }

        public double Dy
        {
            get => dy;
            set { dy = value; UpdateWorldRect(); }
        }

        public double Rz
        {
            get => rz;
            set { rz = value; UpdateWorldRect(); }
        }

        public double ScaleFactor
        {
            get => scaleFactor;
            set { scaleFactor = value; UpdateWorldRect(); }
        }

        /// <summary>
        /// Replaces the entities drawn; the bounds follow, and the caller renders when ready.
        /// </summary>
        public void UpdateEntities(ISpatialIndex<SpatialEntity<AutoCadEntity>> entities)
        {
            data = entities;
            UpdateWorldRect();
            Cull(CullRect);
        }

        /// <summary>
        /// Maps local coordinates (CAD coordinates with Y negated) to view coordinates: scale,
        /// then rotation about the CAD origin, then the move to the view position of (Dx, Dy).
        /// </summary>
        protected virtual Matrix CreateRenderMatrix()
        {
            var translation = WorldToView(new Point(Dx, Dy));
            var matrix = CreateScaleMatrix(ScaleFactor, ScaleFactor);
            matrix *= CreateRotationMatrixRadians(Rz);
            matrix *= CreateTranslationMatrix(translation.X, translation.Y);
            return matrix;
        }

        /// <summary>
        /// The same placement as CreateRenderMatrix, but into map coordinates.
        /// </summary>
        private Matrix CreateWorldMatrix()
        {
            var matrix = CreateScaleMatrix(ScaleFactor, ScaleFactor);
            matrix *= CreateRotationMatrixRadians(Rz);
            matrix *= CreateTranslationMatrix(Dx, -Dy);
            return matrix;
        }

        private bool HasPlacement =>
            !double.IsNaN(Dx) && !double.IsNaN(Dy) && !double.IsNaN(Rz) && !double.IsNaN(ScaleFactor) &&
            !double.IsInfinity(Dx) && !double.IsInfinity(Dy);

        private void UpdateWorldRect()
        {
            if (data == null || data.Count == 0 || !HasPlacement)
            {
                WorldRect = Rect.Empty;
                return;
            }

            var envelope = data.Envelope;
            if (double.IsInfinity(envelope.MinX) || double.IsInfinity(envelope.MaxX) ||
                double.IsInfinity(envelope.MinY) || double.IsInfinity(envelope.MaxY))
            {
                WorldRect = Rect.Empty;
                return;
            }

            // CAD Y grows upward and map Y downward, so the local box runs from -MaxY to -MinY.
            var local = new Rect(new Point(envelope.MinX, -envelope.MaxY), new Point(envelope.MaxX, -envelope.MinY));
            local.Transform(CreateWorldMatrix());
            WorldRect = local;
        }

        /// <summary>
        /// Hidden, culled, unplaced or outside its scale range, the entity draws nothing; the
        /// render context is still opened and closed so no stale drawing stays on screen.
        /// </summary>
        public override void Render(double scale)
        {
            using (var dc = RenderOpen())
            {
                if (Visibility != Visibility.Visible || IsCulled || data == null || !HasPlacement ||
                    !(scale > 0) || scale < MinimumScale || scale > MaximumScale)
                {
                    return;
                }

                var renderMatrix = CreateRenderMatrix();
                var entities = Search(renderMatrix);
                if (entities.Count == 0)
                {
                    return;
                }

                dc.PushTransform(new MatrixTransform(renderMatrix));
                DrawEntities(dc, entities, scale);
                dc.Pop();
            }
        }

        /// <summary>
        /// The entities whose bounds meet the visible window, found by taking the window back
        /// through the render matrix into CAD coordinates.
        /// </summary>
        private IReadOnlyList<SpatialEntity<AutoCadEntity>> Search(Matrix renderMatrix)
        {
            var windowRect = Map.WindowRect;
            if (windowRect.IsEmpty || !renderMatrix.HasInverse)
            {
                return data.Search();
            }

            var viewRect = new Rect(MapToView(windowRect.TopLeft), MapToView(windowRect.BottomRight));
            var toLocal = renderMatrix;
            toLocal.Invert();
            viewRect.Transform(toLocal);

            var envelope = new Envelope(viewRect.Left, -viewRect.Bottom, viewRect.Right, -viewRect.Top);
            return data.Search(in envelope);
        }

        private void DrawEntities(DrawingContext dc, IReadOnlyList<SpatialEntity<AutoCadEntity>> entities, double scale)
        {
            // The render matrix scales by ScaleFactor too, so pixel sizes are divided by both to
            // come out at the intended width on screen.
            var pixel = 1.0 / (scale * (ScaleFactor > 0 ? ScaleFactor : 1.0));
            var overridePen = OverridePenFactory?.CreatePen(Foreground, Thickness, 1.0 / pixel);
            var minSize = pixel * 3;

            Pen PenFor(double entityThickness)
            {
                if (overridePen != null)
                {
                    return overridePen;
                }

                return new Pen(Foreground, (entityThickness > 0 ? entityThickness : Thickness) * pixel);
            }

            Point ToLocal(Point cadPoint) => LocalToView(cadPoint);

            foreach (var sp in entities)
            {
                var entity = sp.Entity;

                // Entities under 3 pixels in both width and height are not drawn.
                if (entity.Bounds.Height < minSize && entity.Bounds.Width < minSize)
                {
                    continue;
                }

                switch (entity)
                {
                    case ArcEntity arc:
                        DrawArc(dc, null, PenFor(arc.Thickness),
                            ToLocal(arc.StartPoint), ToLocal(arc.EndPoint),
                            new Size(arc.Radius, arc.Radius),
                            arc.Clockwise ? SweepDirection.Clockwise : SweepDirection.Counterclockwise,
                            arc.IsLargeArc);
                        break;
                    case CircleEntity circle:
                        dc.DrawEllipse(null, PenFor(circle.Thickness), ToLocal(circle.Center), circle.Radius, circle.Radius);
                        break;
                    case EllipseEntity ellipse:
                        {
                            var center = ToLocal(ellipse.Center);
                            var rotated = ellipse.Rotation.NE(0);
                            // The CAD rotation is counter-clockwise in radians; on the y-down local
                            // plane that is a negative angle in degrees.
                            if (rotated)
                                dc.PushTransform(new RotateTransform(-ellipse.Rotation * 180 / Math.PI, center.X, center.Y));
                            dc.DrawEllipse(null, PenFor(0), center, ellipse.MajorRadius, ellipse.MinorRadius);
                            if (rotated)
                                dc.Pop();
                            break;
                        }
                    case EllipticalArc eArc:
                        DrawArc(dc, null, PenFor(0),
                            ToLocal(eArc.StartPoint), ToLocal(eArc.EndPoint),
                            new Size(eArc.MajorRadius, eArc.MinorRadius),
                            eArc.Clockwise ? SweepDirection.Clockwise : SweepDirection.Counterclockwise,
                            eArc.IsLargeArc,
                            -eArc.Rotation * 180 / Math.PI);
                        break;
                    case LineEntity line:
                        dc.DrawLine(PenFor(line.Thickness), ToLocal(line.StartPoint), ToLocal(line.EndPoint));
                        break;
                    case PointEntity point:
                        {
                            // A point is drawn as a one pixel long vertical line, since a line of
                            // no length would not show.
                            var pt = ToLocal(point.Origin);
                            dc.DrawLine(PenFor(point.Thickness), pt, new Point(pt.X, pt.Y + pixel));
                            break;
                        }
                    case PolylineEntity polyline:
                        DrawPolyline(dc, polyline, PenFor(0), scale);
                        break;
                    case TextEntity text:
                        {
                            var height = text.IsSizePixel ? text.Height * pixel : text.Height;
                            DrawText(dc, ToLocal(text.Origin), text.TextString, height, text.Rotation * 180 / Math.PI,
                                text.AttachmentPoint.MapAttachmentPoint(), text.Typeface ?? Typeface, text.Brush ?? Foreground);
                            break;
                        }
                }
            }
        }

        private void DrawPolyline(DrawingContext dc, PolylineEntity polyline, Pen pen, double scale)
        {
            var indices = polyline.GetIndicesToRender(scale);
            if (indices.Count < 2)
            {
                return;
            }

            var geometry = new StreamGeometry();
            using (var context = geometry.Open())
            {
                context.BeginFigure(LocalToView((Point)polyline.Nodes[indices[0]]), false, polyline.Closed && indices.Count > 2);
                for (var i = 1; i < indices.Count; i++)
                {
                    AddSegment(context, polyline.Nodes[indices[i - 1]], polyline.Nodes[indices[i]], indices[i] - indices[i - 1] == 1);
                }

                // The closing segment is drawn only with three or more nodes; with two it would
                // lie on the one already drawn.
                if (polyline.Closed && indices.Count > 2)
                {
                    AddSegment(context, polyline.Nodes[indices[indices.Count - 1]], polyline.Nodes[indices[0]],
                        indices[0] == 0 && indices[indices.Count - 1] == polyline.Nodes.Count - 1);
                }
            }

            geometry.Freeze();
            dc.DrawGeometry(null, pen, geometry);
        }

        /// <summary>
        /// The curve stored on a node only applies to the segment to the next node, so a segment
        /// that skips nodes is drawn straight.
        /// </summary>
        private void AddSegment(StreamGeometryContext context, PolylineNodeR from, PolylineNodeR to, bool consecutive)
        {
            var end = LocalToView((Point)to);
            if (consecutive && from.HasRadius)
            {
                var r = Math.Abs(from.Radius);
                context.ArcTo(end, new Size(r, r), 0, from.IsLargeArc,
                    from.IsCounterClockwise ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, false);
            }
            else
            {
                context.LineTo(end, true, false);
            }
        }
    }
}
