/*
 * Draws one geometry at a map origin and switches to a fixed-size alternative shape when the main
 * one becomes too small on screen. It holds line-style settings that can be filled from several
 * config types or from XML. Render checks visibility and scale, and builds a matrix from
 * TransformMatrix plus the view position of Origin. It then culls against the view rectangle and
 * either draws AlternativeGeometry, skips drawing, or draws Geometry with the pen from CreatePen.
 * The UpdateConfig overloads rewrite stroke, dash and display settings and mark the cached pen
 * stale, so the next render builds a new pen.
 */
namespace ElleVo.Maps
{
    using ElleVo.Common;
    using ElleVo.Common.Extensions;
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Xml.Linq;

    /// <summary>
    /// Implements a map entity that host a WPF <see cref="Geometry"/> object as its geometry.
    /// </summary>
    public class MapGeometryEntity : MapEntity
    {
        /// <summary>
        /// Pen reused across renders while the scale and the Stroke brush object stay the same.
        /// </summary>
        private Pen cachedPen;
        private double cachedPenScale = double.NaN;

        /// <summary>
        /// Size, in bounds-times-scale units, at or below which AlternativeGeometry is drawn
        /// instead of Geometry; it is also the size the alternative's larger side is stretched to.
        /// </summary>
        public double MinAlternativeSize { get; set; } = 5;

        /// <summary>
        /// Size, in bounds-times-scale units, at or below which nothing is drawn when there is no
        /// alternative geometry.
        /// </summary>
        public double MinCullSize { get; set; } = 2;

        /// <summary>
        /// Construct a new instance of the <see cref="MapGeometryEntity"/> class.
        /// </summary>
        /// <param name="map">The map where this entity belongs.</param>
        /// <param name="tag">An optional user object stowed into each entity.</param>
        public MapGeometryEntity(Map map, Helpers loadHelper = null, object tag = null)
            : base(map, tag)
        {
            this.Stroke = Brushes.Red;
            this.Thickness = 1;
            // A solid dash style by default means CreatePen always copies a dash style unless one
            // is set to null.
            this.DashStyle = DashStyles.Solid;
            this.DashCap = PenLineCap.Flat;
        }

        public SolidColorBrush Foreground { get; set; }

        public SolidColorBrush Stroke { get; set; }

        public DashStyle DashStyle { get; set; }

        public PenLineCap DashCap { get; set; }

        public double Thickness { get; set; }

        public Geometry Geometry { get; set; }

        public Geometry AlternativeGeometry { get; set; }

        public Matrix TransformMatrix { get; set; }

        public bool FixedScale { get; set; }

        public int EntityCount { get; set; }

        private Pen CreatePen(double scale)
        {
            // Stroke is compared by reference, so assigning a new brush forces a rebuild even when
            // the color is the same, while changing the current brush's Color in place does not.
            if (this.cachedPen != null && RealExtensions.EQ(scale, this.cachedPenScale) && this.Stroke == this.cachedPen.Brush)
            {
                return this.cachedPen;
            }

            // The width is Thickness divided by scale. DashCap decides how the ends of each dash
            // are drawn, which matters for zero-length dashes.
            this.cachedPen = new Pen(this.Stroke, this.Thickness / scale)
            {
                DashCap = this.DashCap,
            };

            if (this.DashStyle != null)
            {
                this.cachedPen.DashStyle = this.DashStyle;
            }

            this.cachedPenScale = scale;

            return this.cachedPen;
        }

        public override void Render(double scale)
        {
            // Closing an empty render context clears the previous drawing, so nothing shows when
            // the entity is hidden, zoomed out, empty or has no valid origin.
            if (this.Visibility != Visibility.Visible || this.IsCulled || scale < this.MinimumScale || this.Geometry == null || this.Geometry.IsEmpty() || this.Origin == MapEntity.PositionInvalid)
            {
                using (this.RenderOpen())
                {
                }

                return;
            }

            Point viewLocation = this.MapToView(this.Origin);

            using (var dc = this.RenderOpen())
            {
                Matrix matrix = this.TransformMatrix;
                // The view position is added to the offset already held in TransformMatrix.
                matrix.OffsetX += viewLocation.X;
                matrix.OffsetY += viewLocation.Y;

                MatrixTransform transform = new MatrixTransform(matrix);

                // These are the geometry's bounds in view space after the full transform.
                Rect bounds = transform.TransformBounds(this.Geometry.Bounds);
                // Both cull corners are mapped to view space; the two-point Rect constructor
                // orders the coordinates, so a y flip in MapToView still gives a positive size.
                Rect cullRect = new Rect(this.MapToView(this.CullRect.TopLeft), this.MapToView(this.CullRect.BottomRight));

                // Returning inside the using block still closes the context, so an entity outside
                // the view ends up with an empty drawing.
                if (!cullRect.Contains(bounds) && !cullRect.IntersectsWith(bounds))
                {
                    // Entirely out of view.
                    return;
                }

                // The on-screen size is estimated as view bounds times scale, e.g. bounds 3 by 10
                // at scale 0.5 give 1.5 by 5.
                double sy = bounds.Height * scale;
                double sx = bounds.Width * scale;

                // The alternative shape is used only when both sides are at or below
                // MinAlternativeSize.
                if (this.AlternativeGeometry != null && sx <= this.MinAlternativeSize && sy <= this.MinAlternativeSize)
                {
                    var origBounds = transform.TransformBounds(this.AlternativeGeometry.Bounds);
                    // The factor stretches the alternative's larger side to MinAlternativeSize,
                    // e.g. transformed bounds 10 by 4 at scale 0.25 give 5 / (10 * 0.25) = 2.
                    var altScale = this.MinAlternativeSize / (Math.Max(origBounds.Width, origBounds.Height) * scale);

                    dc.PushTransform(transform);
                    dc.PushTransform(new ScaleTransform(altScale, altScale));
                    // The pen is built for altScale * scale so that, after the extra
                    // ScaleTransform, the line ends up Thickness/scale wide like the main
                    // geometry.
                    dc.DrawGeometry(this.Foreground, this.CreatePen(altScale * scale), this.AlternativeGeometry);
                }
                else
                {
                    // With no alternative, a geometry at most MinCullSize in both directions is
                    // skipped, e.g. 1.5 by 1.5 is skipped but 1.5 by 5 is drawn.
                    if (sx <= this.MinCullSize && sy <= this.MinCullSize)
                    {
                        return;
                    }

                    dc.PushTransform(transform);
                    // Foreground is the fill; when it is null only the outline is drawn.
                    dc.DrawGeometry(this.Foreground, this.CreatePen(scale), this.Geometry);
                }
            }
        }

