/*
 * Stamps one shared symbol geometry at each point of Points and thins out points that crowd
 * together. Setting SymbolType builds the geometry through GeometrySymbol.CreateGeometry. Render
 * scales it once by SymbolSize, skips points outside the cull rectangle or in an already used hex
 * cell, and translates it to each remaining point. Brushes are written to and read from XML
 * attributes alongside the base entity's data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.Maps
{
    /// <summary>
    /// A map entity that stores a collection of symbols at a list of points.
    /// </summary>
    /// <seealso cref="ElleVo.Maps.MapEntity" />
    /// <remarks>
    /// This entity does not use its container, it always inherits from the parent container (ultimately the map) for its
    /// transformations.
    /// </remarks>
    public class MapSymbolCollectionEntity : MapEntity
    {
        private Geometry geometry;
        /// <summary>
        /// Null keeps whatever geometry was last built, since UpdateGeometry ignores null. The
        /// constructor sets Circle, so geometry is non-null from then on.
        /// </summary>
        private EntitySymbolType? symbolType;

        public MapSymbolCollectionEntity(Map map, object tag = null)
            : base(map, tag)
        {
            Stroke = Brushes.Magenta;
            Thickness = 1.0;
            SymbolType = EntitySymbolType.Circle;
            SymbolSize = 10.0;
            ScaleSymbol = true;
            MinimumScale = 0.2;
        }

        public SolidColorBrush Foreground { get; set; }

        public SolidColorBrush Stroke { get; set; }

        public double Thickness { get; set; }

        public double SymbolSize { get; set; }

        public bool ScaleSymbol { get; set; }

        public EntitySymbolType? SymbolType
        {
            get => symbolType;
            set
            {
                if (symbolType != value)
                {
                    symbolType = value;
                    UpdateGeometry();
                }
            }
        }

        public IEnumerable<Point> Points { get; set; }

        private void UpdateGeometry()
        {
            if (symbolType != null)
            {
                geometry = GeometrySymbol.CreateGeometry(symbolType.Value);
            }
        }

        /// <summary>
        /// Applies a whole symbol config. The symbol type goes through the SymbolType setter, so
        /// the geometry is rebuilt only when the type differs.
        /// </summary>
        public void UpdateConfig(SymbolEntityConfig config)
        {
            Visibility = config.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            Opacity = config.Opacity;
            SymbolType = config.Symbol.Symbol;
            Stroke = new SolidColorBrush(config.Symbol.Color);
            Foreground = new SolidColorBrush(config.Symbol.Fill);
            Thickness = config.Symbol.Thickness;
            SymbolSize = config.Symbol.Size;
            MinimumScale = config.MinimumScale;
            MaximumScale = config.MaximumScale;
        }

        private bool HasData()
        {
            return Points != null && Points.Any();
        }

        public override void Render(double scale)
        {
            // The Empty check keeps the shared Geometry.Empty from ever receiving a Transform
            // below.
            if ((Visibility != Visibility.Visible) || IsCulled || (scale < MinimumScale) || !HasData()
                || SymbolType == EntitySymbolType.Empty)
            {
                using (RenderOpen())
                {
                }

                return;
            }

            // Cell size is max(2 * SymbolSize, 5) divided by scale; SymbolSize 10 at scale 2 gives
            // 10 world units. Larger symbols or a smaller scale make the cells wider.
            var hexGrid = new HexGrid(1.0 / scale * Math.Max(2 * SymbolSize, 5.0));

            using (var dc = RenderOpen())
            {
                var rect = CullRect;
                // convert from OpenGL to render context coordinates
                rect.Scale(1.0, -1.0);
                Pen pen = null;

                // A null or Transparent stroke leaves pen null, so DrawGeometry draws fill only.
                // The Transparent test compares references, so a different transparent brush still
                // gets a pen.
                if (Stroke != null && Stroke != Brushes.Transparent)
                {
                    var thickness = Thickness / scale;
                    pen = new Pen(Stroke, thickness);
                }

                var normalizedScale = ScaleSymbol ? SymbolSize / scale : SymbolSize;

                // Set once for every symbol drawn in this pass. The per-point transform pushed
                // below then moves the scaled shape to its view position.
                geometry.Transform = new MatrixTransform {Matrix = CreateScaleMatrix(normalizedScale, -normalizedScale)};

                var counterHex = 0;
                var counterRender = 0;

                foreach (var point in Points)
                {
                    // cull symbols
                    if (!rect.Contains(point))
                    {
                        continue;
                    }

                    var hexCount = hexGrid.Add(point.X, point.Y);

                    // Any point for which Add returns more than 1 is skipped and tallied in
                    // counterHex, so the order of Points decides which points get drawn.
                    if (hexCount > 1)
                    {
                        counterHex += 1;
                        continue;
                    }

                    counterRender += 1;

                    var point2 = WorldToView(point);

                    var translateTransform = new MatrixTransform
                    {
                        Matrix = new Matrix {OffsetX = point2.X, OffsetY = point2.Y}
                    };

                    dc.PushTransform(translateTransform);
                    dc.DrawGeometry(Foreground, pen, geometry);
                    dc.Pop();
                }
            }
        }

        public override System.Xml.Linq.XElement ToXElement(System.Xml.Linq.XName name)
        {
            // Brushes are written only when set, so a null Foreground or Stroke simply has no
            // attribute.
            var element = base.ToXElement(name);

            if (Foreground != null)
            {
                element.Add(new System.Xml.Linq.XAttribute("Foreground", Foreground.ToBrushString()));
            }

            if (Stroke != null)
            {
                element.Add(new System.Xml.Linq.XAttribute("Stroke", Stroke.ToBrushString()));
            }

            return element;
        }

        public override bool FromXElement(System.Xml.Linq.XElement xElement)
        {
            if (!base.FromXElement(xElement))
            {
                return false;
            }

            // A missing attribute leaves the current brush in place. A string that fails to parse
            // is swallowed and also leaves it unchanged, so loading still returns true.
            var foreground = xElement.GetAttributeValue<string>("Foreground");

            if (foreground != null)
            {
                try
                {
                    Foreground = foreground.FromBrushString();
                }

                // ReSharper disable once EmptyGeneralCatchClause
                catch
                {
                }
            }

            var stroke = xElement.GetAttributeValue<string>("Stroke");

            if (stroke != null)
            {
                try
                {
                    Stroke = stroke.FromBrushString();
                }

                // ReSharper disable once EmptyGeneralCatchClause
                catch
                {
                }
            }

            return true;
        }
    }
}
