/*
 * Hosts an interactive map in a WPF Grid. A MapViewport child draws the layers. This class holds
 * the view state (centre, scale, rotation and visible world rectangle) and turns mouse, wheel,
 * touch and keyboard input into pans, zooms and context menus. Every view change goes through the
 * WindowScale, WindowCenter or WindowRotation setter into GetWindowRect and the WindowRect setter,
 * which rebuild the world-to-screen matrix, update Projection and the viewport, and raise
 * ViewportRectChanged. Centering and rotation options let the view follow up to two tracked
 * entities or a heading data source. The state round-trips through XML, and the view can be
 * exported as CAD or bitmap files.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Cad;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Framework.LocalStorage;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps.Tools;
using ElleVo.Maps.ViewModels;
using ElleVo.Maps.Views;
using Microsoft.Win32;
using ElleVo.Modules.Menu;
using ElleVo.Modules.Menu.Controls;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Menu.ViewModels;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Routes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using MenuItem = ElleVo.Modules.Menu.Models.MenuItem;

namespace ElleVo.Maps
{
    /// <summary>
    /// Dispose must be called when the map is discarded: it detaches the static
    /// Geodesy.WorkingGeodeticsChanged handler, stops the UI timer, cleans up the viewport and
    /// disposes the heading observer.
    /// </summary>
    public class Map : Grid, IDisposable
    {
        /// <summary>
        /// Each instance gets a fresh Guid in the constructor; FromXElement overwrites it with the
        /// saved Id attribute.
        /// </summary>
        public Guid Id { get; internal set; }
        /// <summary>
        /// Receives scale bar, north arrow, coordinate and station text updates; several members
        /// check it for null and then skip the update.
        /// </summary>
        public IMapView MapView { get; internal set; }
        public double DpiX { get; private set; }
        public double DpiY { get; private set; }

        /// <summary>
        /// Upper bound applied by ClampScale. With a zoom base of 1.1 it caps the reachable zoom at
        /// about 161.8, because ln(5,000,000)/ln(1.1) ≈ 15.42/0.0953, even though WindowZoomMaximum
        /// is 10000.
        /// </summary>
        private const double MaxScaleValue = 5000000.0;

        /// <summary>
        /// OnMapRotationObservation ignores heading changes smaller than this many degrees, which
        /// stops the view re-rotating on small heading noise.
        /// </summary>
        public Angle RotationTolerance { get; set; } = Angle.FromDegrees(2);

        public bool ShowToolbar { get; set; } = true;

        public Map()
        {
            // In the designer the constructor stops here, so no viewport, timer, observer or
            // static event subscription exists at design time.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            Focusable = true;
            Id = Guid.NewGuid();
            var defaultCenter = Projection.ProjectToMap(Geographic2D.Default);
            // If the default geographic position does not project to a valid map point, the centre
            // falls back to the map origin.
            windowCenter = defaultCenter.IsValid() ? defaultCenter : new Point(0, 0);
            WindowScale = double.NaN;
            // Viewport is assigned before any other member uses the viewport field; its setter
            // inserts the viewport into Children and wires all input handlers.
            Viewport = new MapViewport(this);
            projection = new Projection();
            // The zoom base and limits must be set before WindowZoom below. ZoomToScale clamps
            // zoom to [WindowZoomMinimum, WindowZoomMaximum], so while the maximum is still 0 any
            // requested zoom would become 0 and the scale would become 1.
            WindowZoomBase = 1.1;
            WindowZoomMinimum = 0;
            WindowZoomMaximum = 10000;
            // The world extent is 8,000,000 units square. ViewportScale and GetWindowScale divide
            // by its width and height, so it has to be non-empty before any zoom can turn into a
            // window rectangle.
            WorldRect = new Rect(new Size(8000000, 8000000));
            // Zoom 35 gives a scale of 1.1^35 ≈ 28.1. Before layout the viewport usually has no
            // size, so GetWindowRect returns Empty and the WindowRect setter only stores it. The
            // first real rectangle comes from Viewport_SizeChanged.
            WindowZoom = 35;
            windowRotation = Angle.Empty;
            projectedCrs = Geodesy.Instance.Working;
            ProjectedCrsCode = projectedCrs.CrsCode;
            // This is a static event, so it holds a reference to this map until Dispose removes
            // the handler.
            Geodesy.WorkingGeodeticsChanged += OnWorkingGeodeticsChanged;
            // DPI can only be read once the control has a PresentationSource, which is why it is
            // refreshed on Loaded and again in OnLoaded.
            Loaded += (o, e) => UpdateDpi();
            RotationOption = RotationOption.Fixed;
            FixedRotation = Angle.Empty;
            RotationTolerance = Angle.FromDegrees(2);
            // The observer calls OnMapRotationObservation for every heading observation; its data
            // source is attached through RotationHeadingDataSourceId.
            mapRotationObserver = new ObservationObserverEx<HeadingObservation>(OnMapRotationObservation);
            // Guid.Empty equals the field's default, so the setter returns early and no data
            // source lookup happens during construction.
            RotationHeadingDataSourceId = Guid.Empty;
            // Mouse moves only record their event args. This 250 ms timer turns them into
            // coordinate text at most four times a second, and it runs only while the pointer is
            // over the viewport.
            uiUpdateTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(250) };
            uiUpdateTimer.Tick += OnUiUpdate;
            RulerCustomUnit = LengthUnit.Kilometre;
            RulerDynamicThreshold = Length.FromDistance(1000);
            RulerUnitDisplayOption = RulerUnitDisplayOption.FromPreferences;
        }

        private Rect worldRect = Rect.Empty;
        /// <summary>
        /// No validation is done here. An empty or zero-sized world makes ViewportScale NaN and
        /// HasViewportMatrix false, which stops every later view update.
        /// </summary>
        public Rect WorldRect
        {
            get { return worldRect; }
            set { worldRect = value; }
        }

        /// <summary>
        /// The layer is created by the viewport; AddLayer and RemoveLayer also forward to it, and
        /// the map keeps no layer list of its own.
        /// </summary>
        public MapLayer CreateMapLayer(string layerName, Helpers loadHelper = null)
        {
            return viewport.CreateMapLayer(layerName, loadHelper);
        }

        public void AddLayer(MapLayer layer)
        {
            viewport.AddLayer(layer);
        }

        public void RemoveLayer(MapLayer layer)
        {
            viewport.RemoveLayer(layer);
        }

        private Projection projection;
        public Projection Projection
        {
            get { return projection; }
            internal set { projection = value; }
        }

        public int ProjectedCrsCode { get; private set; }

        /// <summary>
        /// A transparent brush is replaced by black, so SetBackgroundTransparent is the only way to
        /// make the background transparent. The old brush's opacity is copied onto the new one
        /// unless the new brush is frozen, because a frozen WPF brush cannot be modified.
        /// BackgroundColorChanged is raised afterwards.
        /// </summary>
        public SolidColorBrush ViewportBackground
        {
            get { return viewport.Background as SolidColorBrush; }
            set
            {
                if (value.Color.Equals(Colors.Transparent))
                    value = new SolidColorBrush(Colors.Black);

                var opacity = viewport.Background != null ? viewport.Background.Opacity : 1.0;
                viewport.Background = value;
                if (viewport.Background != null && !viewport.Background.IsFrozen)
                    viewport.Background.Opacity = opacity;
                NotifyBackgroundColorChanged();
            }
        }
        /// <summary>
        /// Skips the black substitution done by the ViewportBackground setter and raises the same
        /// notification.
        /// </summary>
        public void SetBackgroundTransparent()
        {
            viewport.Background = Brushes.Transparent;
            NotifyBackgroundColorChanged();
        }

        public double ViewportBackgroundOpacity
        {
            get { return viewport.Background.Opacity; }
            set { viewport.Background.Opacity = value; }
        }

        public SolidColorBrush GridStroke
        {
            get { return viewport.GridStroke; }
            set { viewport.GridStroke = value; }
        }

        public double GridStrokeThickness
        {
            get { return viewport.GridStrokeThickness; }
            set { viewport.GridStrokeThickness = value; }
        }

        public MapGridDisplayType GridDisplayType
        {
            get { return viewport.GridDisplayType; }
            set { viewport.GridDisplayType = value; }
        }

        public MapGridDisplayLevel GridDisplayLevel
        {
            get { return viewport.GridDisplayLevel; }
            set { viewport.GridDisplayLevel = value; }
        }

        private bool displayScaleBar;
        /// <summary>
        /// The stored flag is serialized by ToXElement. It reaches the view only if MapView is
        /// already set when the flag changes.
        /// </summary>
        public bool DisplayScaleBar
        {
            get { return displayScaleBar; }
            set
            {
                displayScaleBar = value;
                MapView?.ShowScaleBar(displayScaleBar);
            }
        }
        private bool displayNorthArrow;
        /// <summary>
        /// Same pattern as DisplayScaleBar: the flag is stored for serialization and forwarded to
        /// MapView when one is present.
        /// </summary>
        public bool DisplayNorthArrow
        {
            get { return displayNorthArrow; }
            set
            {
                displayNorthArrow = value;
                MapView?.ShowNorthArrow(displayNorthArrow);
            }
        }

        MapViewport viewport;
        /// <summary>
        /// Only SizeChanged is detached from a previous viewport. Index 0 puts the viewport first
        /// among the Grid's children, so children added later draw on top of it. Manipulation is
        /// enabled so touch pinch and drag reach the Manipulation handlers.
        /// </summary>
        public MapViewport Viewport
        {
            get { return viewport; }
            private set
            {
                if (viewport != null)
                    viewport.SizeChanged -= Viewport_SizeChanged;

                viewport = value;
                Children.Insert(0, viewport);

                if (viewport != null)
                {
                    viewport.SizeChanged += Viewport_SizeChanged;

                    viewport.MouseDown += OnViewportMouseDown;
                    viewport.MouseUp += OnViewportMouseUp;
                    viewport.MouseMove += OnViewportMouseMove;
                    viewport.MouseEnter += OnViewportMouseEnter;
                    viewport.MouseLeave += OnViewportMouseLeave;
                    viewport.MouseWheel += OnViewportMouseWheel;
                    viewport.PreviewKeyDown += OnViewportPreviewKeyDown;

                    viewport.IsManipulationEnabled = true;
                    viewport.ManipulationStarting += ViewPortManipulationStarting;
                    viewport.ManipulationCompleted += ViewportManipulationCompleted;
                    viewport.ManipulationInertiaStarting += ViewportManipulationInertiaStarting;
                    viewport.ManipulationDelta += ViewportManipulationDelta;
                    viewport.PreviewTouchDown += OnViewportPreviewTouchDown;
                }
            }
        }

        /// <summary>
        /// Both values start at 96 and stay there when no presentation source exists yet or when
        /// reading it throws. Otherwise they take the M11 and M22 factors of the composition
        /// target's device transform.
        /// </summary>
        public void UpdateDpi()
        {
            DpiX = 96;
            DpiY = 96;

            try
            {
                var presentationSource = PresentationSource.FromVisual(this);
                if (presentationSource != null && presentationSource.CompositionTarget != null)
                {
                    DpiX = presentationSource.CompositionTarget.TransformToDevice.M11;
                    DpiY = presentationSource.CompositionTarget.TransformToDevice.M22;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Plain Euclidean distance, used by IsDoubleTap to compare tap positions in Map
        /// coordinates.
        /// </summary>
        private static double GetDistanceBetweenPoints(Point p, Point q)
        {
            double a = p.X - q.X;
            double b = p.Y - q.Y;
            return Math.Sqrt((a * a) + (b * b));
        }

        /// <summary>
        /// The stopwatch is not running before the first tap, so Elapsed is zero and the first tap
        /// can never count as the second half of a double tap.
        /// </summary>
        private readonly Stopwatch doubleTapStopwatch = new Stopwatch();
        private Point lastTapLocation;

        /// <summary>
        /// Every call restarts the stopwatch and records the tap position, so each tap is compared
        /// only with the one before it. For example, taps 10 units apart and 0.5 s apart give
        /// closeEnough and timingIsRight and return true; a tap after 0.8 s, or 50 units away,
        /// returns false.
        /// </summary>
        private bool IsDoubleTap(TouchEventArgs e)
        {
            var currentTapLocation = e.GetTouchPoint(this).Position;
            var closeEnough = GetDistanceBetweenPoints(currentTapLocation, lastTapLocation) < 40.0;
            lastTapLocation = currentTapLocation;
            var span = doubleTapStopwatch.Elapsed;
            doubleTapStopwatch.Restart();
            var timingIsRight = span != TimeSpan.Zero && span < TimeSpan.FromSeconds(0.7);

            return closeEnough && timingIsRight;
        }

        /// <summary>
        /// Any touch closes an open context menu first, so a double tap closes the old menu before
        /// opening a new one at the new spot.
        /// </summary>
        private void OnViewportPreviewTouchDown(object sender, TouchEventArgs e)
        {
            if (contextMenu != null)
                contextMenu.IsOpen = false;

            if (IsDoubleTap(e))
                ShowContextMenu(e);
        }

        /// <summary>
        /// Using the map as the container reports manipulation coordinates relative to it. Only
        /// translation and scale are requested, so a pinch never rotates the view.
        /// </summary>
        private void ViewPortManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            e.ManipulationContainer = this;
            e.Mode = ManipulationModes.TranslateX | ManipulationModes.TranslateY | ManipulationModes.Scale;
            e.Handled = true;
        }

        private void ViewportManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            e.Handled = true;
        }

        private void ViewportManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
        }

        /// <summary>
        /// A pinch keeps the world point under the fingers fixed. That point is taken before the
        /// scale changes, WindowScale is multiplied, and the new centre is the same point plus the
        /// origin's offset from the viewport centre divided by the new ActualScale.
        /// </summary>
        private void ViewportManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            if (e.DeltaManipulation.Scale.X != 1 || e.DeltaManipulation.Scale.Y != 1)
            {
                var scalePoint = ScreenToWorld(e.ManipulationOrigin);
                // Only the X scale factor is used, so the zoom follows the horizontal pinch
                // component.
                WindowScale *= e.DeltaManipulation.Scale.X;

                var offset = (ViewportRect.GetCenter() - e.ManipulationOrigin) / ActualScale;
                WindowCenter = new Point(scalePoint.X + offset.X, scalePoint.Y + offset.Y);
            }

            // Translation arrives in pixels and is divided by ActualScale to get map units; for
            // example a 50 px drag at 0.002 pixels per unit moves the centre by 25,000 units.
            if (e.DeltaManipulation.Translation.X != 0 || e.DeltaManipulation.Translation.Y != 0)
                MoveCenter(e.DeltaManipulation.Translation.X / ActualScale, e.DeltaManipulation.Translation.Y / ActualScale);
            e.Handled = true;
        }

        internal IEnumerable<Tools.Tool> Tools
        {
            get { return viewport.ToolsLayer.Tools; }
        }

        internal MapLayerCollection Layers
        {
            get { return viewport.Layers; }
        }

        public Rect ViewportRect
        {
            get { return Viewport == null ? Rect.Empty : Viewport.Rect; }
        }

        /// <summary>
        /// Pixels per world unit at a WindowScale of 1, fitted on the tighter axis. For an 800×600
        /// viewport and the 8,000,000-unit world this is min(0.0001, 0.000075) = 0.000075. It is
        /// NaN when either rectangle is empty or degenerate, or when windowScale is NaN.
        /// </summary>
        internal double ViewportScale
        {
            get
            {
                double scale = double.NaN;
                var tempRect = ViewportRect;

                if (!tempRect.IsEmpty && !worldRect.IsEmpty && worldRect.Width > 0 && worldRect.Height > 0 && !double.IsNaN(windowScale))
                    scale = Math.Min(tempRect.Width / worldRect.Width, tempRect.Height / worldRect.Height);
                return scale;
            }
        }

        /// <summary>
        /// The matrix needs both the viewport and world rectangles to be non-empty with non-zero
        /// width and height, because ViewportScale divides by the world size and the inverse matrix
        /// needs a non-zero scale.
        /// </summary>
        internal bool HasViewportMatrix
        {
            get
            {
                var viewportRect = ViewportRect;
                if (viewportRect.IsEmpty)
                    return false;

                if (viewportRect.Width == 0)
                    return false;

                if (viewportRect.Height == 0)
                    return false;

                if (worldRect.IsEmpty)
                    return false;

                if (worldRect.Width == 0)
                    return false;

                if (worldRect.Height == 0)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Pixels per map unit as last computed by UpdateViewportMatrix. It stays 0 until the first
        /// successful GetWindowRect, and pan, pinch and ScreenToWorld divide by it.
        /// </summary>
        public double ActualScale { get; private set; }

        public double Scale
        {
            get { return ActualScale; }
        }

        /// <summary>
        /// Converts a viewport pixel position to map coordinates. It applies the viewport's inverse
        /// matrix and then offsets by the window centre and by the viewport centre divided by
        /// ActualScale, so it relies on ActualScale matching the current view.
        /// </summary>
        public Point ScreenToWorld(Point screenPoint)
        {
            var centeredScreenCoordinate = viewport.ViewportMatrixInverse.Transform(screenPoint);
            var viewArea = ViewportRect.GetCenter();
            var worldX = centeredScreenCoordinate.X + windowCenter.X - viewArea.X / ActualScale;
            var worldY = centeredScreenCoordinate.Y + windowCenter.Y + viewArea.Y / ActualScale;

            return new Point(worldX, worldY);
        }

        /// <summary>
        /// The deltas are subtracted, so the content moves with the pointer or finger. Manual moves
        /// may also drop Follow or Center mode to Fixed.
        /// </summary>
        public void MoveCenter(double dX, double dY)
        {
            var center = WindowCenter;
            WindowCenter = new Point(center.X - dX, center.Y - dY);
            TryChangeCenteringToFixedOnMove(dX, dY);
        }

        /// <summary>
        /// Builds the world-to-screen matrix: uniform scale s = ViewportScale × WindowScale, with
        /// offsets chosen so WindowCenter lands on the viewport centre. With the 800×600 example
        /// and WindowScale 28.1, s ≈ 0.00211. Storing ActualScale here is the only place it is
        /// updated.
        /// </summary>
        private Matrix UpdateViewportMatrix()
        {
            if (!HasViewportMatrix)
                throw new Exception("Cannot create viewport matrix");

            if (double.IsNaN(WindowScale))
                throw new Exception("Cannot create viewport matrix");

            Point viewPortCenter = ViewportRect.GetCenter();
            double scale = ViewportScale * WindowScale;
            Matrix viewportTransform = new Matrix
            {
                M11 = scale,
                M12 = 0,
                M21 = 0,
                M22 = scale,
                OffsetX = -WindowCenter.X * scale + viewPortCenter.X,
                OffsetY = -WindowCenter.Y * scale + viewPortCenter.Y
            };
            ActualScale = scale;

            return viewportTransform;
        }

        /// <summary>
        /// On resize the centre and WindowScale are kept and the rectangle is recomputed. The
        /// visible world extent along the tighter axis stays at WorldRect size divided by
        /// WindowScale, and the other axis shows more or less of the map.
        /// </summary>
        public void Viewport_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var tempRect = GetWindowRect();
            if (!tempRect.IsEmpty)
                WindowRect = tempRect;
        }

        private double windowScale = 1;
        /// <summary>
        /// Values that are not positive, NaN (which fails the &gt; 0 test) or unchanged are
        /// ignored. Accepted values are clamped to at most 5,000,000, and the window rectangle is
        /// recomputed around the current centre.
        /// </summary>
        public double WindowScale
        {
            get { return windowScale; }
            set
            {
                if (windowScale != value && value > 0)
                {
                    windowScale = ClampScale(value);
                    var tempRect = GetWindowRect();
                    WindowRect = tempRect;
                }
            }
        }

        private Angle windowRotation;
        /// <summary>
        /// Rotation is not part of the viewport matrix; it is only passed to the viewport through
        /// WindowRectChanged. Invalid or unchanged angles are ignored.
        /// </summary>
        public Angle WindowRotation
        {
            get { return windowRotation; }
            set
            {
                if (windowRotation != value)
                {
                    if (value.IsValid)
                    {
                        windowRotation = value;
                        WindowRect = GetWindowRect();
                    }
                }
            }
        }

        private Point windowCenter = new Point(0, 0);
        /// <summary>
        /// Invalid points (as judged by IsValid) and unchanged points are ignored. Otherwise the
        /// rectangle is recomputed at the current scale.
        /// </summary>
        public Point WindowCenter
        {
            get { return windowCenter; }
            set
            {
                if (!value.IsValid())
                    return;

                if (windowCenter != value)
                {
                    windowCenter = value;
                    var tempRect = GetWindowRect();
                    WindowRect = tempRect;
                }
            }
        }

        private Rect windowRect = Rect.Empty;
        /// <summary>
        /// The rectangle is always stored. It is applied only when GetWindowScale can derive a
        /// scale from it, that is, when it and WorldRect are non-empty with positive size; an Empty
        /// rectangle from GetWindowRect before layout is stored but not applied.
        /// </summary>
        public Rect WindowRect
        {
            get { return windowRect; }
            set
            {
                windowRect = value;
                if (!double.IsNaN(GetWindowScale(value)))
                {
                    // Writing the field instead of the WindowCenter property keeps this setter
                    // from re-entering WindowCenter and recomputing the rectangle again.
                    windowCenter = value.GetCenter();
                    this.Projection.WindowRect = windowRect;
                    viewport.WindowRectChanged(windowRect, windowCenter, windowScale, windowRotation);
                    ViewportRectChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Maps the viewport's pixel rectangle back through the inverse matrix to the visible world
        /// rectangle. With the 800×600 example at WindowScale 28.1 this is about 379,570 × 284,678
        /// units centred on WindowCenter. The matrix call also refreshes ActualScale.
        /// </summary>
        internal Rect GetWindowRect()
        {
            if (HasViewportMatrix && !double.IsNaN(WindowScale))
            {
                return UpdateViewportMatrix().GetInverse().Transform(ViewportRect);
            }

            return Rect.Empty;
        }

        internal Rect CullRect
        {
            get { return viewport.CullRect; }
        }

        /// <summary>
        /// The centre is set before the scale, so the second recomputation uses the new centre.
        /// Each assignment recomputes the window rectangle on its own.
        /// </summary>
        public void ZoomWindow(Rect rect)
        {
            var center = rect.GetCenter();
            var scale = GetWindowScale(rect);

            WindowCenter = center;
            WindowScale = scale;
        }

        /// <summary>
        /// Picks the axis where the rectangle is larger relative to the world and divides the world
        /// size by it. A 1000×500 rectangle in the 8,000,000 square world compares 0.000125 with
        /// 0.0000625 and returns 8,000,000/1000 = 8000. The result is NaN for an empty or
        /// zero-sized rectangle or an empty world.
        /// </summary>
        private double GetWindowScale(Rect tempRect)
        {
            double scale = double.NaN;
            if (!worldRect.IsEmpty && !tempRect.IsEmpty && tempRect.Width > 0 && tempRect.Height > 0)
            {
                if (tempRect.Width / worldRect.Width > tempRect.Height / worldRect.Height)
                    scale = worldRect.Width / tempRect.Width;
                else
                    scale = worldRect.Height / tempRect.Height;
            }

            return scale;
        }
        /// <summary>
        /// Zoom is the logarithm of WindowScale to base WindowZoomBase, so zoom 35 and scale 1.1^35
        /// ≈ 28.1 describe the same view; both directions clamp.
        /// </summary>
        public double WindowZoom
        {
            get { return ScaleToZoom(WindowScale); }
            set { WindowScale = ZoomToScale(value); }
        }

        private double WindowZoomBase { get; set; }
        private double WindowZoomMinimum { get; set; }
        private double WindowZoomMaximum { get; set; }

        /// <summary>
        /// One zoom step multiplies the scale by the base; for example 28.1 at zoom 35 becomes
        /// 1.1^36 ≈ 30.9.
        /// </summary>
        public void ZoomIn()
        {
            WindowScale = ZoomToScale(ScaleToZoom(WindowScale) + 1);
        }

        /// <summary>
        /// ScaleToZoom treats any scale at or below 1 as zoom 0, and ClampZoom turns -1 back into
        /// 0, so zooming out stops at scale 1.
        /// </summary>
        public void ZoomOut()
        {
            WindowScale = ZoomToScale(ScaleToZoom(WindowScale) - 1);
        }

        private void ExportPng(Rect outputRect, double pixelsPerUnit = 2)
        {
            viewport.Width = pixelsPerUnit * outputRect.Width;
            viewport.Height = pixelsPerUnit * outputRect.Height;

            this.WindowRect = outputRect;
            double dpiScale = 1;
            RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap((int)(dpiScale * viewport.RootCanvas.ActualWidth),
                (int)(dpiScale * viewport.RootCanvas.ActualHeight), dpiScale * 96, dpiScale * 96, System.Windows.Media.PixelFormats.Default);
            renderTargetBitmap.Render(viewport.RootCanvas);

            string fileName = Path.ChangeExtension(string.Format("{0}-{1}-{2}x{3}",
                 outputRect.Left, -outputRect.Top, outputRect.Width, outputRect.Height), "png");

            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
            using (Stream stream = File.Create(fileName))
            {
                encoder.Save(stream);
            }
        }

        /// <summary>
        /// Each pan moves the centre by 10% of the visible width or height and does nothing until a
        /// window rectangle exists.
        /// </summary>
        public void WindowPanWest()
        {
            if (!WindowRect.IsEmpty)
                WindowCenter = new Point(WindowCenter.X - (WindowRect.Width * 0.1), WindowCenter.Y);

        }

        /// <summary>
        /// The viewport matrix has a positive M22, so map Y grows downward on screen; south
        /// therefore adds to Y and north subtracts.
        /// </summary>
        public void WindowPanSouth()
        {
            if (!WindowRect.IsEmpty)
                WindowCenter = new Point(WindowCenter.X, WindowCenter.Y + (WindowRect.Height * 0.1));
        }

        public void WindowPanEast()
        {
            if (!WindowRect.IsEmpty)
                WindowCenter = new Point(WindowCenter.X + (WindowRect.Width * 0.1), WindowCenter.Y);
        }

        public void WindowPanNorth()
        {
            if (!WindowRect.IsEmpty)
                WindowCenter = new Point(WindowCenter.X, WindowCenter.Y - (WindowRect.Height * 0.1));
        }

        private CenteringOption centeringOption;
        /// <summary>
        /// PreviousCenteringOption is overwritten on every assignment, even an unchanged one, so it
        /// always holds the value the option had just before the most recent set. Switching to
        /// Center or Follow runs the tracking update at once, so the view jumps to the tracked
        /// items without waiting for them to move.
        /// </summary>
        public CenteringOption CenteringOption
        {
            get { return centeringOption; }
            set
            {
                PreviousCenteringOption = centeringOption;
                if (value != centeringOption)
                {
                    centeringOption = value;
                    if (IsCenter || IsFollow)
                        OnTrackItemOriginChanged(trackItem, EventArgs.Empty);

                    NotifyCenteringOptionChanged();
                }
            }
        }

        /// <summary>
        /// Called for manual moves. The option drops to Fixed when there is no primary tracked
        /// item, or when it lies outside the window rectangle shifted by dX and dY. It also drops
        /// when a secondary tracked item exists and lies outside that shifted rectangle.
        /// </summary>
        internal void TryChangeCenteringToFixedOnMove(double dX, double dY)
        {
            if (CenteringOption == CenteringOption.Fixed)
                return;

            var rect = Rect.Offset(WindowRect, dX, dY);

            if (TrackItem == null || TrackItem == MapEntity.None || !rect.Contains(TrackItem.Origin))
            {
                IsFixed = true;
                return;
            }

            if (SecondaryTrackItem != null && SecondaryTrackItem != MapEntity.None)
                if (!rect.Contains(SecondaryTrackItem.Origin))
                    IsFixed = true;
        }

        /// <summary>
        /// CheckIsFollowReset reads this value to restore Follow after a manual move forced Fixed.
        /// </summary>
        public CenteringOption PreviousCenteringOption { get; set; }

        /// <summary>
        /// Assigning false does nothing, so leaving Fixed needs IsCenter, IsFollow or
        /// CenteringOption.
        /// </summary>
        public bool IsFixed
        {
            get { return centeringOption == CenteringOption.Fixed; }
            set
            {
                if (value)
                    CenteringOption = CenteringOption.Fixed;
            }
        }

        public bool IsNotFixed { get { return !IsFixed; } }

        /// <summary>
        /// Assigning false selects Fixed, whatever the current mode is; IsFollow behaves the same
        /// way.
        /// </summary>
        public bool IsCenter
        {
            get { return centeringOption == CenteringOption.Center; }
            set { CenteringOption = (value ? CenteringOption.Center : CenteringOption.Fixed); }
        }

        public bool IsFollow
        {
            get { return centeringOption == CenteringOption.Follow; }
            set { CenteringOption = (value ? CenteringOption.Follow : CenteringOption.Fixed); }
        }

        private RotationOption rotationOption;
        /// <summary>
        /// Switching to Fixed applies FixedRotation at once. Other options leave the current
        /// rotation until heading observations arrive.
        /// </summary>
        public RotationOption RotationOption
        {
            get { return rotationOption; }
            set
            {
                if (rotationOption != value)
                {
                    rotationOption = value;

                    if (rotationOption == RotationOption.Fixed)
                        WindowRotation = FixedRotation;
                }
            }
        }

        private Angle fixedRotation;
        /// <summary>
        /// When the value differs and the currently stored rotation is valid, the new angle is
        /// stored and applied to WindowRotation, whatever RotationOption is.
        /// </summary>
        public Angle FixedRotation
        {
            get { return fixedRotation; }
            set
            {
                if (fixedRotation != value)
                {
                    if (fixedRotation.IsValid)
                    {
                        fixedRotation = value;
                        WindowRotation = fixedRotation;
                    }
                }
            }
        }

        private Guid rotationHeadingDataSourceId;
        /// <summary>
        /// Looks up the heading data source for this id and attaches it to the rotation observer;
        /// assigning the current id again skips the lookup.
        /// </summary>
        public Guid RotationHeadingDataSourceId
        {
            get { return rotationHeadingDataSourceId; }
            set
            {
                if (rotationHeadingDataSourceId == value)
                    return;
                rotationHeadingDataSourceId = value;
                mapRotationObserver.DataSource = RealTimeObservationService.FindDataSource<HeadingObservation>(RotationHeadingDataSourceId);
            }
        }

        private readonly ObservationObserverEx<HeadingObservation> mapRotationObserver;
        /// <summary>
        /// Observations are ignored in Fixed mode, when null or invalid, and when they differ from
        /// the current rotation by less than RotationTolerance. With a 2° tolerance and the window
        /// at 10°, a heading of 11.5° is dropped and 12.5° is applied through the map's Dispatcher.
        /// </summary>
        private void OnMapRotationObservation(object sender, HeadingObservation obs)
        {
            if (RotationOption == RotationOption.Fixed)
                return;

            if (obs == null || !obs.Heading.IsValid)
                return;

            if (Math.Abs(obs.Heading.DecimalDegrees - windowRotation.DecimalDegrees) < RotationTolerance.DecimalDegrees)
                return;

            Dispatcher.InvokeWithoutBlocking(() => WindowRotation = obs.Heading);
        }

        /// <summary>
        /// The three ruler settings are only stored and round-tripped through ToXElement and
        /// FromXElement here.
        /// </summary>
        public RulerUnitDisplayOption RulerUnitDisplayOption { get; set; }
        public Length RulerDynamicThreshold { get; set; }
        public LengthUnit RulerCustomUnit { get; set; }
        private readonly DispatcherTimer uiUpdateTimer;

        /// <summary>
        /// Builds one hierarchy node per layer, ordered by layer name, with nested layers recursed
        /// first, also in name order. Only entities with a UniqueName are listed. An entity layer
        /// with one such entity adds it directly; one with several adds a group named after the
        /// entity layer. Layers that end up with no children are left out.
        /// </summary>
        private IEnumerable<MapEntityHierarchy> GetTrackableItems(IEnumerable<MapLayer> mapLayers)
        {
            foreach (var mapLayer in mapLayers.OrderBy(i => i.LayerName))
            {
                var mapEntityHierarchy = new MapEntityHierarchy(null)
                {
                    Name = mapLayer.LayerName
                };

                if (mapLayer.MapLayers.Count > 0)
                {
                    foreach (var item in GetTrackableItems(mapLayer.MapLayers).OrderBy(i => i.Name))
                    {
                        mapEntityHierarchy.AddChild(item);
                    }
                }

                foreach (var entityLayer in mapLayer.EntityLayers.Values)
                {
                    var visuals = entityLayer.Visuals
                        .OfType<MapEntity>()
                        .Where(v => v.UniqueName != null)
                        .OrderBy(i => i.UniqueName.Name)
                        .ToList();

                    if (visuals.Count == 1)
                    {
                        mapEntityHierarchy.AddChild(new MapEntityHierarchy(visuals.First()));
                    }
                    else if (visuals.Count > 1)
                    {
                        var hierarchy = new MapEntityHierarchy(null)
                        {
                            Name = entityLayer.LayerName
                        };

                        foreach (var visual in visuals)
                        {
                            hierarchy.AddChild(new MapEntityHierarchy(visual));
                        }
                        mapEntityHierarchy.AddChild(hierarchy);
                    }
                }

                if (mapEntityHierarchy.ChildCount > 0)
                    yield return mapEntityHierarchy;
            }
        }

        /// <summary>
        /// A new collection is built on every read, starting with MapEntityHierarchy.None followed
        /// by the trackable items, so callers always see the current layers but pay for a full walk
        /// each time.
        /// </summary>
        public ObservableCollection<MapEntityHierarchy> MapEntityHierarchyItems
        {
            get
            {
                var hierarchyItems = new AddRangeObservableCollection<MapEntityHierarchy>();
                hierarchyItems.Add(MapEntityHierarchy.None);

                hierarchyItems.AddRange(GetTrackableItems(Layers));

                return hierarchyItems;
            }
        }

        /// <summary>
        /// Set from saved configuration; OnLoaded resolves it to an entity through the hierarchy
        /// ids.
        /// </summary>
        private Guid? trackItemId;
        private MapEntity trackItem;
        /// <summary>
        /// Unchanged values are ignored. The old item's OriginChanged handler is removed, the new
        /// item is stored, and the centering update runs once before the new handler is attached.
        /// CenteringOptionChanged is raised last.
        /// </summary>
        public MapEntity TrackItem
        {
            get { return trackItem; }
            set
            {
                if (value == trackItem)
                    return;

                if (trackItem != null)
                    trackItem.OriginChanged -= OnTrackItemOriginChanged;

                trackItem = value;
                OnTrackItemOriginChanged(trackItem, EventArgs.Empty);

                if (trackItem != null)
                    trackItem.OriginChanged += OnTrackItemOriginChanged;

                NotifyCenteringOptionChanged();
            }
        }

        private Guid? secondaryTrackItemId;
        private MapEntity secondaryTrackItem;
        /// <summary>
        /// Works like TrackItem and shares the same OriginChanged handler, so a move of either item
        /// reruns the centering update for both.
        /// </summary>
        public MapEntity SecondaryTrackItem
        {
            get { return secondaryTrackItem; }
            set
            {
                if (value == secondaryTrackItem)
                    return;

                if (secondaryTrackItem != null)
                    secondaryTrackItem.OriginChanged -= OnTrackItemOriginChanged;

                secondaryTrackItem = value;
                OnTrackItemOriginChanged(secondaryTrackItem, EventArgs.Empty);

                if (secondaryTrackItem != null)
                    secondaryTrackItem.OriginChanged += OnTrackItemOriginChanged;

                NotifyCenteringOptionChanged();
            }
        }

        /// <summary>
        /// NaN becomes zoom 0 before clamping to the zoom limits.
        /// </summary>
        private double ClampZoom(double zoom)
        {
            if (double.IsNaN(zoom))
                zoom = 0;

            return Common.Helpers.MathHelpers.Clamp(zoom, WindowZoomMinimum, WindowZoomMaximum);
        }

        /// <summary>
        /// The lower bound of 0 is never reached through WindowScale, because its setter already
        /// rejects values that are not positive.
        /// </summary>
        private double ClampScale(double scale)
        {
            return Common.Helpers.MathHelpers.Clamp(scale, 0, MaxScaleValue);
        }

        /// <summary>
        /// NaN, infinite or ≤ 1 scales count as 1 (zoom 0). A base that is NaN, infinite or ≤ 1 is
        /// replaced by 1.3, since log(base) would otherwise be zero or negative. Example: scale
        /// 28.1 with base 1.1 gives ln 28.1 / ln 1.1 ≈ 35.
        /// </summary>
        public double ScaleToZoom(double scale)
        {
            double logBase = WindowZoomBase;
            if (double.IsNaN(scale) || double.IsPositiveInfinity(scale) || scale <= 1)
                scale = 1;

            if (double.IsNaN(logBase) || double.IsPositiveInfinity(logBase) || logBase <= 1)
                logBase = 1.3;

            return ClampZoom(Math.Log(scale) / Math.Log(logBase));
        }

        /// <summary>
        /// Clamps the zoom, raises the base to it and clamps the scale; zoom 200 is capped at
        /// 5,000,000 instead of 1.1^200.
        /// </summary>
        public double ZoomToScale(double zoom)
        {
            double logBase = WindowZoomBase;
            if (double.IsNaN(logBase) || double.IsPositiveInfinity(logBase) || logBase <= 1)
                logBase = 1.3;

            return ClampScale(Math.Pow(logBase, ClampZoom(zoom)));
        }

        /// <summary>
        /// The menu is created lazily and reused. The click point is converted to projected
        /// coordinates, and each hit visual gets it as MousePosition before its ContextMenu is
        /// read. Menus come from ISelectable visuals, from a MapEntity's ISelectable, or from an
        /// OverlayEntity's Selectable.
        /// </summary>
        private void ShowContextMenu(MouseButtonEventArgs e)
        {
            if (contextMenu == null)
                contextMenu = ContextMenuEx.Create();

            var eventPoint = e.GetPosition(Viewport);
            var mapProjected2D = Projection.UnprojectProjected2DFromMap(ScreenToWorld(eventPoint));

            var menuItems = new List<MenuItemBase>();
            var visuals = GetVisual(e).ToList();

            if (visuals.Any())
            {
                foreach (var visual in visuals)
                {
                    ISelectable iSelect = visual as ISelectable;
                    if (iSelect != null)
                    {
                        iSelect.MousePosition = mapProjected2D;
                        var iSelectContextMenu = iSelect.ContextMenu;
                        // This continue also skips the MapEntity and OverlayEntity checks for the
                        // same visual.
                        if (iSelectContextMenu == null)
                            continue;

                        menuItems.AddRange(iSelectContextMenu);
                    }

                    MapEntity entity = visual as MapEntity;
                    if (entity != null)
                    {
                        if (entity.ISelectable?.ContextMenu != null)
                        {
                            entity.ISelectable.MousePosition = mapProjected2D;
                            var entityContextMenu = entity.ISelectable.ContextMenu;
                            if (entityContextMenu != null)
                                menuItems.AddRange(entityContextMenu);
                        }
                        // A MapEntity never falls through to the OverlayEntity check.
                        continue;
                    }

                    OverlayEntity overlayEntity = visual as OverlayEntity;
                    if (overlayEntity != null)
                    {
                        if (overlayEntity.Selectable?.ContextMenu != null)
                        {
                            overlayEntity.Selectable.MousePosition = mapProjected2D;
                            var overlayEntityContextMenu = overlayEntity.Selectable.ContextMenu;
                            if (overlayEntityContextMenu != null)
                                menuItems.AddRange(overlayEntityContextMenu);
                        }
                    }
                }
            }

            // The resulting layout is: separator, hit-object items (only if any), separator, the
            // standard map items, separator.
            var standardContextMenu = new MenuViewModel();

            if (menuItems.Any())
            {
                standardContextMenu.Add(new MenuItemSeparator());
                {
                    foreach (var menuItem in menuItems)
                    {
                        standardContextMenu.Add(menuItem);
                    }
                }
            }

            standardContextMenu.Add(new MenuItemSeparator());

            foreach (var menuItem in ContextMenuItems)
                standardContextMenu.Add(menuItem);

            standardContextMenu.Add(new MenuItemSeparator());

            contextMenu.ItemsSource = standardContextMenu;
            contextMenu.IsOpen = true;
        }

        /// <summary>
        /// Touch shows the menu of the first hit MapEntity that has an ISelectable and returns.
        /// Only when no such entity is hit does it build the standard map menu.
        /// </summary>
        private void ShowContextMenu(TouchEventArgs e)
        {
            if (contextMenu == null)
                contextMenu = ContextMenuEx.Create();

            var touchPoint = e.GetTouchPoint(Viewport);
            var worldPoint = ScreenToWorld(touchPoint.Position);

            foreach (var visual in GetVisual(e))
            {
                MapEntity entity = visual as MapEntity;
                if (entity != null && entity.ISelectable != null)
                {
                    entity.ISelectable.MousePosition = Projection.UnprojectProjected2DFromMap(worldPoint);
                    contextMenu.ItemsSource = entity.ISelectable.ContextMenu;
                    contextMenu.IsOpen = true;
                    return;
                }
            }

            contextMenu.ItemsSource = CreateContextMenu(); 
            contextMenu.IsOpen = true;
        }

        /// <summary>
        /// Adds a node per hierarchy entry except None and recurses into its children. Selectable
        /// entries become items that move the view to their entity; the others are plain submenu
        /// headers. A null list returns the root unchanged.
        /// </summary>
        public MenuItemBase CreateMenuRecursively(MenuItemBase rootnode,
            IEnumerable<MapEntityHierarchy> entities)
        {
            if (entities == null) return rootnode;
            foreach (var mapEntityHierarchy in entities)
            {
                if (mapEntityHierarchy != MapEntityHierarchy.None)
                {

                    StandardMenuItem pnode;
                    if (mapEntityHierarchy.IsSelectable)
                        pnode = new MenuItem<MapEntity>(mapEntityHierarchy.Name, OnMoveTo, mapEntityHierarchy.MapEntity);
                    else
                        pnode = new MenuItem(mapEntityHierarchy.Name);

                    rootnode.Add(pnode);

                    CreateMenuRecursively(pnode,
                        mapEntityHierarchy.Children);
                }
            }

            return rootnode;
        }

        /// <summary>
        /// Used by the touch path; holds the same items that ContextMenuItems yields for the mouse
        /// path. The "Move to .." submenu is added only when the hierarchy produced entries.
        /// </summary>
        private IMenu CreateContextMenu()
        {
            var menu = new MenuViewModel();

            menu.Add(new MenuItem("Configure", ConfigureMap));
            menu.Add(new MenuItem("Layers", ConfigureLayers));
            menu.Add(new MenuItemSeparator());

            var moveMenu = new MenuItem("Move to ..");

            CreateMenuRecursively(moveMenu, MapEntityHierarchyItems);

            if (moveMenu.Children.Count > 0)
                menu.Add(moveMenu);

            return menu;
        }

        /// <summary>
        /// An iterator, so the hierarchy walk for "Move to .." runs each time the sequence is
        /// enumerated rather than when the property is read.
        /// </summary>
        private IEnumerable<MenuItemBase> ContextMenuItems
        {
            get
            {
                yield return new MenuItem("Configure", ConfigureMap);
                yield return new MenuItem("Layers", ConfigureLayers);
                yield return new MenuItemSeparator();

                var moveMenu = new MenuItem("Move to ..");
                CreateMenuRecursively(moveMenu, MapEntityHierarchyItems);
                if (moveMenu.Children.Count > 0)
                    yield return moveMenu;
            }
        }

        private StandardMenuItem CreateCopyToMenuItem(Projected2D mapProjected2D)
        {
            var copyMenu = new MenuItem("Copy to");
            if (!SecurityViewModel.HidePosition)
                copyMenu.Add(new MenuItem("Clipboard", () => CopyToClipboard(mapProjected2D)));
            foreach (var menuItem in AcceptCoordinatesExtensions.ToMenuItem(IoC.GetAll<IAcceptCoordinates>(), mapProjected2D))
                copyMenu.Add(menuItem);
            return copyMenu;
        }

        private IEnumerable<IResult> CopyToClipboard(Projected2D pointCoordinate)
        {
            yield return new Framework.Results.LambdaResult(c =>
            {
                pointCoordinate.ToClipboard();
            });
        }

        /// <summary>
        /// Returned as a coroutine result; the dialog opens when the menu system executes it, fixed
        /// in size and kept out of the taskbar.
        /// </summary>
        internal IEnumerable<IResult> ConfigureMap()
        {
            var attributes = new Dictionary<string, object>
            {
                { "ShowInTaskbar", false },
                { "ResizeMode", ResizeMode.NoResize },
                { "SizeToContent", SizeToContent.WidthAndHeight }
            };

            yield return Framework.Results.Show.Dialog(new ConfigureMapViewModel(this), null, attributes);
        }

        /// <summary>
        /// Unlike ConfigureMap, the popup opens as soon as this method is called; StaysOpen false
        /// lets it close when the user clicks elsewhere. The empty array gives the menu nothing
        /// further to run.
        /// </summary>
        internal IEnumerable<IResult> ConfigureLayers()
        {
            var windowManager = IoC.Get<IWindowManager>();
            var attributes = new Dictionary<string, object>
            {
                { "StaysOpen", false }
            };

            windowManager.ShowPopup(new ConfigureEntitiesViewModel(this), settings: attributes);
            return new IResult[0];
        }

        /// <summary>
        /// A null entity yields no result; otherwise MoveTo runs only when the result is executed.
        /// </summary>
        private IEnumerable<IResult> OnMoveTo(MapEntity entity)
        {
            if (entity != null)
            {
                yield return new Framework.Results.LambdaResult(c => MoveTo(entity));
            }
        }

        /// <summary>
        /// Raised by ClearDisplayCoordinate and UpdateDisplayCoordinate after DisplayCoordinate
        /// changes.
        /// </summary>
        public event EventHandler<EventArgs> DiplayCoordinateChanged;

        internal void ClearDisplayCoordinate()
        {
            DisplayCoordinate = Projected2D.Invalid;
            DiplayCoordinateChanged?.Invoke(this, System.EventArgs.Empty);
        }

        internal void UpdateDisplayCoordinate(Projected2D value)
        {
            DisplayCoordinate = value;
            DiplayCoordinateChanged?.Invoke(this, System.EventArgs.Empty);
        }
        public Projected2D DisplayCoordinate { get; private set; } = Projected2D.Invalid;

        /// <summary>
        /// Both coordinates must be valid. Fixed is set before recentring, so Follow or Center mode
        /// cannot pull the view back on the entity's next origin change.
        /// </summary>
        public void MoveTo(MapEntity mapEntity)
        {
            if (mapEntity.Origin.X.IsValid())
                if (mapEntity.Origin.Y.IsValid())
                {
                    IsFixed = true;
                    WindowCenter = mapEntity.Origin;
                }
        }

        /// <summary>
        /// Invalid coordinates are ignored; valid ones are projected into map space and the mode
        /// switches to Fixed as in the entity overload.
        /// </summary>
        public void MoveTo(Projected2D projected2D)
        {
            if (projected2D.IsValid)
            {
                IsFixed = true;
                WindowCenter = Projection.ProjectToMap(projected2D);
            }
        }

        /// <summary>
        /// Runs only when a new mouse event has arrived since the last tick, compared by reference.
        /// Before any mouse move both fields are null and nothing happens.
        /// </summary>
        private void OnUiUpdate(object sender, System.EventArgs e)
        {
            if (previousMouseMoveArgs != currentMouseMoveArgs)
            {
                UpdateDisplayCoordinates(currentMouseMoveArgs.GetPosition(Viewport));
                previousMouseMoveArgs = currentMouseMoveArgs;
            }
        }

        /// <summary>
        /// Left-button presses go to the active tools and middle-button presses to the pan tool. A
        /// right-button press opens the context menu and is marked handled so it goes no further.
        /// </summary>
        private void OnViewportMouseDown(object sender, MouseButtonEventArgs e)
        {
            switch (e.ChangedButton)
            {
                case MouseButton.Left:
                    Viewport.ToolsLayer.OnMouseDown(Viewport, e);
                    break;
                case MouseButton.Middle:
                    Viewport.ToolsLayer.PanTool.OnMouseDown(e);
                    break;
                case MouseButton.Right:
                    ShowContextMenu(e);
                    e.Handled = true;
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Saving is driven by the chosen extension: .dwg and .dxf go through the CAD writer, .png
        /// and .jpg are bitmap copies of the viewport at the export DPI, and any other extension
        /// writes nothing.
        /// </summary>
        public void SaveAs()
        {
            var dialog = new SaveFileDialog
            {
                DefaultExt = ".dwg",
                Filter = "AutoCAD Files (*.dwg,*.dxf)|*.dwg;*.dxf|Image Files (*.png,*.jpg)|*.png;*.jpg"
            };

            if (dialog.ShowDialog() != true)
                return;

            var fileName = dialog.FileName;
            // Lower-casing lets names such as MAP.PNG match the cases below.
            var extension = Path.GetExtension(fileName).ToLowerInvariant();
            switch (extension)
            {
                case ".dwg":
                case ".dxf":
                    SaveToCad(fileName); 
                    break;
                case ".png":
                    {
                        var bytes = viewport.CopyAsBitmap(GetMapExportDpi()).Encode(new PngBitmapEncoder());
                        File.WriteAllBytes(fileName, bytes);
                    }
                    break;
                case ".jpg":
                    {
                        var bytes = viewport.CopyAsBitmap(GetMapExportDpi()).Encode(new JpegBitmapEncoder());
                        File.WriteAllBytes(fileName, bytes);
                    }
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Reads the "Map:ExportDpi" setting and, when it is absent, first stores and persists 300
        /// so the key exists for later editing. Any failure, including a missing storage provider,
        /// returns 300.
        /// </summary>
        private double GetMapExportDpi()
        {
            try
            {
                var localStorageProvider = IoC.Get<ILocalStorageProvider>();
                if (!localStorageProvider.ApplicationLocalStorage.Exists("Map:ExportDpi"))
                {
                    localStorageProvider.ApplicationLocalStorage.Store("Map:ExportDpi", 300.0);
                    localStorageProvider.ApplicationLocalStorage.Persist();
                }
                return localStorageProvider.ApplicationLocalStorage.Get("Map:ExportDpi", 300.0);
            }
            catch
            {
                return 300.0;
            }
        }

        /// <summary>
        /// Does nothing without a registered writer factory. The writer is disposed by the using
        /// block even if writing fails.
        /// </summary>
        private void SaveToCad(string fileName)
        {
            var factory = IoC.Get<ICadWriterFactory>();
            if (factory == null)
                return;

            using (var writer = factory.CreateWriter(fileName))
            {
                // The first entity is a closed frame along the four corners of the visible window,
                // converted to real-world coordinates, with thickness 2. It is added before any
                // layer is created.
                var l = new PolylineEntity(
                    new List<PolylineNode>
                    {
                        Projection.MapToReal(viewport.WindowRect.TopLeft),
                        Projection.MapToReal(viewport.WindowRect.TopRight),
                        Projection.MapToReal(viewport.WindowRect.BottomRight),
                        Projection.MapToReal(viewport.WindowRect.BottomLeft)
                    }, true);
                l.Thickness = 2.0;
                PolylineEntity polylineEntity = l;
                writer.AddEntities(new[] { polylineEntity });

                foreach (var layer in Viewport.Layers)
                {
                    // Hidden layers are not exported.
                    if (layer.Visibility != Visibility.Visible)
                        continue;

                    foreach (var (layerName, entityColor, entities) in layer.RenderToCadEntities())
                    {
                        // Groups with no entities are skipped, so no empty CAD layers are created.
                        if (!entities.Any())
                            continue;

                        writer.AddLayer(layerName, entityColor);
                        writer.AddEntities(entities);
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors OnViewportMouseDown for release; right-button releases are ignored because the
        /// menu already opened on press.
        /// </summary>
        private void OnViewportMouseUp(object sender, MouseButtonEventArgs e)
        {
            switch (e.ChangedButton)
            {
                case MouseButton.Left:
                    Viewport.ToolsLayer.OnMouseUp(Viewport, e);
                    break;
                case MouseButton.Middle:
                    Viewport.ToolsLayer.PanTool.OnMouseUp(e);
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Drags go to the tools or the pan tool. The args are only remembered here, and the
        /// coordinate readout is updated on the next timer tick.
        /// </summary>
        private void OnViewportMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                Viewport.ToolsLayer.OnMouseMove(Viewport, e);

            if (e.MiddleButton == MouseButtonState.Pressed)
                Viewport.ToolsLayer.PanTool.OnMouseMove(e);

            currentMouseMoveArgs = e;
        }

        /// <summary>
        /// Geographic grid types format as geographic coordinates; every other type, including
        /// None, formats the projected values.
        /// </summary>
        public string FormatMapDisplayCoordinate(Projected2D projected2D, string separator = "")
        {
            switch (GridDisplayType)
            {
                case MapGridDisplayType.Geographic:
                case MapGridDisplayType.GeographicTick:
                    {
                        var geo = projected2D.ToGeographic2D();
                        return geo.ToFormattedString(separator);
                    }
                default:
                    {
                        return projected2D.ToFormattedString(separator);
                    }
            }
        }

        /// <summary>
        /// Projected grids give Grid and geographic grids give Geographic. With no grid, or an
        /// unknown type, the user's default coordinate entry format decides, and any format other
        /// than Grid gives Geographic.
        /// </summary>
        public MapCoordinateDisplayType CoordinateDisplayType
        {
            get
            {
                switch (GridDisplayType)
                {
                    case MapGridDisplayType.Projected:
                    case MapGridDisplayType.ProjectedTick:
                        return MapCoordinateDisplayType.Grid;
                    case MapGridDisplayType.Geographic:
                    case MapGridDisplayType.GeographicTick:
                        return MapCoordinateDisplayType.Geographic;
                    case MapGridDisplayType.None:
                    default:
                        switch (CoordinatePreferences.DefaultCoordinateEntryFormat)
                        {
                            case CoordinateEntryFormat.Grid:
                                return MapCoordinateDisplayType.Grid;
                            case CoordinateEntryFormat.Geographic:
                            default:
                                return MapCoordinateDisplayType.Geographic;
                        }
                }
            }
        }

        /// <summary>
        /// Nothing happens without a MapView. The pointer position goes through ScreenToWorld and
        /// MapToReal, then is formatted as geographic or projected text to match the grid type.
        /// </summary>
        private void UpdateDisplayCoordinates(Point mouse)
        {
            if (MapView == null)
                return;

            var coordinates = Projection.MapToReal(Viewport.Map.ScreenToWorld(mouse));

            string destCrdText;
            switch (GridDisplayType)
            {
                case MapGridDisplayType.Geographic:
                case MapGridDisplayType.GeographicTick:
                    destCrdText = coordinates.ToProjected2D().ToGeographic2D().ToFormattedString(" ");
                    break;
                default:
                    destCrdText = coordinates.ToProjected2D().ToFormattedString(" ");
                    break;
            }
            MapView.SetCoordinateText(destCrdText);

            // Station text is produced only while guidance is on. With no route or no tracking
            // result it stays empty, which clears the station display.
            if (UseGuidanceRoute)
            {
                string displayText = string.Empty;
                if (UseGuidanceRoute && GuidanceRoute != null)
                {
                    SegmentTrackingData trackingData = Tracker?.ProjectToRoute(coordinates.ToProjected2D());
                    if (trackingData != null)
                    {
                        // Geographic display with true tracking data shows the true station and
                        // offset, tagged (T). Otherwise the scaled station is used when present,
                        // else the plain station, both tagged (G).
                        if (CoordinateDisplayType == MapCoordinateDisplayType.Geographic && trackingData.TrueTrackingData != null)
                        {
                            displayText += Common.Units.Station.Format(trackingData.TrueTrackingData.Station) + " DCC " + trackingData.TrueTrackingData.OffSegmentDistance.ToDistanceString() + " (T)";
                        }
                        else
                        {
                            if (trackingData.ScaledTrackingData != null)
                            {
                                displayText += Common.Units.Station.Format(trackingData.ScaledTrackingData.Station) + " DCC " + trackingData.OffSegmentDistance.ToDistanceString() + " (G)";
                            }
                            else
                            {
                                displayText += Common.Units.Station.Format(trackingData.Station) + " DCC " + trackingData.OffSegmentDistance.ToDistanceString() + " (G)";
                            }
                        }
                    }
                }
                MapView.SetStationText(displayText);
            }
        }

        /// <summary>
        /// Coordinate text is shown and the throttling timer starts; station text is shown only
        /// when guidance is on.
        /// </summary>
        private void OnViewportMouseEnter(object sender, MouseEventArgs e)
        {
            MapView.ShowCoordinateText(true);
            uiUpdateTimer.Start();
            if (useGuidanceRoute)
            {
                MapView.ShowStationText(true);
            }
        }

        /// <summary>
        /// Both readouts are hidden and the timer stops, so OnUiUpdate no longer runs while the
        /// pointer is outside.
        /// </summary>
        private void OnViewportMouseLeave(object sender, MouseEventArgs e)
        {
            MapView.ShowCoordinateText(false);
            MapView.ShowStationText(false);
            uiUpdateTimer.Stop();
        }

        private void OnViewportMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // MouseWheel = "Fixed Zoom into Mouse Position"
            var m = e.GetPosition(this.Viewport);
            var p = this.ScreenToWorld(m);
            var c1 = this.WindowCenter;

            // SCALE/ZOOM
            WindowZoom += e.Delta / 120.0;
            var newP = ScreenToWorld(m);

            // The world point under the cursor is taken before and after the zoom. Shifting the
            // centre by their difference puts the same point back under the cursor. One notch of
            // 120 adds one zoom step, multiplying the scale by 1.1.
            var offset = p - newP;
            WindowCenter = new Point(c1.X + offset.X, c1.Y + offset.Y);
        }

        /// <summary>
        /// Tools get the key first and can consume it. Arrow keys and W, A, S, D pan by 10% of the
        /// view, Page Up and numpad + zoom in, Page Down and numpad − zoom out. Home and End, like
        /// all other keys, stay unhandled.
        /// </summary>
        private void OnViewportPreviewKeyDown(object sender, KeyEventArgs e)
        {
            Viewport.ToolsLayer.OnPreviewKeyDown(Viewport, e);
            if (e.Handled)
                return;

            switch (e.Key)
            {
                case Key.Up:
                case Key.W:
                    WindowPanNorth();
                    e.Handled = true;
                    break;
                case Key.Down:
                case Key.S:
                    WindowPanSouth();
                    e.Handled = true;
                    break;
                case Key.Left:
                case Key.A:
                    WindowPanWest();
                    e.Handled = true;
                    break;
                case Key.Right:
                case Key.D:
                    WindowPanEast();
                    e.Handled = true;
                    break;
                case Key.Prior:
                case Key.Add:
                    ZoomIn();
                    e.Handled = true;
                    break;
                case Key.Next:
                case Key.Subtract:
                    ZoomOut();
                    e.Handled = true;
                    break;
                case Key.Home:
                case Key.End:
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Restores Follow only when it was the option before the last change, the primary tracked
        /// item is inside the window, and the secondary item is either absent or also inside.
        /// </summary>
        internal void CheckIsFollowReset()
        {
            if (PreviousCenteringOption == CenteringOption.Follow && PrimaryTrackingTurnedOnAndInView() && SecondaryTrackingTurnedOffOrInView())
                IsFollow = true;
        }

        /// <summary>
        /// A missing or None primary item counts as not in view.
        /// </summary>
        private bool PrimaryTrackingTurnedOnAndInView()
        {
            if (TrackItem != null && TrackItem != MapEntity.None)
                return WindowRect.Contains(TrackItem.Origin);
            return false;
        }

        /// <summary>
        /// A missing or None secondary item counts as in view, so it never blocks the Follow reset.
        /// </summary>
        private bool SecondaryTrackingTurnedOffOrInView()
        {
            if (SecondaryTrackItem == null || SecondaryTrackItem == MapEntity.None)
                return true;

            return WindowRect.Contains(SecondaryTrackItem.Origin);
        }

        /// <summary>
        /// MapChanged is a public delegate field rather than an event, so outside code can also
        /// assign or invoke it directly.
        /// </summary>
        internal void OnMapChanged(EventArgs e)
        {
            MapChanged?.Invoke(this, e);
        }
        public EventHandler<EventArgs> MapChanged;

        /// <summary>
        /// Shared by both tracked items and by the option and item setters; every origin change
        /// reruns the full centering logic.
        /// </summary>
        private void OnTrackItemOriginChanged(object sender, EventArgs e)
        {
            UpdateEntityFollow();
        }

        /// <summary>
        /// Two valid points give their bounding box, one valid point gives a zero-sized rectangle
        /// at it, and if only p2 is left it is used whether valid or not; UpdateEntityFollow
        /// returns before calling this when both are invalid.
        /// </summary>
        private static Rect CreateRect(Point p1, Point p2)
        {
            if (p1.IsValid() && p2.IsValid())
                return new Rect(p1, p2);

            if (p1.IsValid())
                return new Rect(p1, p1);

            return new Rect(p2, p2);
        }

        /// <summary>
        /// 0 or 1 flag set through Interlocked in InvokeChange, so a view change requested while
        /// another is running is dropped rather than queued.
        /// </summary>
        private int windowCenterChangeInProgress;
        private bool useGuidanceRoute;
        private IGuidanceRoute guidanceRoute;
        private RouteTracker tracker;

        /// <summary>
        /// Runs only when a window rectangle exists and the option is Follow or Center; an item at
        /// exactly (0,0) counts as having no position.
        /// </summary>
        private void UpdateEntityFollow()
        {
            if (WindowRect.IsEmpty)
                return;

            if (CenteringOption == CenteringOption.Fixed)
                return;

            Point p1 = this.trackItem?.Origin ?? new Point(double.NaN, double.NaN);

            if (p1.X == 0 && p1.Y == 0)
                p1 = new Point(double.NaN, double.NaN);

            Point p2 = this.secondaryTrackItem?.Origin ?? new Point(double.NaN, double.NaN);

            if (p2.X == 0 && p2.Y == 0)
                p2 = new Point(double.NaN, double.NaN);

            if (!p1.IsValid() && !p2.IsValid())
                return;
            switch (CenteringOption)
            {
                case CenteringOption.Follow:
                    {
                        Rect targetRect = CreateRect(p1, p2);

                        var bounds = WindowRect;
                        // Follow tolerates movement inside the central area: a 1000×500 window is
                        // shrunk by 200 and 100 on every side to a 600×300 box, and nothing moves
                        // while the targets stay inside it.
                        bounds.Inflate(-(bounds.Width * 0.2), -(bounds.Height * 0.2));

                        if (bounds.Contains(targetRect))
                            break;

                        // A zero-height target (one point, or two at the same Y) cannot set a
                        // zoom, so the view only recentres on it.
                        if (targetRect.Height == 0)
                        {
                            InvokeChange(() => WindowCenter = targetRect.GetCenter());
                            break;
                        }

                        // A 10% margin on each side keeps the targets off the edges; a 100×40
                        // target becomes 120×48 before ZoomWindow fits the view to it.
                        targetRect.Inflate(targetRect.Width * 0.1, targetRect.Height * 0.1);
                        InvokeChange(() => ZoomWindow(targetRect));
                        break;
                    }
                case CenteringOption.Center:
                    {
                        // Center mode recentres on the target every time, at the current zoom,
                        // using the midpoint when both items are present.
                        Rect targetRect = CreateRect(p1, p2);
                        InvokeChange(() => WindowCenter = targetRect.GetCenter());
                        break;
                    }
                default: break;
            }
        }

        /// <summary>
        /// If another change holds the flag, this action is dropped. Otherwise it is run through
        /// the application dispatcher at Background priority, exceptions are swallowed, and the
        /// flag is always cleared in finally.
        /// </summary>
        private void InvokeChange(Action action)
        {
            if (Interlocked.CompareExchange(ref windowCenterChangeInProgress, 1, 0) != 0)
                return;

            try
            {
                Application.Current.Dispatcher.InvokeIfRequired(action.Invoke, DispatcherPriority.Background);
            }
            catch
            {
            }
            finally
            {
                Interlocked.Exchange(ref windowCenterChangeInProgress, 0);
            }
        }

        /// <summary>
        /// Hit-testing is done by the viewport; both context menu paths use these overloads to find
        /// the visuals under the pointer or touch.
        /// </summary>
        public IEnumerable<Visual> GetVisual(MouseButtonEventArgs e)
        {
            return viewport.GetVisual(e);
        }

        public IEnumerable<Visual> GetVisual(TouchEventArgs e)
        {
            return viewport.GetVisual(e);
        }

        public string ConfigFilePath { get; set; }

        /// <summary>
        /// Saving is skipped when the path is blank or its directory does not exist; failures are
        /// only traced.
        /// </summary>
        public void SaveConfig()
        {
            if (string.IsNullOrWhiteSpace(ConfigFilePath))
                return;

            // Check to verify a file path is valid by checking if the directory for the file exists.
            if (!Directory.Exists(new FileInfo(ConfigFilePath).Directory.FullName))
                return;

            try
            {
                // The new file is written beside the old one and then replaces it, so if
                // serialization fails the old config file remains.
                XDocument xml = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), new XComment("dorneTia Map"));
                xml.Add(ToXElement("Config"));
                xml.Save(ConfigFilePath + ".tmp");
                if (File.Exists(ConfigFilePath)) File.Replace(ConfigFilePath + ".tmp", ConfigFilePath, null); else File.Move(ConfigFilePath + ".tmp", ConfigFilePath);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine($"Failed to save map: {e.Message}");
            }
        }

        /// <summary>
        /// Missing files are ignored. The root element must be named Config, and any parse or apply
        /// error is traced, leaving whatever settings were applied before the failure.
        /// </summary>
        public void LoadConfig()
        {
            if (!File.Exists(ConfigFilePath))
                return;

            try
            {
                XDocument document = XDocument.Load(ConfigFilePath);

                var xElement = document.Element("Config");
                if (xElement != null)
                    FromXElement(xElement);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine($"Failed to load Map configuration file: {e.Message}");
            }
        }

        /// <summary>
        /// Any exception is traced and the element built so far is returned, which is null if
        /// creating the root failed.
        /// </summary>
        internal XElement ToXElement(XName name)
        {
            XElement map = null;

            try
            {
                map = new XElement(name,
                    new XAttribute("Id", Id));

                // Centre and zoom are written only together and only for a valid centre, so
                // FromXElement keeps its current values when they are absent.
                if (WindowCenter.IsValid())
                {
                    map.Add(
                        new XElement("WindowCenter",
                            new XAttribute("X", WindowCenter.X),
                            new XAttribute("Y", WindowCenter.Y)),
                        new XElement("WindowZoom", WindowZoom)
                        );
                }

                var centering = new XElement("Centering",
                    new XAttribute("Option", CenteringOption));
                // Tracked items are saved by their UniqueName id, which OnLoaded later matches
                // against the entity hierarchy.
                if (TrackItem?.UniqueName != null)
                    centering.Add(new XElement("TrackItem", TrackItem.UniqueName.Id));
                if (SecondaryTrackItem?.UniqueName != null)
                    centering.Add(new XElement("SecondaryTrackItem", SecondaryTrackItem.UniqueName.Id));

                map.Add(new XElement("UseGuidanceRoute", UseGuidanceRoute));
                map.Add(new XElement("GuidanceRouteId", GuidanceRoute?.Id ?? Guid.Empty));
                map.Add(centering);
                map.Add(new XElement("DisplayScaleBar", DisplayScaleBar));
                map.Add(new XElement("DisplayNorthArrow", DisplayNorthArrow));
                map.Add(Viewport.ToXElement("Viewport"));
                map.Add(new XElement("RotationOption", RotationOption));
                map.Add(FixedRotation.ToXElement("FixedRotation"));
                map.Add(RotationTolerance.ToXElement("RotationTolerance"));
                map.Add(new XElement("RotationHeadingDataSourceId", RotationHeadingDataSourceId));
                map.Add(Viewport.Layers.ToXElement("MapLayers"));
                map.Add(new XElement("RulerUnitOptions",
                    new XElement("RulerUnitDisplayOption", this.RulerUnitDisplayOption),
                    RulerDynamicThreshold.ToXElement("RulerThreshold"),
                    new XElement("RulerCustomUnit", RulerCustomUnit)));
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine($"Failed to serialize Map configuration: {e.Message}");
            }

            return map;
        }

        /// <summary>
        /// A missing Id attribute makes the Guid conversion throw, and LoadConfig's catch then
        /// skips everything after it. Other missing elements keep the current values through the ??
        /// and default-value fallbacks.
        /// </summary>
        internal void FromXElement(XElement xElement)
        {
            if (xElement == null)
                return;
            Id = (Guid)xElement.Attribute("Id");

            var windowCenter = xElement.Element("WindowCenter");
            if (windowCenter != null)
            {
                var x = (double)windowCenter.Attribute("X");
                var y = (double)windowCenter.Attribute("Y");
                // The field is written directly, without recomputing the view. The WindowZoom
                // assignment below then rebuilds the rectangle around this centre when the zoom
                // changes.
                this.windowCenter = new Point(x, y);
            }

            WindowZoom = (double?)xElement.Element("WindowZoom") ?? WindowZoom;

            var centering = xElement.Element("Centering");
            if (centering != null)
            {
                // Only the ids of the tracked items are kept here; OnLoaded turns them into
                // entities.
                CenteringOption = centering.GetAttributeValue("Option", CenteringOption);
                trackItemId = (Guid?)centering.Element("TrackItem");
                secondaryTrackItemId = (Guid?)centering.Element("SecondaryTrackItem");
            }

            DisplayScaleBar = (bool?)xElement.Element("DisplayScaleBar") ?? DisplayScaleBar;
            DisplayNorthArrow = (bool?)xElement.Element("DisplayNorthArrow") ?? DisplayNorthArrow;
            viewport.FromXElement(xElement.Element("Viewport"));
            // Kept so FindXElementForMapLayer can give each layer its saved settings.
            MapLayersXElement = xElement.Element("MapLayers");
            // Both UseGuidanceRoute and GuidanceRoute reset the cached tracker, so the next
            // station query rebuilds it from the restored route.
            UseGuidanceRoute = (bool?)xElement.Element("UseGuidanceRoute") ?? false;
            var guidanceRouteId = (Guid?)xElement.Element("GuidanceRouteId") ?? Guid.Empty;
            // An id with no matching route leaves GuidanceRoute null, which turns station text
            // off.
            if (guidanceRouteId != Guid.Empty)
                GuidanceRoute = IoC.Get<IGuidanceObjectService>().AllItems.OfType<IGuidanceRoute>().FirstOrDefault(s => s.Id == guidanceRouteId);
            // Set before FixedRotation, so the saved fixed angle is applied through the
            // FixedRotation setter.
            RotationOption = xElement.GetElementValue("RotationOption", RotationOption);
            FixedRotation = (Angle?)xElement.Element("FixedRotation") ?? FixedRotation;
            RotationTolerance = (Angle?)xElement.Element("RotationTolerance") ?? RotationTolerance;
            RotationHeadingDataSourceId = (Guid?)xElement.Element("RotationHeadingDataSourceId") ?? RotationHeadingDataSourceId;

            var rulerOptionsXml = xElement.Element("RulerUnitOptions");
            if (rulerOptionsXml != null)
            {
                this.RulerUnitDisplayOption = rulerOptionsXml.GetElementValue("RulerUnitDisplayOption", this.RulerUnitDisplayOption);
                // The Length constructor takes the current threshold as the fallback for a missing
                // or unreadable element.
                RulerDynamicThreshold = new Length(rulerOptionsXml.Element("RulerThreshold"), RulerDynamicThreshold);
                RulerCustomUnit = rulerOptionsXml.GetElementValue("RulerCustomUnit", RulerCustomUnit);
            }
        }

        /// <summary>
        /// Track items saved by id are resolved against the current hierarchy, searching nodes at
        /// every depth. Ids with no match leave the item unchanged.
        /// </summary>
        public void OnLoaded()
        {
            if (trackItemId != null || secondaryTrackItemId != null)
            {
                var allItems = MapEntityHierarchyItems.Map(p => true, n => n.Children);

                if (trackItemId != null)
                {
                    var item = allItems.FirstOrDefault(i => (i.Id != null && i.Id.Value == trackItemId.Value));
                    if (item != null)
                        TrackItem = item.MapEntity;
                }

                if (secondaryTrackItemId != null)
                {
                    var item = allItems.FirstOrDefault(i => (i.Id != null && i.Id.Value == secondaryTrackItemId.Value));
                    if (item != null)
                        SecondaryTrackItem = item.MapEntity;
                }
            }

            UpdateDpi(); // Ask for DPI value after being added to UI thread.
        }


        private ContextMenu contextMenu;
        public XElement MapLayersXElement { get; internal set; }

        /// <summary>
        /// Returns the first MapLayer element whose Id attribute equals the given id, or null when
        /// none matches or no layer XML was loaded.
        /// </summary>
        public XElement FindXElementForMapLayer(Guid mapLayerId)
        {
            var mapLayersXElement = MapLayersXElement;
            if (mapLayersXElement == null)
                return null;
            return mapLayersXElement.Elements("MapLayer")
                .FirstOrDefault(i => (Guid?)i.Attribute("Id") == mapLayerId);
        }

        public IEnumerable<XElement> MapLayerXElements { get; internal set; }

        /// <summary>
        /// OnViewportMouseMove sets the current args and OnUiUpdate copies them to previous;
        /// comparing the two references tells the timer whether the pointer moved.
        /// </summary>
        private MouseEventArgs currentMouseMoveArgs;
        private MouseEventArgs previousMouseMoveArgs;

        /// <summary>
        /// Any assignment drops the cached tracker, even one that repeats the current value.
        /// </summary>
        public bool UseGuidanceRoute
        {
            get
            {
                return useGuidanceRoute;
            }
            set
            {
                useGuidanceRoute = value;
                tracker = null;
            }
        }

        public IGuidanceRoute GuidanceRoute
        {
            get
            {
                return guidanceRoute;
            }
            set
            {
                guidanceRoute = value;
                tracker = null;
            }
        }

        /// <summary>
        /// Built lazily from the route's segments, and only while guidance is on and a route is
        /// set; otherwise null, which UpdateDisplayCoordinates treats as no tracking data.
        /// </summary>
        private RouteTracker Tracker
        {
            get
            {
                if (tracker == null && GuidanceRoute != null && UseGuidanceRoute)
                    tracker = new RouteTracker(GuidanceRoute.Segments);
                return tracker;
            }
        }

        /// <summary>
        /// The CRS the current map coordinates belong to; OnWorkingGeodeticsChanged reads it as the
        /// old CRS before replacing it.
        /// </summary>
        private IProjectedCrs projectedCrs;

        /// <summary>
        /// When the working CRS changes, the same ground point is kept at the centre. It goes from
        /// map to real coordinates, from the old grid to geographic and the working datum, then to
        /// the new grid and back to map space. If this throws, the centre stays as it was. The
        /// projection is notified every time, even when the CRS is unchanged.
        /// </summary>
        private void OnWorkingGeodeticsChanged(object sender, Common.Events.EventArgs<IProjectedCrs> e)
        {
            if (e.Value != projectedCrs)
            {
                if (projectedCrs != null)
                {
                    try
                    {
                        var c = Projection.MapToReal(WindowCenter);
                        var grid = new Projected2D(Length.FromProjected2D(c.X), Length.FromProjected2D(c.Y));
                        var geo = projectedCrs.ToWorking((projectedCrs.GridToGeo(grid)));
                        var gridNow = e.Value.GeoToGrid(geo);
                        WindowCenter = Projection.RealToMap(gridNow.ToPoint());
                    }
                    catch { }
                }
                projectedCrs = e.Value;
                if (projectedCrs != null)
                    ProjectedCrsCode = projectedCrs.CrsCode;
            }
            projection.NotifyChanged(ProjectedCrsCode);
        }

        public event EventHandler<EventArgs> CenteringOptionChanged;
        /// <summary>
        /// Handler exceptions are swallowed so a failing subscriber cannot break the setter that
        /// raised the event. As with any multicast delegate, handlers after a throwing one are not
        /// called.
        /// </summary>
        public void NotifyCenteringOptionChanged()
        {
            var eventHandler = CenteringOptionChanged;
            if (eventHandler != null)
            {
                try
                {
                    eventHandler(this, EventArgs.Empty);
                }
                catch { }
            }
        }
        public event EventHandler<EventArgs> BackgroundColorChanged;
        /// <summary>
        /// Same pattern as NotifyCenteringOptionChanged, raised after ViewportBackground or
        /// SetBackgroundTransparent changes the brush.
        /// </summary>
        public void NotifyBackgroundColorChanged()
        {
            var eventHandler = BackgroundColorChanged;
            if (eventHandler != null)
            {
                try
                {
                    eventHandler(this, EventArgs.Empty);
                }
                catch { }
            }
        }

        /// <summary>
        /// Raised by the WindowRect setter only when a rectangle is actually applied to the
        /// projection and viewport.
        /// </summary>
        public event EventHandler<EventArgs> ViewportRectChanged;

        /// <summary>
        /// Releases in roughly the reverse order of the constructor; the map should not be used
        /// afterwards, because the timer and observer are stopped.
        /// </summary>
        public void Dispose()
        {
            Geodesy.WorkingGeodeticsChanged -= OnWorkingGeodeticsChanged;
            uiUpdateTimer.Stop();
            uiUpdateTimer.Tick -= OnUiUpdate;
            Viewport?.Cleanup();
            mapRotationObserver.Dispose();
        }
    }
}
