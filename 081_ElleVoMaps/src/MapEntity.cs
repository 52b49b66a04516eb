/*
 * Base for drawable map items built on WPF's DrawingVisual. Each entity belongs to a Map, holds a
 * world origin and bounds, and flags itself culled when those bounds miss the cull rectangle.
 * Subclasses draw in Render(scale), while the parameterless Render takes the scale from the Map
 * and swallows failures. Setting Origin re-runs Cull against the stored rectangle before raising
 * OriginChanged. Static helpers build matrices, turn anchors into offsets, and draw anchored,
 * rotated text and arcs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common.Cad;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;

namespace ElleVo.Maps
{
    public abstract class MapEntity : DrawingVisual
    {
        private Map map;
        private Point origin;
        private bool isCulled;

        /// <summary>
        /// A null map is accepted only because the field already starts null, so the Map setter
        /// sees no change and never reads CullRect; MapEntity.None relies on this.
        /// </summary>
        protected MapEntity(Map map, object tag = null)
        {
            Map = map;
            Tag = tag;
            // An empty WorldRect makes Cull return early, so a new entity stays not culled until
            // real bounds are supplied.
            WorldRect = Rect.Empty;
            // MaximumScale has no upper limit and MinimumScale stays 0, so a subclass that checks
            // the range draws at every scale unless told otherwise.
            MaximumScale = double.PositiveInfinity;
        }

        public static readonly Point PositionInvalid = new Point(double.NaN, double.NaN);
        public static Typeface DefaultTypeFace = new Typeface("Tahoma");

        public static MapEntity None = new MapEntityNone(null);

        public abstract void Render(double scale);

        public Map Map
        {
            get { return map; }
            // Copies the map's CullRect only when the map actually changes and does not call Cull,
            // so IsCulled keeps its old value for now. The new value is dereferenced, so it must
            // be non-null.
            set
            {
                if (map != value)
                {
                    map = value;
                    CullRect = map.CullRect;
                }
            }
        }

        public object Tag { get; set; }
        public string Name { get; set; }
        public IUniqueName UniqueName { get; set; }
        public Visibility Visibility { get; set; }

        public Point Origin
        {
            get { return origin; }
            // Re-culls before raising OriginChanged, so handlers already see an IsCulled that
            // matches the new position; subclasses whose WorldRect follows Origin depend on this
            // order.
            set
            {
                if (origin != value)
                {
                    origin = value;
                    Cull(CullRect);
                    OnOriginChanged();
                }
            }
        }

        public double MinimumScale { get; set; }
        public double MaximumScale { get; set; }
        /// <summary>
        /// Bounds in world coordinates tested by Cull; Rect.Empty means unknown and turns culling
        /// off for this entity.
        /// </summary>
        public virtual Rect WorldRect { get; set; }

        /// <summary>
        /// Holds the last rectangle given to Cull or copied from the Map; an Origin change re-uses
        /// it rather than asking the map again.
        /// </summary>
        protected Rect CullRect { get; set; }

        public bool IsCulled
        {
            get { return isCulled; }
            set
            {
                if (isCulled != value)
                {
                    isCulled = value;
                }
            }
        }

        /// <summary>
        /// Stores the rectangle first, then leaves IsCulled untouched when either rectangle is
        /// empty. Otherwise the entity is culled only when the two share no point. Example: cull
        /// rect (0,0,100,100) and world rect (150,10,0,0) do not meet, so IsCulled becomes true.
        /// </summary>
        public virtual void Cull(Rect cullRect)
        {
            CullRect = cullRect;
            if (cullRect.IsEmpty || WorldRect.IsEmpty)
                return;

            var worldRect = WorldRect;
            if (cullRect.Contains(worldRect))
                IsCulled = false;
            else if (cullRect.IntersectsWith(worldRect))
                IsCulled = false;
            else
                IsCulled = true;
        }

        public Point MapToView(Point point)
        {
            return Map.Projection.MapToView(point);
        }

        internal Point WorldToView(Point point)
        {
            return Map.Projection.WorldToView(point);
        }

        /// <summary>
        /// Negates Y only, with no offset or scale: (3, 2) becomes (3, -2).
        /// </summary>
        internal Point LocalToView(Point point)
        {
            return new Point(point.X, -point.Y);
        }

        public virtual IEnumerable<AutoCadEntity> RenderToCadEntities()
        {
            yield break;
        }

        /// <summary>
        /// Draws at the map's current scale. Any exception, including one from a missing Map, is
        /// caught and dropped, so the caller carries on.
        /// </summary>
        public void Render()
        {
            try
            {
                Render(Map.Scale);
            }
            catch
            {
            }
        }

        public event EventHandler<EventArgs> OriginChanged;

        /// <summary>
        /// Exceptions from handlers are swallowed. Because a multicast delegate stops at the first
        /// handler that throws, the handlers after it are not called.
        /// </summary>
        protected void OnOriginChanged()
        {
            if (OriginChanged != null)
            {
                try
                {
                    OriginChanged(this, EventArgs.Empty);
                }
                catch
                {
                }
            }
        }

        public ISelectable ISelectable { get; set; }

        #region XML

        public virtual XElement ToXElement(XName name)
        {
            var xElement = new XElement(name,
                new XAttribute("Visibility", Visibility));
            return xElement;
        }

        /// <summary>
        /// Returns false only for null input; otherwise it reads Visibility, passing Visible as the
        /// default, and reports success.
        /// </summary>
        public virtual bool FromXElement(XElement xElement)
        {
            if (xElement == null)
                return false;
            Visibility = xElement.GetAttributeValue("Visibility", Visibility.Visible);
            return true;
        }

        #endregion

        #region Drawing

        /// <summary>
        /// WPF's default Matrix is identity, so setting only the diagonal yields a pure scale: (2,
        /// 3) with scaleX 2 and scaleY -1 gives (4, -3).
        /// </summary>
        public static Matrix CreateScaleMatrix(double scaleX, double scaleY)
        {
            return new Matrix {M11 = scaleX, M22 = scaleY};
        }

        public static Matrix CreateTranslationMatrix(double offsetX, double offsetY)
        {
            return new Matrix {OffsetX = offsetX, OffsetY = offsetY};
        }

        public static Matrix CreateRotationMatrix(double angle)
        {
            return CreateRotationMatrixRadians(Angle.DegreeToRadian(angle));
        }

        /// <summary>
        /// WPF multiplies row vectors, so x' = x·cos − y·sin and y' = x·sin + y·cos; at 90 degrees,
        /// (1, 0) maps to (0, 1).
        /// </summary>
        public static Matrix CreateRotationMatrixRadians(double radianAngle)
        {
            var sin = Math.Sin(radianAngle);
            var cos = Math.Cos(radianAngle);
            return new Matrix {M11 = cos, M21 = -sin, M12 = sin, M22 = cos};
        }

        /// <summary>
        /// Creates a rotation matrix for a rotation around a circle center, required for rotation around a circle center. 
        /// Rotation is counter-clockwise.
        /// 
        /// The offset is found by first rotating the bounding box upper left corner at point(a, b) around an angle t. 
        /// (x`, y`) = (xcos(t) - ysin(t), xsin(t)+ycos(t))
        /// Then remove the rotation angle around the center point of the bounding box.
        /// (a, b) - (x`,y`) = ...
        /// </summary>
        public static Matrix CreateRotationMatrix(Angle angle, double centerX, double centerY)
        {
            var radianAngle = angle.Radians;
            var sin = Math.Sin(radianAngle);
            var cos = Math.Cos(radianAngle);
            // The offsets keep (centerX, centerY) fixed. With center (10, 0) at 90 degrees,
            // OffsetX is 10 and OffsetY is -10, so the center maps to (0 − 0 + 10, 10 + 0 − 10) =
            // (10, 0).
            return new Matrix
            {
                // rotation
                M11 = cos,
                M21 = -sin,
                M12 = sin,
                M22 = cos,
                // the shift is just offset by how much the window will go off center, so center it back
                OffsetX = centerX * (1.0 - cos) + (centerY * sin),
                OffsetY = centerY * (1.0 - cos) - (centerX * sin)
            };
        }

        public static Matrix CreateRotationMatrixRadians(double radianAngle, double centerX, double centerY)
        {
            var sin = Math.Sin(radianAngle);
            var cos = Math.Cos(radianAngle);
            return new Matrix
            {
                // rotation
                M11 = cos,
                M21 = -sin,
                M12 = sin,
                M22 = cos,
                // the shift is just offset by how much the window will go off center, so center it back
                OffsetX = centerX * (1.0 - cos) + (centerY * sin),
                OffsetY = centerY * (1.0 - cos) - (centerX * sin)
            };
        }

        /// <summary>
        /// Measures from the centre using half sizes, and uses only the size of bounds, not its
        /// position. For a 40×20 rect, TopLeft gives (-20, -10); unknown values give (0, 0).
        /// </summary>
        public static Point GetOffset(PositionOrigin position, Rect bounds)
        {
            switch (position)
            {
                case PositionOrigin.TopLeft:
                    return new Point(-0.5 * bounds.Width, -0.5 * bounds.Height);
                case PositionOrigin.TopCenter:
                    return new Point(0, -0.5 * bounds.Height);
                case PositionOrigin.TopRight:
                    return new Point(0.5 * bounds.Width, -0.5 * bounds.Height);
                case PositionOrigin.CenterLeft:
                    return new Point(-0.5 * bounds.Width, 0);
                case PositionOrigin.Center:
                    return new Point(0, 0);
                case PositionOrigin.CenterRight:
                    return new Point(0.5 * bounds.Width, 0);
                case PositionOrigin.BottomLeft:
                    return new Point(-0.5 * bounds.Width, 0.5 * bounds.Height);
                case PositionOrigin.BottomCenter:
                    return new Point(0, 0.5 * bounds.Height);
                case PositionOrigin.BottomRight:
                    return new Point(0.5 * bounds.Width, 0.5 * bounds.Height);
                default:
                    return new Point(0, 0);
            }
        }

        /// <summary>
        /// Returns where the box's top-left corner must go so that the named point of a
        /// width×height box lands on the anchor. For 40×20, BottomRight gives (-40, -20); unknown
        /// values act like TopLeft.
        /// </summary>
        public static Point GetOffset(PositionOrigin position, double width, double height)
        {
            switch (position)
            {
                case PositionOrigin.TopLeft:
                    return new Point(0, 0);
                case PositionOrigin.TopCenter:
                    return new Point(-0.5 * width, 0);
                case PositionOrigin.TopRight:
                    return new Point(-width, 0);
                case PositionOrigin.CenterLeft:
                    return new Point(0, -0.5 * height);
                case PositionOrigin.Center:
                    return new Point(-0.5 * width, -0.5 * height);
                case PositionOrigin.CenterRight:
                    return new Point(-width, -0.5 * height);
                case PositionOrigin.BottomLeft:
                    return new Point(0, -height);
                case PositionOrigin.BottomCenter:
                    return new Point(-0.5 * width, -height);
                case PositionOrigin.BottomRight:
                    return new Point(-width, -height);
                default:
                    return new Point(0, 0);
            }
        }

        /// <summary>
        /// Shifts the box further by margin: 40×20 with margin 2 gives TopLeft (2, 2) and
        /// BottomRight (-42, -22). Center and CenterRight add no X margin and shift Y by -margin.
        /// </summary>
        public static Point GetOffset(PositionOrigin position, double width, double height, double margin)
        {
            switch (position)
            {
                case PositionOrigin.TopLeft:
                    return new Point(margin, margin);
                case PositionOrigin.TopCenter:
                    return new Point(-0.5 * width - margin, margin);
                case PositionOrigin.TopRight:
                    return new Point(-width - margin, margin);
                case PositionOrigin.CenterLeft:
                    return new Point(margin, -0.5 * height - margin);
                case PositionOrigin.Center:
                    return new Point(-0.5 * width, -0.5 * height - margin);
                case PositionOrigin.CenterRight:
                    return new Point(-width, -0.5 * height - margin);
                case PositionOrigin.BottomLeft:
                    return new Point(margin, -height - margin);
                case PositionOrigin.BottomCenter:
                    return new Point(-0.5 * width - margin, -height - margin);
                case PositionOrigin.BottomRight:
                    return new Point(-width - margin, -height - margin);
                default:
                    return new Point(margin, margin);
            }
        }

        /// <summary>
        /// Draws text with its top-left at textViewOrigin after alignment shifts, optionally over a
        /// highlight and optionally rotated about that origin. Rotation is in degrees and negated,
        /// so on screen a positive value turns the text counter-clockwise.
        /// </summary>
        public static void DrawText(DrawingContext dc,
            Point textViewOrigin, string text,
            double emSize, double rotation,
            Typeface typeface, Brush foreground,
            double emSizeMargin = 0.0,
            TextAlignment textAlignment = TextAlignment.Left,
            VerticalAlignment verticalAlignment = VerticalAlignment.Top,
            Brush background = null, double pixelsPerDip = 1.0)
        {
            // emSize must be less than 35791.39406666667 for the FormattedText constructor to work
            var formattedText = new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, Math.Min(emSize, Constants.MaxFontEmSize), foreground, pixelsPerDip) {TextAlignment = textAlignment};

            // emSizeMargin moves Left-aligned text right and Right-aligned text left; Center and
            // Justify ignore it.
            switch (textAlignment)
            {
                case TextAlignment.Left:
                    textViewOrigin.X += emSizeMargin;
                    break;
                case TextAlignment.Right:
                    textViewOrigin.X -= emSizeMargin;
                    break;
                case TextAlignment.Center:
                    break;
                case TextAlignment.Justify:
                    break;
            }

            // Middle lifts the text by half its height, so text 14 px tall rises 7. Bottom lifts
            // it by its full height less the margin, and Top lifts it by the margin.
            switch (verticalAlignment)
            {
                case VerticalAlignment.Middle:
                    textViewOrigin.Y -= (formattedText.Height / 2.0);
                    break;
                case VerticalAlignment.Bottom:
                    textViewOrigin.Y -= (formattedText.Height);
                    textViewOrigin.Y += emSizeMargin;
                    break;
                case VerticalAlignment.Top:
                    textViewOrigin.Y -= emSizeMargin;
                    break;
            }

            var pt = new Point();
            var useMatrix = false;
            // The rotation is pushed as a transform about textViewOrigin, so the background and
            // the text turn together.
            if (rotation != 0.0)
            {
                var matrix = Matrix.Identity;
                matrix.Rotate(-rotation);
                var pt1 = matrix.Transform(pt);

                matrix = Matrix.Identity;
                matrix.RotateAt(-rotation, textViewOrigin.X, textViewOrigin.Y);
                matrix.Translate(pt1.X, pt1.Y);
                var button2Transform = new MatrixTransform(matrix);
                dc.PushTransform(button2Transform);
                useMatrix = true;
            }
            else
            {
                textViewOrigin.X += pt.X;
                textViewOrigin.Y += pt.Y;
            }

            // Skips the fill for null and for the shared Brushes.Transparent instance. The
            // highlight is built at the final origin, so it lies under the glyphs.
            if (background != null && background != Brushes.Transparent)
            {
                var rect = formattedText.BuildHighlightGeometry(textViewOrigin);
                dc.DrawGeometry(background, null, rect);
            }

            dc.DrawText(formattedText, textViewOrigin);

            // Pops only when a transform was pushed, which keeps dc's push and pop stack balanced
            // for later drawing.
            if (useMatrix)
                dc.Pop();
        }

        /// <summary>
        /// Places the text by anchor rather than by vertical alignment. The margin-aware GetOffset
        /// turns textPosition and the measured size into a top-left offset.
        /// </summary>
        public static void DrawText(DrawingContext dc,
            Point textViewOrigin, string text,
            double emSize, double rotation,
            PositionOrigin textPosition,
            Typeface typeface, Brush foreground,
            double pixelsPerDip = 1.0,
            double emSizeMargin = 0.0,
            TextAlignment textAlignment = TextAlignment.Left,
            Brush background = null)
        {
            var formattedText = new FormattedText(
                text,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                typeface, Math.Min(emSize, Constants.MaxFontEmSize), foreground, pixelsPerDip)
            {
                TextAlignment = textAlignment
            };
            var offset = GetOffset(textPosition, formattedText.WidthIncludingTrailingWhitespace, formattedText.Height, emSizeMargin);
            // Right alignment adds the width back, and Center or Justify add half of it. Example:
            // text 60 px wide, anchored TopRight with margin 0, gets offset X -60, which Right
            // alignment returns to 0.
            switch (textAlignment)
            {
                case TextAlignment.Right:
                    offset.X += formattedText.WidthIncludingTrailingWhitespace;
                    break;
                case TextAlignment.Center:
                case TextAlignment.Justify:
                    offset.X += (formattedText.WidthIncludingTrailingWhitespace / 2.0);
                    break;
                case TextAlignment.Left:
                    break;
            }

            var isRotate = false;
            if (rotation != 0.0)
            {
                // the calculations for the offsetting is changed because of the rotation
                var matrix = Matrix.Identity;
                matrix.Rotate(-rotation);
                // The offset is turned by the same angle, so the anchor shift follows the text
                // direction: at rotation 90, offset (-30, 0) becomes (0, 30).
                var transformedOffset = matrix.Transform(offset);

                matrix = Matrix.Identity;
                matrix.RotateAt(-rotation, textViewOrigin.X, textViewOrigin.Y);
                // Rotating about textViewOrigin first and then translating by the turned offset
                // keeps the anchor point itself at textViewOrigin while the box turns around it.
                matrix.Translate(transformedOffset.X, transformedOffset.Y);

                dc.PushTransform(new MatrixTransform(matrix));
                isRotate = true;
            }
            else
            {
                textViewOrigin.X += offset.X;
                textViewOrigin.Y += offset.Y;
            }

            if (background != null)
            {
                var rect = formattedText.BuildHighlightGeometry(textViewOrigin);
                dc.DrawGeometry(background, null, rect);
            }

            dc.DrawText(formattedText, textViewOrigin);

            if (isRotate)
                dc.Pop();
        }

        #endregion

        /// <summary>
        /// Draws one elliptical arc from start to end as an open, unfilled figure for the pen to
        /// stroke; rotationAngle is the ellipse's x-axis rotation in degrees.
        /// </summary>
        internal static void DrawArc(DrawingContext drawingContext, Brush brush, Pen pen, 
            Point start, Point end, Size radius, 
            SweepDirection sweepDirection, bool isLargeArc, double rotationAngle = 0)
        {
            var streamGeomertry = new StreamGeometry();

            using (var context = streamGeomertry.Open())
            {
                context.BeginFigure(start, false, false);
                context.ArcTo(end, radius, rotationAngle, isLargeArc, sweepDirection, true, false);
            }

            drawingContext.DrawGeometry(brush, pen, streamGeomertry);
        }
    }
}
