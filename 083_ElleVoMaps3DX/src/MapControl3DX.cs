/*
 * Provides a WPF 3D map viewport on Helix Toolkit SharpDX that keeps real-world content under a
 * floating origin-and-scale transform, so camera-space coordinates stay small near the camera.
 * Each camera change on the UI thread records the camera position and frustum in real-world terms,
 * resizes the near and far planes, and pushes level-of-detail updates to child controls. A
 * background thread polls every 0.1 s. It runs background data processing for level-of-detail
 * controls whenever a new frustum was recorded. Once the camera has been idle and has drifted from
 * the origin or the desired look length, it rebases origin and scale on the dispatcher. Map
 * settings are read from and written back to local storage under prefixed keys.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Framework.LocalStorage;
using ElleVo.Maps3DX.Core;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3DX.Models;
using ElleVo.Maps3DX.Other3DControls;
using ElleVo.Maps3DX.Terrains;
using HelixToolkit.Wpf;
using HelixToolkit.Wpf.SharpDX;
using CameraController = HelixToolkit.Wpf.SharpDX.CameraController;
using PerspectiveCamera = HelixToolkit.Wpf.SharpDX.PerspectiveCamera;
using ViewportCommands = HelixToolkit.Wpf.SharpDX.ViewportCommands;

namespace ElleVo.Maps3DX
{
    /// <summary>
    /// Viewport whose RealWorldContent children are placed through RealWorldToCameraTransform,
    /// while the camera works in the rebased camera space.
    /// </summary>
    public class MapControl3DX : Viewport3DX
    {
        /// <summary>
        /// After a rebase the camera look direction is rescaled to this length, and the scale is
        /// this divided by the real-world look length; for example, a real-world look length of 50
        /// gives scale 20.
        /// </summary>
        private const double DesiredLookDirectionDistance = 1000.0;
        /// <summary>
        /// The worker rebases only when the camera is at least this far from the camera-space
        /// origin or, per the next constant, when the look length is outside 500..1500.
        /// </summary>
        private const double CameraMoveDistanceToTriggerFloatingUpdate = 500.0;
        private const double LookDirectionDistanceChangeToTriggerFloatingUpdate = 500.0;
        /// <summary>
        /// Near plane is 0.05 and far plane 200 times the look length; at length 1000 that gives 50
        /// and 200000, the values set right after a rebase.
        /// </summary>
        private const double NearPlaneDistanceFactor = 0.05;
        private const double FarPlaneDistanceFactor = 200;

        /// <summary>
        /// Serves both as the worker's sleep interval and as the quiet period after the last camera
        /// change before a rebase is allowed.
        /// </summary>
        private static readonly TimeSpan FloatingOriginAndScaleAdjustmentWaitTimeAfterCameraChange = TimeSpan.FromSeconds(0.1);
        private bool isDisposed;

        private readonly CameraController cameraController;
        private readonly PerspectiveCamera perspectiveCamera;

        private bool isUpdatingCamera;
        private DateTime lastCameraChangeTime;

        private Point3D lastCameraPosition;
        private Vector3D lastCameraLookDirection;
        private Point3D lastCameraPositionRealWorld;
        /// <summary>
        /// A new Frustum instance is stored on every recorded camera change; the worker compares it
        /// by reference with the next field to detect new views, and setting that field to null
        /// forces another pass.
        /// </summary>
        private Frustum lastFrustumRealWorld;
        private Frustum lastBackgroundThreadUpdateRealWorldFrustum;

        private readonly SeaSurfaceControl seaSurface;

        public MapControl3DX()
        {
            // Reads the base class's non-public CameraController property by reflection so that
            // animations can be stopped before the camera is moved; First throws if no such
            // property exists.
            cameraController = (CameraController) typeof(Viewport3DX)
                               .GetProperties(BindingFlags.Instance | BindingFlags.NonPublic)
                               .First(p => p.Name == "CameraController")
                               .GetValue(this);

            MSAA = MSAALevel.Two;
            EnableSwapChainRendering = false; // zooming does not work well when enabled
            BackgroundColor = Colors.Black;
            IsShadowMappingEnabled = true;

            EnableD2DRendering = true;
            ShowFrameRate = false;
            ShowFrameDetails = false;
            ShowTriangleCountInfo = false;

            ShowCoordinateSystem = true;

            ShowViewCube = true;
            IsViewCubeEdgeClicksEnabled = true;
            IsViewCubeMoverEnabled = true;
            ViewCubeVerticalPosition = -0.9;
            ViewCubeHorizontalPosition = 0;

            // Default gestures are off, leaving only the three bindings: double left click sets
            // the target, right drag pans and left drag rotates.
            UseDefaultGestures = false;
            InputBindings.Add(new MouseBinding(ViewportCommands.SetTarget, new MouseGesture(MouseAction.LeftDoubleClick)));
            InputBindings.Add(new MouseBinding(ViewportCommands.Pan, new MouseGesture(MouseAction.RightClick)));
            InputBindings.Add(new MouseBinding(ViewportCommands.Rotate, new MouseGesture(MouseAction.LeftClick)));

            EffectsManager = new DefaultEffectsManager();
            // Real-world models live in this group, and its Children collection is
            // RealWorldContent, whose changes drive the level-of-detail and sea surface refreshes.
            GroupModel3D realWorldGroupModel = new GroupModel3D();
            Items.Add(realWorldGroupModel);
            RealWorldContent = realWorldGroupModel.Children;

            // Z is treated as the up axis.
            ModelUpDirection = new Vector3D(0, 0, 1);

            // These initial plane distances hold only until the first recorded camera change
            // recomputes them from the look length.
            perspectiveCamera = new PerspectiveCamera
                                {
                                                NearPlaneDistance = 1,
                                                FarPlaneDistance = 100000000
                                };
            perspectiveCamera.Changed += CameraOnChanged;
            Camera = perspectiveCamera;

            RealWorldContent.CollectionChanged += RealWorldContentCollectionChanged;

            // The worker runs until isDisposed is set; as a background thread it does not keep the
            // process alive.
            new Thread(LodUpdatesAndFloatingAdjustmentsBackgroundWorker) {IsBackground = true}.Start();

            ViewModel = new MapControlModel(this, IoC.Get<IColorMapBrushProvider>());

            Items.Add(new DirectionalLight3D
                      {
                                      Color = Colors.White,
                                      Direction = new Vector3D(0, 50, -15)
                      });
            Items.Add(new DirectionalLight3D
                      {
                                      Color = Colors.White,
                                      Direction = new Vector3D(0, 50, -15)
                      });

            // The fixed Guids identify the environment group and its sky and sea layers; the sky
            // cube texture is loaded from SkyCube.dds beside the executing assembly.
            EnvironmentLayer = ViewModel.Layers.AddChildGroupLayer(new Guid("41D4930B-F65A-41BD-9174-C74415829AA0"), "Environment");

            TextureModel envMap = TextureModel.Create(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "SkyCube.dds"));
            DataLayer skyLayer = EnvironmentLayer.AddChildDataLayer(new Guid("4839B5F9-F76F-4172-A227-886989B2583E"), "Sky", new EnvironmentMap3D {Texture = envMap});
            ViewModel.ConfigureLayer(skyLayer);

            // Kept in a field so terrain changes and colour changes can rebuild the surface.
            seaSurface = new SeaSurfaceControl(this);
            DataLayer seaSurfaceLayer = EnvironmentLayer.AddChildDataLayer(new Guid("332D7742-F8CC-4D30-9DD3-5396580DFACB"), "Sea Surface", seaSurface);
            ViewModel.ConfigureLayer(seaSurfaceLayer);

            LoadLocalStorageMapSettings();
        }

        /// <summary>
        /// Saves straight after loading so each setting is written back with its current or default
        /// value; any exception only writes a trace line, so construction continues.
        /// </summary>
        private void LoadLocalStorageMapSettings()
        {
            try
            {
                LocalStorage localStorage = IoC.Get<ILocalStorageProvider>().ApplicationLocalStorage;
                if (localStorage != null)
                {
                    Load(localStorage);
                    Save(localStorage);
                }
            }
            catch (Exception)
            {
                Trace.WriteLine("Error loading local storage map settings.");
            }
        }

        public void Load(LocalStorage localStorage)
        {
            localStorage.Load();
            // The current static values act as defaults, so missing or unreadable keys leave them
            // unchanged; the colour round-trips through its string form.
            Maps3DXUtilities.SelectionIndicatorColor = localStorage.ReadValue("SelectedColor", Maps3DXUtilities.SelectionIndicatorColor.ToColorString()).FromColorString();
            Maps3DXUtilities.ModelLevelErrorFactor = localStorage.ReadValue("ModelErrorMultiplier", Maps3DXUtilities.ModelLevelErrorFactor);
        }

        /// <summary>
        /// A null storage is ignored, and any exception while storing or persisting is swallowed.
        /// </summary>
        public void Save(LocalStorage localStorage)
        {
            if (localStorage == null) return;

            try
            {
                localStorage.StoreValue("SelectedColor", Maps3DXUtilities.SelectionIndicatorColor.ToColorString());
                localStorage.StoreValue("ModelErrorMultiplier", Maps3DXUtilities.ModelLevelErrorFactor);
                localStorage.Persist();
            }
            catch
            {
            }
        }

        public MapControlModel ViewModel { get; }

        private bool enableLodUpdates = true;

        /// <summary>
        /// Changing the value triggers an immediate refresh, which returns at once when updates
        /// have just been turned off.
        /// </summary>
        public bool EnableLodUpdates
        {
            get => enableLodUpdates;
            set
            {
                if (enableLodUpdates == value) return;
                enableLodUpdates = value;
                UpdateChildrenLod();
            }
        }

        internal ObservableElement3DCollection RealWorldContent { get; }

        /// <summary>
        /// Maps a real-world point p to (p - origin) * scale; its Inverse maps camera-space points
        /// back to real-world ones.
        /// </summary>
        public Transform3D RealWorldToCameraTransform { get; private set; } = Transform3D.Identity;

        private Point3D realWorldContentOrigin = new Point3D(0, 0, 0);
        private double realWorldContentScale = 1.0;

        public Point3D RealWorldContentOrigin => realWorldContentOrigin;

        public double RealWorldContentScale => realWorldContentScale;

        public GroupLayer EnvironmentLayer { get; }

        /// <summary>
        /// Clearing the marker makes the worker rerun background processing on its next pass even
        /// though the frustum has not changed.
        /// </summary>
        internal void SetLodControlsBackgroundUpdateNeeded()
        {
            lastBackgroundThreadUpdateRealWorldFrustum = null;
        }

        /// <summary>
        /// Rebases so the camera sits at the camera-space origin with a look length of 1000. For
        /// example, a camera-space look length of 3000 at scale 2 is 1500 in real-world terms,
        /// giving a new scale of 1000/1500 ≈ 0.667. The new origin is the camera's real-world
        /// position, and non-finite or near-zero lengths and scales abort the rebase.
        /// </summary>
        private void SetRealWorldOriginAndScale()
        {
            double lookDirectionRealWorldLength = Camera.LookDirection.ToVector3().Length() / realWorldContentScale;

            double scale = DesiredLookDirectionDistance / lookDirectionRealWorldLength;

            if (!lookDirectionRealWorldLength.IsValid()
                || lookDirectionRealWorldLength < 1e-10
                || !scale.IsValid()
                || scale < 1e-10) return;

            Point3D newFloatingOrigin = RealWorldToCameraTransform.Inverse.Transform(Camera.Position);
            if (realWorldContentOrigin == newFloatingOrigin && realWorldContentScale == scale) return;

            Transform3DGroup transform = new Transform3DGroup();
            transform.Children.Add(new TranslateTransform3D(-newFloatingOrigin.ToVector3().ToVector3D()));
            transform.Children.Add(new ScaleTransform3D(scale, scale, scale));

            // Gives up if the composed transform is not finite or cannot be inverted, leaving the
            // previous transform in place.
            if (double.IsNaN(transform.Value.M11) || transform.Inverse == null) return;

            // stop any possible zooms or other animations that would now be incorrect after changing the floating transform
            cameraController.StopAnimations();

            // These equal 0.05 and 200 times the look length of 1000 set just below.
            perspectiveCamera.NearPlaneDistance = 50;
            perspectiveCamera.FarPlaneDistance = 200000;

            perspectiveCamera.Position = new Point3D(0, 0, 0);
            // Rescaling to length 1000 under the new scale keeps the same real-world look vector,
            // so the view does not visibly jump.
            perspectiveCamera.LookDirection *= DesiredLookDirectionDistance / Camera.LookDirection.Length;
            realWorldContentOrigin = newFloatingOrigin;
            realWorldContentScale = scale;
            RealWorldToCameraTransform = transform;

            // Only children implementing IFloatingOriginScaleControl are told to re-derive their
            // own transforms from the new origin and scale.
            foreach (IFloatingOriginScaleControl floatingOriginScaleControl in RealWorldContent.OfType<IFloatingOriginScaleControl>())
            {
                floatingOriginScaleControl.AdjustTransformToCameraLocalCoordinates();
            }
        }

        private void UpdateChildrenLod()
        {
            UpdateChildrenLod(RealWorldContent.OfType<ILodControl3DX>().ToArray());
        }

        /// <summary>
        /// Does nothing while updates are disabled or before a render context exists. Otherwise it
        /// builds the real-world frustum by combining the floating transform with the camera's
        /// view-projection at the render host's width/height aspect, and passes it, with the
        /// real-world camera position, to each given control.
        /// </summary>
        private void UpdateChildrenLod(ILodControl3DX[] childrenToUpdate)
        {
            if (!enableLodUpdates) return;
            if (RenderContext == null) return;

            Point3D realWorldCameraPosition = RealWorldToCameraTransform.Inverse.Transform(Camera.Position);

            Frustum realWorldFrustum = new Frustum(RealWorldToCameraTransform.Value *
                                                   perspectiveCamera.GetViewProjectionMatrix3D(RenderContext.RenderHost.ActualWidth / RenderContext.RenderHost.ActualHeight));

            foreach (ILodControl3DX lodControl3DX in childrenToUpdate)
            {
                lodControl3DX.UpdateLevelOfDetail(realWorldCameraPosition, realWorldFrustum);
            }
        }

        /// <summary>
        /// Replaced as a whole array on each collection change, so the worker's foreach iterates
        /// whichever snapshot it read.
        /// </summary>
        private ILodControl3DX[] lodControlsRequiringBackgroundDataProcessing = Array.Empty<ILodControl3DX>();

        private void RealWorldContentCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            lodControlsRequiringBackgroundDataProcessing = RealWorldContent.OfType<ILodControl3DX>().Where(c => c.RequiresBackgroundDataProcessing).ToArray();

            ViewModel.ProcessTerrainShadingConfigurationsChange();

            // Newly added level-of-detail children get an immediate update from the last recorded
            // view, but only once a camera change has been recorded.
            if (args.NewItems != null && lastFrustumRealWorld != null)
            {
                foreach (ILodControl3DX lodUpdate in args.NewItems.OfType<ILodControl3DX>())
                {
                    lodUpdate.UpdateLevelOfDetail(lastCameraPositionRealWorld, lastFrustumRealWorld);
                }
            }

            // The sea surface is rebuilt only when a TerrainControl3DX is added or removed; other
            // content changes skip it.
            bool isAnyTerrainBeingRemovedOrAdded = false;

            if (args.NewItems != null)
            {
                foreach (object o in args.NewItems)
                {
                    if (o is TerrainControl3DX)
                    {
                        isAnyTerrainBeingRemovedOrAdded = true;
                        break;
                    }
                }
            }

            if (!isAnyTerrainBeingRemovedOrAdded && args.OldItems != null)
            {
                foreach (object o in args.OldItems)
                {
                    if (o is TerrainControl3DX)
                    {
                        isAnyTerrainBeingRemovedOrAdded = true;
                        break;
                    }
                }
            }

            if (!isAnyTerrainBeingRemovedOrAdded) return;

            seaSurface.UpdateSurface();
        }

        /// <summary>
        /// Fits the combined extent of all layers; an undefined extent leaves the camera untouched.
        /// </summary>
        public void ZoomToRealWorldExtent()
        {
            BoundingBox extent = ViewModel.Layers.GetExtent();
            if (extent.IsUndefined) return;
            ZoomToRealWorldExtent(extent.ToRect3D());
        }

        /// <summary>
        /// Rejects a non-finite location and any size that is NaN, below 1e-10 or above 1e20.
        /// Without preserveScale it fits the extent in camera space with no animation; with
        /// preserveScale it keeps the current look direction and its length, re-centring on the
        /// extent's centre over an animation time of 500.
        /// </summary>
        public void ZoomToRealWorldExtent(Rect3D realWorldExtent, bool preserveScale = false)
        {
            if (!realWorldExtent.Location.IsValid()
                || double.IsNaN(realWorldExtent.Size.X)
                || realWorldExtent.Size.X < 1e-10
                || realWorldExtent.Size.X > 1e20
                || double.IsNaN(realWorldExtent.Size.Y)
                || realWorldExtent.Size.Y < 1e-10
                || realWorldExtent.Size.Y > 1e20
                || double.IsNaN(realWorldExtent.Size.Z)
                || realWorldExtent.Size.Z < 1e-10
                || realWorldExtent.Size.Z > 1e20)
            {
                return;
            }

            cameraController.StopAnimations();

            Rect3D extentInCameraSpace = RealWorldToCameraTransform.TransformBounds(realWorldExtent);

            if (!preserveScale)
            {
                ZoomExtents(extentInCameraSpace, 0);
                return;
            }

            Point3D newCenterInCameraSpace = new Point3D(extentInCameraSpace.X + (extentInCameraSpace.SizeX / 2),
                                                         extentInCameraSpace.Y + (extentInCameraSpace.SizeY / 2),
                                                         extentInCameraSpace.Z + (extentInCameraSpace.SizeZ / 2));

            Camera.LookAt(newCenterInCameraSpace,
                          Camera.LookDirection,
                          500);
        }

        /// <summary>
        /// The given point is passed through the inverse of RealWorldToCameraTransform before
        /// becoming the camera position; look and up vectors are assigned unchanged.
        /// </summary>
        public void SetCameraPosition(Point3D realworld, Vector3D look, Vector3D up)
        {
            cameraController.StopAnimations();
            Point3D eye = RealWorldToCameraTransform.Inverse.Transform(realworld);

            perspectiveCamera.Position = eye;
            perspectiveCamera.LookDirection = look;
            perspectiveCamera.UpDirection = up;
        }

        public void FollowModelOnModelPositioningChange(ModelControl3DX modelControl)
        {
            // Transforms a vector rather than a point by subtracting the image of the origin,
            // which cancels translation; under a translation of (5,0,0), (1,0,0) maps to (6,0,0)
            // minus (5,0,0), giving (1,0,0).
            Point3D TransformVector(GeneralTransform3D transform, Point3D vector)
            {
                Point3D transformed0 = transform.Transform(new Point3D(0, 0, 0));
                Point3D transformedVector = transform.Transform(vector);

                return new Point3D(transformedVector.X - transformed0.X,
                                   transformedVector.Y - transformed0.Y,
                                   transformedVector.Z - transformed0.Z);
            }

            // Skips after disposal, during a camera update, while this control holds mouse
            // capture, while follow mode is paused, or when there is no previous positioning or
            // the positioning has not changed.
            if (isDisposed) return;
            if (isUpdatingCamera) return;
            if (System.Windows.Input.Mouse.Captured == this) return;
            if (ViewModel.MapTools.IsFollowModePaused) return;
            if (modelControl.PreviousModelPositioning == null || modelControl.ModelPositioning == modelControl.PreviousModelPositioning) return;

            // stop any possible zooms or other animations that would now be incorrect after changing the floating transform
            cameraController.StopAnimations();

            // Carries the look direction out of camera space, undoes the model's previous
            // positioning and applies its new one, so the camera turns along with the model; the
            // up direction gets the same treatment below.
            Point3D lookDirectionInModelControlSpace = TransformVector(RealWorldToCameraTransform.Inverse, Camera.LookDirection.ToPoint3D());
            Point3D lookDirectionInRealWorldSpace = TransformVector(modelControl.ModelPositioning.ToTransformation3D(),
                                                                    TransformVector(modelControl.PreviousModelPositioning.ToTransformation3D().Inverse,
                                                                                    lookDirectionInModelControlSpace));

            Point3D newLookDirection = TransformVector(RealWorldToCameraTransform, lookDirectionInRealWorldSpace);

            if (!newLookDirection.IsValid()) return; // degenerate 

            Point3D upDirectionInModelControlSpace = TransformVector(RealWorldToCameraTransform.Inverse, Camera.UpDirection.ToPoint3D());
            Point3D upDirectionInRealWorldSpace = TransformVector(modelControl.ModelPositioning.ToTransformation3D(),
                                                                  TransformVector(modelControl.PreviousModelPositioning.ToTransformation3D().Inverse,
                                                                                  upDirectionInModelControlSpace));

            Point3D newUpDirection = TransformVector(RealWorldToCameraTransform, upDirectionInRealWorldSpace);

            if (!newLookDirection.IsValid()) return; // degenerate 

            // The camera target becomes the centre of the model's bounding box in camera space,
            // reached over an animation time of 500.
            Rect3D boundingBoxInCameraSpace = RealWorldToCameraTransform.TransformBounds(modelControl.BoundingBox.ToRect3D());

            Point3D newCenterInCameraSpace = new Point3D(boundingBoxInCameraSpace.X + (boundingBoxInCameraSpace.SizeX / 2),
                                                         boundingBoxInCameraSpace.Y + (boundingBoxInCameraSpace.SizeY / 2),
                                                         boundingBoxInCameraSpace.Z + (boundingBoxInCameraSpace.SizeZ / 2));

            Camera.LookAt(newCenterInCameraSpace,
                          newLookDirection.ToVector3D(),
                          newUpDirection.ToVector3D(),
                          500);
        }

        /// <summary>
        /// Rebuilds the sea surface only when the colour actually differs.
        /// </summary>
        internal void UpdateSurfaceColor(Color surfaceColor)
        {
            if (seaSurface.Color == surfaceColor) return;
            seaSurface.Color = surfaceColor;
            seaSurface.UpdateSurface();
        }

        /// <summary>
        /// The flag makes camera changes raised while this handler runs, such as the plane distance
        /// updates, return early instead of re-entering it.
        /// </summary>
        private void CameraOnChanged(object sender, EventArgs e)
        {
            if (isUpdatingCamera) return;

            isUpdatingCamera = true;

            try
            {
                SaveLastCameraChangeInfoAndUpdateNearAndFarPlanes();
                UpdateChildrenLod();
            }
            finally
            {
                isUpdatingCamera = false;
            }
        }

        /// <summary>
        /// Nothing is recorded until a render context exists. Otherwise it stores the time,
        /// position and look direction the worker checks, and sets the planes from the look length:
        /// a length of 200 gives near 10 and far 40000. It also records the real-world camera
        /// position and a fresh frustum instance, which tells the worker a new view exists.
        /// </summary>
        private void SaveLastCameraChangeInfoAndUpdateNearAndFarPlanes()
        {
            if (RenderContext == null) return;

            lastCameraChangeTime = DateTime.UtcNow;
            lastCameraPosition = perspectiveCamera.Position;
            lastCameraLookDirection = perspectiveCamera.LookDirection;

            // update near and far plan distances based off of lookDirection's length to a factor above/below it
            double lookDirectionLength = perspectiveCamera.LookDirection.ToVector3().Length();
            perspectiveCamera.NearPlaneDistance = lookDirectionLength * NearPlaneDistanceFactor;
            perspectiveCamera.FarPlaneDistance = lookDirectionLength * FarPlaneDistanceFactor;

            lastCameraPositionRealWorld = RealWorldToCameraTransform.Inverse.Transform(Camera.Position);
            lastFrustumRealWorld = new Frustum(RealWorldToCameraTransform.Value *
                                               perspectiveCamera.GetViewProjectionMatrix3D(RenderContext.RenderHost.ActualWidth / RenderContext.RenderHost.ActualHeight));
        }

        public Point3D LastCameraPositionRealWorld => lastCameraPositionRealWorld;

        public Vector3D LastCameraLookDirection => lastCameraLookDirection;

        public Vector3D LastUpDirection => perspectiveCamera.UpDirection;

        /// <summary>
        /// Polling loop that ends once isDisposed is set, checked after each sleep.
        /// </summary>
        private void LodUpdatesAndFloatingAdjustmentsBackgroundWorker()
        {
            while (!isDisposed)
            {
                Thread.Sleep(FloatingOriginAndScaleAdjustmentWaitTimeAfterCameraChange);

                if (lastBackgroundThreadUpdateRealWorldFrustum != lastFrustumRealWorld)
                {
                    // Copies both values into locals so the background processing and the recorded
                    // marker refer to the same view.
                    Point3D cameraPosRealWorld = lastCameraPositionRealWorld;
                    Frustum frustumRealWorld = lastFrustumRealWorld;
                    lastBackgroundThreadUpdateRealWorldFrustum = frustumRealWorld;

                    foreach (ILodControl3DX lodControlToUpdate in lodControlsRequiringBackgroundDataProcessing)
                    {
                        lodControlToUpdate.UpdateLevelOfDetailProcessDataInBackground(cameraPosRealWorld, frustumRealWorld);
                    }

                    // Invoke blocks the worker until the UI thread has applied level-of-detail
                    // updates to the controls that just processed data; it is skipped when there
                    // is no current application.
                    System.Windows.Application.Current?.Dispatcher?.Invoke(() => { UpdateChildrenLod(lodControlsRequiringBackgroundDataProcessing); });
                }

                if (isUpdatingCamera) continue;

                // skip the floating origin adjustment if the camera has changed since the last adjustment to prevent costly re-calculations at rapid rates during zooming/panning
                if (lastCameraChangeTime + FloatingOriginAndScaleAdjustmentWaitTimeAfterCameraChange > DateTime.UtcNow) continue;

                // only update the floating origin if the move distance threshold has been reached
                if (lastCameraPosition.ToVector3().Length() < CameraMoveDistanceToTriggerFloatingUpdate
                    && Math.Abs(lastCameraLookDirection.Length - DesiredLookDirectionDistance) < LookDirectionDistanceChangeToTriggerFloatingUpdate) continue;

                // The state is re-checked on the UI thread because it may have changed between the
                // worker's checks and this delegate running, and rebasing mid-drag would move the
                // camera under the user.
                System.Windows.Application.Current?.Dispatcher?.Invoke(() =>
                                                                        {
                                                                            if (isDisposed) return;
                                                                            if (isUpdatingCamera) return;
                                                                            if (System.Windows.Input.Mouse.Captured == this) return;

                                                                            isUpdatingCamera = true;

                                                                            try
                                                                            {
                                                                                SetRealWorldOriginAndScale();
                                                                                // Re-recording after the rebase puts the camera back
                                                                                // at the origin with look length 1000, so the
                                                                                // worker's thresholds stop triggering until the
                                                                                // camera moves again.
                                                                                SaveLastCameraChangeInfoAndUpdateNearAndFarPlanes();
                                                                            }
                                                                            finally
                                                                            {
                                                                                isUpdatingCamera = false;
                                                                            }

                                                                            UpdateChildrenLod();
                                                                        });
            }
        }

        /// <summary>
        /// Idempotent; setting isDisposed also ends the worker loop after its current sleep and
        /// makes follow-mode updates return early.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (isDisposed) return;
            isDisposed = true;

            EffectsManager?.Dispose();
            ViewModel.Dispose();

            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Storage keys are prefixed, so "SelectedColor" is stored as "Map3DxSettings:SelectedColor".
    /// </summary>
    internal static class LocalStorageExtensions
    {
        public static string FormatStorageKey(this string variableName)
        {
            return "Map3DxSettings:" + variableName;
        }

        /// <summary>
        /// Returns defaultReturn when the key does not exist or reading it as T throws.
        /// </summary>
        public static T ReadValue<T>(this LocalStorage localStorage, string variableName, T defaultReturn = default(T))
        {
            string key = variableName.FormatStorageKey();
            if (localStorage.Exists(key))
            {
                try
                {
                    return localStorage.Get<T>(key);
                }
                catch
                {
                }
            }

            return defaultReturn;
        }

        /// <summary>
        /// Any exception from storing is swallowed, so a failed write leaves no trace.
        /// </summary>
        public static void StoreValue<T>(this LocalStorage localStorage, string variableName, T value)
        {
            string key = variableName.FormatStorageKey();
            try
            {
                localStorage.Store(key, value);
            }
            catch
            {
            }
        }
    }
}
