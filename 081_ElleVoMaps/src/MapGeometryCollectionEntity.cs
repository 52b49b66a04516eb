/*
 * Draws a set of geometries that share one origin, one transform and one default pen, and saves or
 * loads brush colors and opacity as XML attributes. Render maps Origin to view space and builds a
 * single matrix from TransformMatrix with that view offset. It then draws each geometry that falls
 * in the cull rectangle and is not too small, using the geometry's own brush or the pen cached by
 * CreatePen. ToXElement and FromXElement extend the base element with Foreground, Stroke and
 * Opacity, and loading reads these only after the base load succeeds.
 */
namespace ElleVo.Maps
{
    using ElleVo.Common;
    using ElleVo.Common.Cad;
    using ElleVo.Common.Extensions;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;
    using System.Xml.Linq;

    /// <summary>
    /// Implements a map entity that host a collection of WPF <see cref="Geometry"/> objects as it's geometry.
    /// </summary>
    public class MapGeometryCollectionEntity : MapEntity
    {
        /// <summary>
        /// Pen shared by every geometry that has no brush of its own; it is reused for as long as
        /// the render scale stays the same.
        /// </summary>
        private Pen cachedPen;

        /// <summary>
        /// Scale the cached pen was built for; it starts as NaN before any pen exists.
        /// </summary>
        private double cachedPenScale = double.NaN;

        /// <summary>
        /// Construct a new instance of the <see cref="MapGeometryCollectionEntity"/> class.
        /// </summary>
        /// <param name="map">The map where this entity belongs.</param>
        /// <param name="tag">An optional user object stowed into each entity.</param>
        public MapGeometryCollectionEntity(Map map, object tag = null)
            : base(map, tag)
        {
            this.Stroke = Brushes.Red;
            this.Thickness = 1;
        }

        public SolidColorBrush Foreground { get; set; }

        public SolidColorBrush Stroke { get; set; }

        public DashStyle DashStyle { get; set; }

        public double Thickness { get; set; }

        public IEnumerable<GeometryEntity> GeometryEntities { get; set; }

        public Matrix TransformMatrix { get; set; }

        public bool FixedScale { get; set; }

        public int EntityCount { get; set; }

        private Pen CreatePen(double scale)
        {
            // The cache is keyed on scale alone, so the pen keeps its old Stroke, Thickness and
            // DashStyle until a render at a different scale builds a new one.
            if (RealExtensions.EQ(scale, this.cachedPenScale))
            {
                return this.cachedPen;
            }

            // The width is Thickness divided by scale, e.g. Thickness 2 at scale 4 gives a pen 0.5
            // wide.
            this.cachedPen = new Pen(this.Stroke, this.Thickness / scale);

            if (this.DashStyle != null)
            {
                this.cachedPen.DashStyle = this.DashStyle;
            }

            this.cachedPenScale = scale;

            return this.cachedPen;
        }

        public override void Render(double scale)
        {
            // Closing an empty render context leaves the visual with no content, so a hidden,
            // culled, zoomed-out or geometry-less entity shows nothing.
            if (this.Visibility != Visibility.Visible || this.IsCulled || scale < this.MinimumScale || this.GeometryEntities == null)
            {
                using (this.RenderOpen())
                {
                }

                return;
            }

            Point viewLocation = this.MapToView(this.Origin);

            MatrixTransform transform;
            Matrix m = this.TransformMatrix;
            // The view offset replaces any offset held in TransformMatrix instead of adding to it.
            m.OffsetX = viewLocation.X;
            m.OffsetY = viewLocation.Y;
            // With FixedScale, M11 and M22 are overwritten with 1/scale, dropping whatever
            // TransformMatrix held there; the negative M22 flips y.
            if (FixedScale)
            {
                m.M11 = 1.0 / scale;
                m.M22 = -1.0 / scale;             
            }
            transform = new MatrixTransform(m);

            using (var dc = this.RenderOpen())
            {
                dc.PushTransform(transform);

                // The cull rectangle is moved into the geometries' local frame by flipping y and
                // shifting by Origin. For example, CullRect X 10..110, Y 20..70 with Origin (5,
                // 30) becomes Y -70..-20 after Scale, then X 5..105, Y -40..10 after Offset.
                Rect cullRect = this.CullRect;
                cullRect.Scale(1, -1);
                cullRect.Offset(-Origin.X, Origin.Y);

                // Geometries under 2/scale in both width and height are skipped, e.g. at scale 4
                // anything smaller than 0.5 by 0.5.
                var min = 2 / scale;

                foreach (var geoEnt in this.GeometryEntities)
                {
                    // An empty cull rectangle turns culling off, so every geometry is drawn.
                    if (cullRect.IsEmpty || cullRect.Contains(geoEnt.Geometry.Bounds) || cullRect.IntersectsWith(geoEnt.Geometry.Bounds))
                    {
                        // Is visible.
                        if (geoEnt.Geometry.Bounds != Rect.Empty)
                        {
                            // A geometry is skipped only when both sides are small, so a long thin
                            // line is still drawn.
                            if (geoEnt.Geometry.Bounds.Size.Height < min)
                            {
                                if (geoEnt.Geometry.Bounds.Size.Width < min)
                                {
                                    continue;
                                }
                            }
                        }

                        // A geometry with its own brush gets a fresh pen with no dash style; all
                        // others share the cached pen.
                        Pen pen = geoEnt.Brush != null ? new Pen(geoEnt.Brush, this.Thickness / scale) : this.CreatePen(scale);
                        dc.DrawGeometry(geoEnt.Fill, pen, geoEnt.Geometry);
                    }
                }

                // Pop balances the PushTransform made at the start of the context.
                dc.Pop();
            }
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
                    // Any exception while parsing or applying the value is swallowed, so the
                    // previous brush stays.
                    try
                    {
                        // A frozen brush cannot be changed, so a frozen or missing Foreground is
                        // replaced by a parsed brush. Otherwise its Color is set in place, and
                        // every holder of that brush object sees the change.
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
                        // Stroke starts as the frozen Brushes.Red from the constructor, so the
                        // first load replaces it rather than editing it.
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

                // A missing Opacity attribute resets opacity to 1.0 rather than keeping the
                // current value.
                this.Opacity = xElement.GetAttributeValue<double>("Opacity", 1.0);

                return true;
            }

            // When the base rejects the element, none of this entity's attributes are read.
            return false;
        }
    }
}
