/*
 * Draws a filled polygon with an outer ring and optional holes, and exports it to CAD. Assigning a
 * new ExteriorRing list resets the cached simplification scale, recomputes WorldRect from that
 * ring's bounding box and re-culls against CullRect. Render simplifies every ring with
 * Douglas-Peucker at a tolerance of 2/scale and caches the kept indices per scale and
 * interior-ring list. DrawPolygon then turns those indices into one even-odd geometry in view
 * coordinates. RenderToCadEntities ignores the cache and exports the full rings with Y negated,
 * plus an optional text entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common;
using ElleVo.Common.Cad;
using static ElleVo.Common.Extensions.RealExtensions;



namespace ElleVo.Maps
{
    public class MapPolygonEntity : MapEntity
    {
        #region Ctor and Props

        /// <summary>
        /// Defaults are a red 1-unit stroke with flat caps and a 12-unit label size; Fill and
        /// DashStyle stay null until set.
        /// </summary>
        public MapPolygonEntity(Map map, object tag = null)
            : base(map, tag)
        {
            Stroke = Brushes.Red;
            Thickness = 1;
            DashCap = PenLineCap.Flat;

            EmSize = 12;
            // PositionInvalid means no label position has been assigned, and Render checks for it
            // before drawing the label.
            LabelPosition = PositionInvalid;
        }

        public SolidColorBrush Stroke { get; set; }

        public DashStyle DashStyle { get; set; }
        public PenLineCap DashCap { get; set; }

        public double Thickness { get; set; }

        public Brush Fill { get; set; }

        
        /// <summary>
        /// Label size before division by scale in Render, and before division by Map.Scale in the
        /// CAD export.
        /// </summary>
        public double EmSize { get; set; }
        public string Label { get; set; }
        public Point LabelPosition { get; set; }

        private IList<Point> exteriorRing;
        public IList<Point> ExteriorRing
        {
            get { return exteriorRing; }
            set
            {
                // Comparison is by reference, so editing the current list in place does not reset
                // the cache, recompute WorldRect or re-cull.
                if (exteriorRing != value)
                {
                    exteriorRing = value;
                    // NaN never equals any scale, so the next Render always recomputes the
                    // exterior and interior indices.
                    lastReducedScale = double.NaN;
                    WorldRect = GetBounds();
                    Cull(CullRect);
                }
            }
        }

        /// <summary>
        /// Bounds come only from the exterior ring, so assigning this list leaves WorldRect
        /// unchanged. Render notices a new list only by reference.
        /// </summary>
        public IList<IList<Point>> InteriorRings { get; set; }

        /// <summary>
        /// Simplified indices are kept for this scale and reused until the scale or the rings change.
        /// </summary>
        private double lastReducedScale;
        /// <summary>
        /// Reference to the InteriorRings list that the cached interior indices were computed from.
        /// </summary>
        private IList<IList<Point>> lastReducedInteriorRings;
        /// <summary>
        /// Indices into ExteriorRing kept by the last simplification; DrawPolygon reads points
        /// through them.
        /// </summary>
        private IList<int> exteriorRingIndices;
        /// <summary>
        /// One index list per interior ring, in the same order, paired by position in DrawPolygon;
        /// it is ignored there whenever InteriorRings is null.
        /// </summary>
        private IList<IList<int>> interiorRingsIndices;

        /// <summary>
        /// Axis-aligned box of the exterior ring only. For example, points (0,0), (4,1) and (2,-3)
        /// give X from 0 to 4 and Y from -3 to 1, so the result is Rect(0,-3,4,4). It returns
        /// Rect.Empty for a null or single-point ring.
        /// </summary>
        private Rect GetBounds()
        {
            if (!IsValid()) 
                return Rect.Empty;

            //calculate bounds
            var minX = double.MaxValue;
            var maxX = double.MinValue;
            var minY = double.MaxValue;
            var maxY = double.MinValue;

            foreach (var p in exteriorRing)
            {
                if (p.X < minX) minX = p.X;
                if (p.X > maxX) maxX = p.X;
                if (p.Y < minY) minY = p.Y;
                if (p.Y > maxY) maxY = p.Y;
            }

            return new Rect(new Point(minX, minY), new Point(maxX, maxY));
        }

        /// <summary>
        /// A ring needs at least two points; null, empty and single-point rings are treated as
        /// invalid everywhere in this class.
        /// </summary>
        private bool IsValid()
        {
            return exteriorRing != null && exteriorRing.Count > 1;
        }

        #endregion

        #region Render

        public override void Render(double scale)
        {
            if (Visibility != Visibility.Visible || IsCulled || scale < MinimumScale || !IsValid())
            {
                //hide it
                using (RenderOpen())
                {
                }

                return;
            }

            // The pen width shrinks as scale grows: a Thickness of 2 at scale 4 gives a pen of
            // 0.5.
            var thickness = Thickness / scale;
            var pen = new Pen(Stroke, thickness)
            {
                DashCap = DashCap
            };

            // With no DashStyle the pen keeps its default solid line.
            if (DashStyle != null)
                pen.DashStyle = DashStyle;

            // The tolerance is inversely proportional to scale: scale 0.5 gives 4 and scale 4
            // gives 0.5.
            var reduction = 2/scale;
            // Simplification runs only when the scale or the rings differ from the cached ones,
            // which keeps repeated renders at the same zoom cheap.
            if (scale != lastReducedScale || InteriorRings != lastReducedInteriorRings)
            {
                lastReducedScale = scale;
                lastReducedInteriorRings = InteriorRings;
                // The reduction returns positions in the ring rather than points, so the original
                // ring lists stay untouched.
                exteriorRingIndices = DouglasPeuker.DouglasPeuckerReduction(ExteriorRing, reduction);
                if (InteriorRings != null)
                {
                    // A fresh list replaces the previous one so its order always matches
                    // InteriorRings entry for entry.
                    interiorRingsIndices = new List<IList<int>>();

                    foreach (var ring in InteriorRings)
                    {
                        var indices = DouglasPeuker.DouglasPeuckerReduction(ring, reduction);
                        interiorRingsIndices.Add(indices);
                    }
                }
            }

            using (var dc = RenderOpen())
            {
                DrawPolygon(dc, Fill, pen, ExteriorRing, exteriorRingIndices, InteriorRings, interiorRingsIndices, MapToView);
                // The label needs non-blank text, an assigned position and a positive EmSize; its
                // size is scaled down like the pen width.
                if (!string.IsNullOrWhiteSpace(Label) && LabelPosition != PositionInvalid && EmSize > 0)
                {
                    var textPosition = MapToView(LabelPosition);
                    var size = EmSize/scale;
                    DrawText(dc, textPosition, Label, size, 0, PositionOrigin.Center, DefaultTypeFace, Stroke, 1, 0);
                }
            }
        }

        /// <summary>
        /// Each ring becomes a closed, filled figure in one StreamGeometry. The EvenOdd rule makes
        /// interior rings cut holes whatever their winding. The exterior index list must not be
        /// empty, because First() throws on an empty sequence. Interior entries whose ring or index
        /// list is null are skipped.
        /// </summary>
        private static void DrawPolygon(DrawingContext dc, Brush fill, Pen pen, IList<Point> exteriorRing, IList<int> exteriorRingIndices, 
            IList<IList<Point>> interiorRings, IList<IList<int>> interiorRingsIndices, 
            Func<Point, Point> mapToViewFunc)
        {
            var g = new StreamGeometry { FillRule = FillRule.EvenOdd };
            using (var gc = g.Open())
            {
                // The first kept point starts the figure and the rest are joined by PolyLineTo;
                // isClosed true draws the edge back to the start.
                gc.BeginFigure(exteriorRingIndices.Select(idx => mapToViewFunc(exteriorRing[idx])).First(), true, true);
                gc.PolyLineTo(exteriorRingIndices.Select(idx => mapToViewFunc(exteriorRing[idx])).Skip(1).ToList(), true, true);

                if (interiorRings != null && interiorRingsIndices != null)
                {
                    // The loop runs over interiorRings.Count, so interiorRingsIndices must have at
                    // least that many entries.
                    for (var index = 0; index < interiorRings.Count; index++)
                    {
                        IList<Point> ring = interiorRings[index];
                        IList<int> ringIndices = interiorRingsIndices[index];

                        if (ring != null && ringIndices != null)
                        {
                            gc.BeginFigure(ringIndices.Select(idx => mapToViewFunc(ring[idx])).First(), true, true);
                            gc.PolyLineTo(ringIndices.Select(idx => mapToViewFunc(ring[idx])).Skip(1).ToList(), true, true);
                        }
                    }
                }
            }

            // One call fills the interior and strokes every ring outline with the same pen.
            dc.DrawGeometry(fill, pen, g);
        }

        #endregion

        #region Update

        /// <summary>
        /// VerifyAccess throws unless it is called on the thread that owns this object, so config
        /// changes must be marshalled to that thread. Every brush and dash style is built fresh
        /// from the config's colors and dash array.
        /// </summary>
        public void UpdateConfig(PolygonEntityConfig config)
        {
            VerifyAccess();

            Visibility = config.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            Opacity = config.Opacity;
            Stroke = new SolidColorBrush(config.Stroke);
            Thickness = config.Thickness;
            DashStyle = new DashStyle(config.DashArray, 0);
            Fill = new SolidColorBrush(config.Fill);
            // Round caps make zero-length dashes visible as dots. For example, a dash array of {0,
            // 2} selects Round, while {4, 2} keeps Flat.
            DashCap = DashStyle.Dashes.Contains(0) ? PenLineCap.Round : PenLineCap.Flat;
            EmSize = config.EmSize;
            MinimumScale = config.MinimumScale;
            MaximumScale = config.MaximumScale;
        }

        /// <summary>
        /// Updates styling only; visibility, opacity and the scale limits are left as they are.
        /// </summary>
        public void UpdateConfig(GeometryGraphicsConfig config)
        {
            VerifyAccess();

            Stroke = new SolidColorBrush(config.Stroke);
            Thickness = config.Thickness;
            DashStyle = new DashStyle(config.DashArray, 0);
            Fill = new SolidColorBrush(config.Fill);
            DashCap = DashStyle.Dashes.Contains(0) ? PenLineCap.Round : PenLineCap.Flat;
            EmSize = config.EmSize;
        }

        #endregion

        #region Cad Renderer

        /// <summary>
        /// Hidden or culled polygons produce nothing, as does any opacity that EQ reports as 0
        /// under the 0.1 argument. MinimumScale is not checked here, unlike in Render.
        /// </summary>
        public override IEnumerable<AutoCadEntity> RenderToCadEntities()
        {
            if (Visibility != Visibility.Visible || IsCulled)
                yield break;
            if (Opacity.EQ(0, 0.1))
                yield break;

            if (!IsValid()) 
                yield break;

            var innerRings = new List<IList<PolylineNode>>();
            if (InteriorRings != null)
            {
                foreach (var ring in InteriorRings)
                {
                    // Y is negated for every CAD vertex, matching the flip used for the exterior
                    // ring and the label origin.
                    innerRings.Add(ring.Select(i => new PolylineNode(i.X, -i.Y)).ToList());            
                }
            }

            var polygon = PolygonEntity.Create(exteriorRing.Select(i => new PolylineNode(i.X, -i.Y)).ToList(),
                innerRings);
            polygon.Brush = Stroke;
            polygon.Fill = Fill;
            yield return polygon;

            if (!string.IsNullOrWhiteSpace(Label))
            {
                // Text height follows the map's current Map.Scale, so the exported size depends on
                // the zoom at export time.
                var textEntity = new TextEntity
                {
                    TextString = Label,
                    Origin = new Point(LabelPosition.X, -LabelPosition.Y),
                    Height = EmSize / Map.Scale,
                    Brush = Stroke
                };
                yield return textEntity;
            }
        }

        #endregion
    }
}
