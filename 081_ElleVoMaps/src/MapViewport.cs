/*
 * A WPF grid that hosts the map. A root canvas holds the map layers and a coordinate grid, and an
 * overlay layer sits beside it in the grid, so the root canvas transform does not apply to the
 * overlay. WindowRectChanged is the main update path: it builds the viewport matrix from the map's
 * scale and rotation and applies it to the root canvas, then culls and renders every layer,
 * renders the overlay and redraws the grid. Layers are kept in ascending z-index order, and the
 * hit-testing methods walk them backwards so the topmost layer answers first. Grid and background
 * settings round-trip through ToXElement and FromXElement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Maps.Tools;

namespace ElleVo.Maps
{
    public class MapViewport : Grid
    {
        #region Public Constructors

        /// <summary>
        /// Order matters here: RootCanvas must exist before SetupTools, because AddLayer puts the
        /// tools layer into its children. gridCanvas and gridPath must exist before GridDisplayType
        /// is assigned, because that setter changes gridCanvas visibility and calls UpdateGrid.
        /// </summary>
        public MapViewport(Map map)
        {
            Map = map;

            // Black by default; FromXElement can replace it, but it turns a transparent saved
            // brush back into black.
            Background = new SolidColorBrush(Colors.Black);

            layers = new MapLayerCollection();
            RootCanvas = new Canvas();
            Children.Add(RootCanvas);

            // The grid canvas is excluded from hit testing, so clicks on grid lines reach the
            // layers instead.
            gridCanvas = new Canvas() { Background = Brushes.Transparent, IsHitTestVisible = false };
            gridPath = new Path();

            GridStroke = new SolidColorBrush(Colors.White);
            GridStrokeThickness = 1;

            RootCanvas.Children.Add(gridCanvas);

            SetupTools();

            DpiScale = VisualTreeHelper.GetDpi(this);

            OverlayLayer = new OverlayLayer(map, new UniqueCategory("Overlay"));
            Children.Add(OverlayLayer);

            // The backing field still holds None here, so assigning Projected counts as a change:
            // the grid is drawn once and gridCanvas is made visible.
            GridDisplayType = MapGridDisplayType.Projected;

            // AddLayer skips rendering while WindowRect is empty, which lasts until
            // WindowRectChanged supplies a real window rectangle.
            WindowRect = System.Windows.Rect.Empty;

            IsHitTestVisible = true;
            Focusable = true;
        }
        
        protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
        {
            // Keeping this current means the next grid redraw uses the new pixels-per-DIP value.
            DpiScale = newDpi;
            base.OnDpiChanged(oldDpi, newDpi);
        }

        /// <summary>
        /// Creates a hidden "Tools" map layer at the highest z-index and nests the ToolsLayer
        /// inside it. Because AddLayer sorts by z-index, this layer sits after every layer with a
        /// lower z-index, so GetVisual hit-tests it before them.
        /// </summary>
        private void SetupTools()
        {
            var toolsLayer = CreateMapLayer("Tools");
            toolsLayer.ZIndex = int.MaxValue;
            toolsLayer.IsHitTestVisible = true;
            toolsLayer.IsHidden = true;
            this.AddLayer(toolsLayer);

            ToolsLayer = new ToolsLayer(Map);
            Panel.SetZIndex(ToolsLayer, int.MaxValue);
            toolsLayer.AddLayer(ToolsLayer);
        }

        /// <summary>
        /// The tools layer gets to release its own resources before the layer collection is
        /// emptied.
        /// </summary>
        public void Cleanup()
        {
            ToolsLayer?.Cleanup();
            this.Layers.Clear();
        }
        #endregion Public Constructors

        #region Public Properties

        internal Canvas RootCanvas { get; }

        public Map Map { get; internal set; }

        private readonly MapLayerCollection layers;

        /// <summary>
        /// Holds only gridPath; its z-index decides whether the grid draws behind or in front of
        /// the layers.
        /// </summary>
        private Canvas gridCanvas;

        /// <summary>
        /// One path is reused for every redraw; UpdateGrid replaces its geometry, stroke and
        /// thickness.
        /// </summary>
        private Path gridPath;

        public MapLayerCollection Layers { get { return layers; } }

        internal ToolsLayer ToolsLayer { get; set; }

        public OverlayLayer OverlayLayer { get; }

        /// <summary>
        /// Size of the root canvas in its own untransformed units, anchored at the origin.
        /// ActualWidth and ActualHeight stay zero until layout has run.
        /// </summary>
        public Rect Rect 
        {
            get
            {
                if (RootCanvas == null)
                    return Rect.Empty;
                else
                    return new Rect(0,0, RootCanvas.ActualWidth, RootCanvas.ActualHeight);
            }
        }

        /// <summary>
        /// The last window rectangle passed to WindowRectChanged; it serves as the grid extent and,
        /// when there is no rotation, as the cull rectangle.
        /// </summary>
        public Rect WindowRect { get; protected set; }

        /// <summary>
        /// Equals WindowRect when unrotated. Under rotation it is the axis-aligned box around the
        /// window after rotating it about the window center.
        /// </summary>
        public Rect CullRect { get; private set; }

        private bool scaleText = false;

        public bool ScaleText { get { return scaleText; } set { scaleText = value; } }

        public SolidColorBrush GridStroke { get; internal set; }

        public double GridStrokeThickness { get; internal set; }

        private MapGridDisplayLevel gridDisplayLevel = MapGridDisplayLevel.Back;

        public MapGridDisplayLevel GridDisplayLevel
        {
            get
            {
                return this.gridDisplayLevel;
            }
            internal set
            {
                // Only a real change touches the canvas z-index.
                if (gridDisplayLevel != value)
                {
                    gridDisplayLevel = value;

                    // Back gets z-index 0 and Front 1000, so the grid sits below any layer with a
                    // positive z-index when Back is chosen and above any layer whose own z-index is
                    // below 1000 when Front is chosen; the ordering depends on the layers' z-index
                    // values.
                    Panel.SetZIndex(this.gridCanvas, gridDisplayLevel == MapGridDisplayLevel.Back ? 0 : 1000);
                }
            }
        }

        private MapGridDisplayType gridDisplayType = MapGridDisplayType.None;

        public MapGridDisplayType GridDisplayType 
        {
            get
            {
                return this.gridDisplayType;
            }
            // Switching to None hides the grid without clearing its geometry. Switching to a
            // different non-None type, including from None, redraws through UpdateGrid and then
            // shows the canvas; reassigning the same type does nothing.
            internal set
            {
                var oldGridDisplayType = gridDisplayType;
                this.gridDisplayType = value;

                if (gridDisplayType == MapGridDisplayType.None)
                {
                    gridCanvas.Visibility = Visibility.Hidden;
                }
                else
                {
                    if (oldGridDisplayType != gridDisplayType)
                    {
                        UpdateGrid(WindowRect);

                        gridCanvas.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the layer already registered under this name, or else a new MapLayer that is not
        /// yet in Layers. Callers pass it to AddLayer to place it in the viewport.
        /// </summary>
        internal MapLayer CreateMapLayer(string layerName, Helpers loadHelper = null)
        {
            var layer = Layers[layerName];

            if (layer == null)
                layer = new MapLayer(this.Map, layerName, null);

            return layer;
        }

        /// <summary>
        /// A layer whose Id is already present is not inserted again, but it is still rendered when
        /// a window rectangle exists, so repeated calls do not duplicate it.
        /// </summary>
        internal void AddLayer(MapLayer layer)
        {
            var existingLayer = Layers[layer.Id];
            if (existingLayer == null)
            {
                // keep layers collection sorted correctly
                int insertIndex = 0;

                // The scan stops at the first layer with a strictly greater z-index, so a new
                // layer goes after existing ones with an equal z-index. Example: with z-indexes 0,
                // 5, 5, 10, a new layer with 5 gets insertIndex 3, between the second 5 and the
                // 10.
                foreach (var item in Layers)
                {
                    if (item.ZIndex > layer.ZIndex)
                        break;
                    
                    insertIndex++;
                }

                Layers.Insert(insertIndex, layer);

                // The Panel z-index makes the canvas draw order match the collection order.
                Panel.SetZIndex(layer, layer.ZIndex);

                RootCanvas.Children.Add(layer);
            }

            if (!WindowRect.IsEmpty)
            {
                // Uses the same absolute scale as WindowRectChanged, so a layer added after the
                // view is set up is drawn without waiting for the next window change.
                layer.Render(Map.ViewportScale * Map.WindowScale);
            }
        }

        internal void RemoveLayer(MapLayer layer)
        {
            // The layer is detached both visually and from the collection, so hit testing and
            // WindowRectChanged stop visiting it.
            RootCanvas.Children.Remove(layer);
            Layers.Remove(layer);
        }

        private Matrix viewportMatrix;

        public Matrix ViewportMatrix
        {
            get { return viewportMatrix; }
            set
            {
                // Each assignment replaces the lazy inverse, so ViewportMatrixInverse is computed
                // at most once per matrix and only when read.
                viewportMatrix = value;

                lazyViewportMatrixInverse = new Lazy<Matrix>(() => viewportMatrix.GetInverse());
            }
        }

        private Lazy<Matrix> lazyViewportMatrixInverse;

        public Matrix ViewportMatrixInverse => lazyViewportMatrixInverse.Value;

        public DpiScale DpiScale { get; private set; }

        #endregion Public Properties

        #region getBoundsAfterTransformation

        /// <summary>
        /// All four corners are transformed because rotation or skew can move any of them to an
        /// extreme; the result is the axis-aligned box around them. Example: a 10 by 10 rect at the
        /// origin rotated 45 degrees about the origin gives about x from -7.07 to 7.07 and y from 0
        /// to 14.14.
        /// </summary>
        public static Rect getBoundsAfterTransformation(Rect bounds, Matrix m)
        {
            // Convert the rect to points
            Point topLeft = m.Transform(bounds.TopLeft);
            Point topRight = m.Transform(bounds.TopRight);
            Point bottomRight = m.Transform(bounds.BottomRight);
            Point bottomLeft = m.Transform(bounds.BottomLeft);

            double minX = new double[] { topLeft.X, topRight.X, bottomRight.X, bottomLeft.X }.Min();
            double maxX = new double[] { topLeft.X, topRight.X, bottomRight.X, bottomLeft.X }.Max();

            double maxY = new double[] { topLeft.Y, topRight.Y, bottomRight.Y, bottomLeft.Y }.Max();
            double minY = new double[] { topLeft.Y, topRight.Y, bottomRight.Y, bottomLeft.Y }.Min();

            Rect newBounds = new Rect(minX, minY, maxX - minX, maxY - minY);

            return newBounds;
        }

        /// <summary>
        /// Same corner-bounding computation as getBoundsAfterTransformation; WindowRectChanged uses
        /// this one to bound the rotated window.
        /// </summary>
        public static Rect GetBoundsAfterTransformation(Rect bounds, Matrix m)
        {
            // Convert the rect to points
            Point topLeft = m.Transform(bounds.TopLeft);
            Point topRight = m.Transform(bounds.TopRight);
            Point bottomRight = m.Transform(bounds.BottomRight);
            Point bottomLeft = m.Transform(bounds.BottomLeft);

            double minX = new double[] { topLeft.X, topRight.X, bottomRight.X, bottomLeft.X }.Min();
            double maxX = new double[] { topLeft.X, topRight.X, bottomRight.X, bottomLeft.X }.Max();

            double maxY = new double[] { topLeft.Y, topRight.Y, bottomRight.Y, bottomLeft.Y }.Max();
            double minY = new double[] { topLeft.Y, topRight.Y, bottomRight.Y, bottomLeft.Y }.Min();

            Rect newBounds = new Rect(minX, minY, maxX - minX, maxY - minY);

            return newBounds;
        }

        #endregion getBoundsAfterTransformation

        #region WindowRectChanged

        /// <summary>
        /// The order of steps matters. The matrix is stored and applied before any layer renders,
        /// each layer is culled before it renders, and the grid is redrawn last from the new
        /// WindowRect.
        /// </summary>
        internal void WindowRectChanged(Rect windowRect, Point windowCenter,
            double windowScale, Common.Units.Angle rotation)
        {
            WindowRect = windowRect;

            // absolute scale
            var scale = Map.ViewportScale * windowScale;

            // Scales both axes equally and shifts down by the viewport's bottom edge. Example:
            // ViewportScale 2 and windowScale 1.5 give scale 3, so canvas point (10, 20) maps to
            // (30, 60 + ViewportRect.Bottom) before any rotation.
            var matrix = new Matrix()
            {
                M11 = scale,
                M12 = 0,
                M21 = 0,
                M22 = scale,
                OffsetX = 0,
                OffsetY = Map.ViewportRect.Bottom
            };

            // note: since we're relative to the upper right corner, let's
            // just turn it around to rotate around the centerpoint.  Same thing.
            if (rotation.IsValid && !rotation.IsEmpty)
            {
                // The angle is negated, and the rotation center is half of the viewport's Right
                // and Bottom.
                matrix.RotateAt(-rotation.DecimalDegrees, 
                    Map.ViewportRect.Right / 2, Map.ViewportRect.Bottom / 2);
            }

            ViewportMatrix = matrix; 

            // Only RootCanvas gets this transform, so the layers and the grid inside it move
            // together while OverlayLayer keeps screen coordinates.
            RootCanvas.RenderTransform = new MatrixTransform(ViewportMatrix);

            // if we're rotated, we need to account for that, or else the lines
            // don't display right.  Need to get correct bounding box, and cull to that.
            CullRect = WindowRect;
            if (rotation.IsValid && !rotation.IsEmpty)
            {
                // The cull box rotates the window about windowCenter, not about the viewport
                // center used for the render matrix, and takes the axis-aligned bounds so the
                // whole rotated view stays inside it.
                var matrix2 = new Matrix();
                matrix2.RotateAt(-rotation.DecimalDegrees, windowCenter.X, windowCenter.Y);
                CullRect = GetBoundsAfterTransformation(WindowRect, matrix2);
            }

            // Every layer in collection order, the hidden tools layer included, is culled to
            // CullRect and redrawn at the absolute scale.
            foreach (MapLayer layer in this.Layers)
            {
                layer.Cull(CullRect);
                layer.Render(scale);
            }

            OverlayLayer.Render();

            UpdateGrid(WindowRect);
        }

        #endregion WindowRectChanged

        #region OnRender

        /// <summary>
        /// Rebuilds the grid path from scratch on each call. Nothing new is drawn when position
        /// display is hidden, when the type is None, or when the map lacks a projection or a
        /// positive viewport scale.
        /// </summary>
        internal void UpdateGrid(Rect rect)
        {
            // bail out if position is hidden
            if (SecurityViewModel.HidePosition)
                return;

            if (gridCanvas == null)
                return;

            gridCanvas.Children.Clear();

            if (GridDisplayType != MapGridDisplayType.None &&
                Map != null && Map.Projection != null && Map.ViewportScale > 0)
            {
                // Each type asks the projection for a different geometry over rect, using the
                // map's actual scale and DPI. A type with no case here keeps whatever geometry
                // gridPath last held.
                switch (this.GridDisplayType)
                {
                    case MapGridDisplayType.Projected:
                        gridPath.Data = Map.Projection.CreateProjectedGridGeometry(rect, Map.ActualScale,
                            Map.Viewport.DpiScale.PixelsPerDip);
                        break;
                    case MapGridDisplayType.Geographic:
                        gridPath.Data = Map.Projection.CreateGeographicGridGeometry(rect, Map.ActualScale,
                            Map.Viewport.DpiScale.PixelsPerDip);
                        break;
                    case MapGridDisplayType.ProjectedTick:
                        gridPath.Data = Map.Projection.CreateProjectedGridGeometryTicks(rect, Map.ActualScale,
                            Map.Viewport.DpiScale.PixelsPerDip);
                        break;
                                case MapGridDisplayType.GeographicTick:
                                    gridPath.Data = Map.Projection.CreateGeographicGridGeometryTicksEx(rect, Map.ActualScale,
                                        Map.Viewport.DpiScale.PixelsPerDip);
                        break;
                }
                gridPath.Stroke = GridStroke;
                // The thickness is divided by the absolute scale because the RootCanvas transform
                // multiplies it back. Example: thickness 1 at scale 4 becomes 0.25, which draws
                // about 1 unit wide on screen.
                gridPath.StrokeThickness = GridStrokeThickness / (Map.ViewportScale * Map.WindowScale);

                gridCanvas.Children.Add(gridPath);
            }
        }

        #endregion OnRender

        #region GetVisual

        /// <summary>
        /// Yields hits lazily, topmost layer first, because Layers is sorted by ascending z-index.
        /// Overlay hits come last, tested with the point in the overlay's own coordinates because
        /// the RootCanvas transform does not apply to it.
        /// </summary>
        internal IEnumerable<Visual> GetVisual(MouseButtonEventArgs e)
        {
            // Taking the position relative to RootCanvas undoes its render transform, which gives
            // the canvas coordinates the layers test against.
            Point point = e.GetPosition(RootCanvas);

            // just hit test layers.  Items should have been pushed to layers so we don't need to go to them directly
            for (int index = this.layers.Count - 1; index >= 0; index--)
            {
                foreach (var item in this.layers[index].GetVisual(point))
                {
                    yield return item;
                }
            }

            // check on overlay as well
            var overlayPoint = e.GetPosition(this.OverlayLayer);
            foreach (var item in this.OverlayLayer.GetVisual(overlayPoint))
            {
                    yield return item;
            }
        }

        /// <summary>
        /// Same order and coordinate handling as the mouse overload, using the touch point's
        /// position.
        /// </summary>
        internal IEnumerable<Visual> GetVisual(TouchEventArgs e)
        {
            TouchPoint point = e.GetTouchPoint(RootCanvas);

            // just hit test layers.  Items should have been pushed to layers so we don't need to go to them directly
            for (int index = this.layers.Count - 1; index >= 0; index--)
            {
                foreach (Visual item in this.layers[index].GetVisual(point.Position))
                {
                    yield return item;
                }
            }

            // check on overlay as well, using its own coordinates as the mouse path does.
            foreach (Visual item in this.OverlayLayer.GetVisual(e.GetTouchPoint(this.OverlayLayer).Position))
            {
                yield return item;
            }
        }

        #endregion 

        #region ToXElement

        /// <summary>
        /// Writes grid type, level and stroke, then the background brush and its opacity, then the
        /// overlay layer's own element. FromXElement reads the same element and attribute names.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XElement("Grid",
                    new XAttribute("Type", GridDisplayType),
                    new XAttribute("Level", GridDisplayLevel),
                    new XAttribute("Stroke", this.GridStroke.ToBrushString())
                    ),
                new XElement("Background",
                    new XAttribute("Brush", this.Background.ToBrushString()),
                    new XAttribute("Opacity", this.Background.Opacity)
                    )
                );

            element.Add(this.OverlayLayer.ToXElement("OverlayLayer"));

            return element;
        }

        #endregion ToXElement

        #region FromXElement

        /// <summary>
        /// Missing elements leave current settings alone, because the current values are passed as
        /// attribute defaults. Brush parsing failures are swallowed, so a bad stroke or background
        /// string keeps the existing brush. GridDisplayType goes through its setter, so a changed
        /// type redraws or hides the grid.
        /// </summary>
        internal void FromXElement(XElement element)
        {
            var gridElement = element.Element("Grid");

            if (gridElement != null)
            {
                GridDisplayType = gridElement.GetAttributeValue("Type", GridDisplayType);
                GridDisplayLevel = gridElement.GetAttributeValue("Level", GridDisplayLevel);
				
                var strokeString = gridElement.GetAttributeValue("Stroke", (string)null);

                if (strokeString != null)
                {
                    try
                    {
                        GridStroke = strokeString.FromBrushString();
                    }
                    catch { }
                }
            }

            var backgroundElement = element.Element("Background");

            if (backgroundElement != null)
            {
                try
                {
                    var brush = ((string)backgroundElement.Attribute("Brush")).FromBrushString();
                    var opacity = (double?)backgroundElement.Attribute("Opacity") ?? 1;

                    // A transparent background is replaced by black before the opacity is applied.
                    if (brush.Color == Colors.Transparent)
                        brush = new SolidColorBrush(Colors.Black);

                    Background = WithOpacity(brush, opacity);
                }
                catch { }
            }

            // Overlay state is restored last, from its own child element.
            this.OverlayLayer.FromXElement(element.Element("OverlayLayer"));
        }

        #endregion FromXElement

        #region WithOpacity

        /// <summary>
        /// Sets opacity on a clone, so the parsed brush is left untouched. The copy is frozen when
        /// possible, which makes the returned background brush immutable.
        /// </summary>
        private static SolidColorBrush WithOpacity(SolidColorBrush brush, double opacity)
        {
            var c = brush.Clone();

            c.Opacity = opacity;

            if (c != null && c.CanFreeze)
                c.Freeze();

            return c;
        }

        #endregion WithOpacity
    }

}