        public void UpdateConfig(LineConfig config)
        {
            if (config == null)
            {
                return;
            }

            // A new brush object differs from the cached pen's brush, which on its own already
            // forces CreatePen to rebuild.
            this.Stroke = new SolidColorBrush(config.Color);
            this.Thickness = config.Thickness;
            this.DashStyle = new DashStyle(config.DashArray, 0);
            // A zero-length dash draws nothing with flat caps, so a square cap is chosen to turn
            // such entries into visible dots.
            this.DashCap = this.DashStyle.Dashes.Contains(0) ? PenLineCap.Square : PenLineCap.Flat;
            // Setting the cached scale to NaN marks the cached pen as stale.
            this.cachedPenScale = double.NaN;
        }

        public void UpdateConfig(LineEntityConfig config)
        {
            if (config == null)
            {
                return;
            }

            // Hidden keeps the entity's layout slot; the visibility check in Render treats it like
            // any other non-visible state.
            this.Visibility = config.IsVisible ? Visibility.Visible : Visibility.Hidden;
            this.Stroke = new SolidColorBrush(config.Line.Color);
            this.Thickness = config.Line.Thickness;
            this.DashStyle = new DashStyle(config.Line.DashArray, 0);
            this.MinimumScale = config.MinimumScale;
            this.MaximumScale = config.MaximumScale;
            this.Opacity = config.Opacity;
            // The fill uses the same color as the line, so closed shapes render solid in the line
            // color.
            this.Foreground = new SolidColorBrush(config.Line.Color);
            this.DashCap = this.DashStyle.Dashes.Contains(0) ? PenLineCap.Square : PenLineCap.Flat;
            this.cachedPenScale = double.NaN;
        }

        public void UpdateConfig(LineGraphicConfig config)
        {
            if (config == null)
            {
                return;
            }

            // Same as the entity-config overload, except that colors, thickness and dashes come
            // straight from this config rather than a nested line config.
            this.Visibility = config.IsVisible ? Visibility.Visible : Visibility.Hidden;
            this.Stroke = new SolidColorBrush(config.Color);
            this.Thickness = config.Thickness;
            this.DashStyle = new DashStyle(config.DashArray, 0);
            this.MinimumScale = config.MinimumScale;
            this.MaximumScale = config.MaximumScale;
            this.Opacity = config.Opacity;
            this.Foreground = new SolidColorBrush(config.Color);
            this.DashCap = this.DashStyle.Dashes.Contains(0) ? PenLineCap.Square : PenLineCap.Flat;
            this.cachedPenScale = double.NaN;
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);

            if (this.Foreground != null)
            {
                element.Add(new XAttribute("Foreground", this.Foreground.ToBrushString()));
            }

            if (this.Stroke != null)
            {
                element.Add(new XAttribute("Stroke", this.Stroke.ToBrushString()));
            }

            // Opacity is always written, even at its default.
            element.Add(new XAttribute("Opacity", this.Opacity.ToString()));

            return element;
        }

        public override bool FromXElement(XElement xElement)
        {
            if (base.FromXElement(xElement))
            {
                var value = xElement.GetAttributeValue<string>("Foreground", null);

                if (value != null)
                {
                    try
                    {
                        // A frozen brush cannot be changed, so a frozen or missing Foreground is
                        // replaced; otherwise its Color is set in place on the shared brush
                        // object.
                        if (this.Foreground == null || this.Foreground.IsFrozen)
                        {
                            this.Foreground = BrushExtensions.FromBrushString(value);
                        }
                        else
                        {
                            this.Foreground.Color = ColorExtensions.FromColorString(value);
                        }
                    }
                    catch
                    {
                    }
                }

                value = xElement.GetAttributeValue<string>("Stroke", null);

                if (value != null)
                {
                    try
                    {
                        // Stroke starts as the frozen Brushes.Red, so the first load replaces it.
                        if (this.Stroke.IsFrozen)
                        {
                            this.Stroke = BrushExtensions.FromBrushString(value);
                        }
                        else
                        {
                            this.Stroke.Color = ColorExtensions.FromColorString(value);
                        }
                    }
                    catch
                    {
                    }
                }

                // A missing Opacity attribute resets opacity to 1.0.
                this.Opacity = xElement.GetAttributeValue<double>("Opacity", 1.0);

                return true;
            }

            return false;
        }
    }
}
