/*
 * Shows a DTM as terrain in a 3D map layer and drapes background imagery from every registered map
 * layer render service over it. The terrain is built on a thread-pool task and then added to the
 * map on the synchronization context captured when loading starts. Unloading removes the map
 * entity by DTM id, drops the terrain control's handlers and clears the cached materials. Changes
 * to the DTM or the working vertical CRS reload the terrain, while mesh updates and overlay
 * visibility changes re-render the background. Rendered images are applied only if their rectangle
 * still matches the current terrain bounds, and an interlocked flag keeps a new render round from
 * starting while one is running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.DTM;
using ElleVo.Maps3D.Lib3D;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Lib3D.Elevation;
using ElleVo.Maps3D.Models;

namespace ElleVo.Surface.SqlSurface.ViewModels
{
    internal class DtmMap3DViewModel : IDisposable
    {
        private IDtm dtm;
        private TerrainControl terrainControl;
        private SimpleLayerControl overlayControl;
        /// <summary>
        /// Holds one material per render service data source; each is added to the terrain's
        /// material group once and reused, so later renders only swap its brush.
        /// </summary>
        private readonly Dictionary<string, DiffuseMaterial> materialMap
            = new Dictionary<string, DiffuseMaterial>();
        /// <summary>
        /// Holds the vertical CRS code recorded when terrain was last added; LoadDtm compares it
        /// with the current code to decide whether to bypass the terrain cache.
        /// </summary>
        private int workingCrsDuringLastLoad;
        /// <summary>
        /// Is 0 when idle and 1 while a background render is running, and is only changed through
        /// Interlocked.
        /// </summary>
        private int updateInProgress;
        /// <summary>
        /// Holds the rectangle of the latest background request; it is reset to Rect.Empty on
        /// unload, so the next mesh update always differs from it and renders.
        /// </summary>
        private Rect terrainBounds = Rect.Empty;

        public DtmMap3DViewModel(LayerControl layer, IDtm dtm)
        {
            Layer = layer;
            Dtm = dtm;

            // Dispose removes this subscription, since the static event would otherwise keep the
            // instance alive.
            Geodesy.WorkingVerticalCrsChanged += this.OnWorkingVerticalCrsChanged;
        }

        private void OnWorkingVerticalCrsChanged(object sender, EventArgs<IVerticalCrs> e)
        {
            UnloadDtm();
            LoadDtm();
        }

        public LayerControl Layer { get; private set; }

        public TerrainControl TerrainControl
        {
            get => terrainControl;
            // Moves the MeshUpdated handler from the old control to the new one; the overlay's
            // visibility handler is detached here as well.
            private set
            {
                if (terrainControl != value)
                {
                    if (terrainControl != null)
                    {
                        terrainControl.MeshUpdated -= this.OnMeshUpdated;

                        if (overlayControl != null)
                        {
                            overlayControl.LabelVisibilityUpdated -= this.OnOverlayVisibilityChanged;
                        }
                    }

                    terrainControl = value;

                    if (terrainControl != null)
                    {
                        terrainControl.MeshUpdated += this.OnMeshUpdated;
                    }
                }
            }
        }


        public IDtm Dtm
        {
            get => dtm;
            // Unloads the old DTM's entity before switching and loads the new one; assigning the
            // same instance does nothing.
            set
            {
                if (dtm != value)
                {
                    if (dtm != null)
                    {
                        dtm.Changed -= this.OnDtmChanged;
                        UnloadDtm();
                    }

                    dtm = value;
                    if (dtm != null)
                    {
                        dtm.Changed += this.OnDtmChanged;
                        LoadDtm();
                    }
                }
            }
        }

        protected void OnDtmChanged(object sender, EventArgs e)
        {
            if (dtm == null)
            {
                return;
            }

            UnloadDtm();

            // The DTM is reloaded only when it is both used and displayed; otherwise it stays
            // unloaded.
            if (dtm.IsUsed && dtm.Display)
            {
                LoadDtm();
            }
        }


        #region IDisposable  implementation

        public void Dispose()
        {
            Geodesy.WorkingVerticalCrsChanged -= this.OnWorkingVerticalCrsChanged;

            if (Layer == null)
            {
                return;
            }

            if (dtm != null)
            {
                dtm.Changed -= this.OnDtmChanged;
            }

            UnloadDtm();
        }

        #endregion

        #region Private Methods

        private void UnloadDtm()
        {
            if (dtm != null)
            {
                // Map entities are keyed by the DTM id, which AddTerrainToMap assigns to the
                // control.
                Layer.Map3D.Remove(dtm.Id);
            }
            TerrainControl = null;

            // The materials belong to the removed terrain's material group.
            materialMap.Clear();

            terrainBounds = Rect.Empty;
        }

        private void LoadDtm()
        {
            // Nothing is loaded unless the DTM's horizontal CRS code matches the working CRS.
            if (dtm != null && dtm.IsUsed && dtm.GridData != null &&
                dtm.HorizontalCrs.CrsCode == Geodesy.Instance.Working.CrsCode)
            {
                try
                {
                    // The continuation runs on the context captured here, so LoadDtm must run on
                    // the UI thread. forceReload is true when the vertical CRS code differs from
                    // the one recorded at the last add; on the first load the field is still 0, so
                    // any nonzero code forces a reload.
                    Task<Terrain>.Run(() => LoadTerrain(dtm.GridData, dtm.VerticalCrs,
                            workingCrsDuringLastLoad != Geodesy.Instance.VerticalCrs.CrsCode))
                        .ContinueWith(t => AddTerrainToMap(t.Result, dtm.VerticalCrs),
                            TaskScheduler.FromCurrentSynchronizationContext());
                }
                catch (Exception e)
                {
                    Trace.WriteLine($"Failed to load dtm. {e.GetBaseException().Message}");
                }
            }
        }

        private static Terrain LoadTerrain(PackedGrid grid, IVerticalCrs verticalCrs, bool forceReload)
        {
            return Lib3DDataCache.LoadTerrain(grid, verticalCrs, forceReload);
        }

        private bool AddTerrainToMap(Terrain terrain, IVerticalCrs verticalCrs)
        {
            // If the factory returns null, nothing is added and false is returned, although the
            // CRS code below is still recorded.
            var control = Map3DEntityFactory.Create(dtm.Name, terrain, Layer.Map3D, verticalCrs);
            workingCrsDuringLastLoad = Geodesy.Instance.VerticalCrs.CrsCode;


            if (control != null)
            {
                control.Id = dtm.Id;
                control.Object = dtm;

                // The control is anchored at its own origin with zero elevation.
                control.RelativePoint3D = control.Origin;
                control.Projected2D = new Projected2D(control.Origin.X, control.Origin.Y);
                control.Elevation = Length.FromElevation(0);
                // Assigning through the property hooks MeshUpdated before the control is added to
                // the map.
                TerrainControl = control;
                control.Description = "DTM";
                // The overlay level's label visibility decides whether ApplyImageOverlay shows the
                // image brushes.
                overlayControl = (SimpleLayerControl) Layer.Map3D.AddLevel("Overlay", control, true, false);

                if (overlayControl != null)
                {
                    overlayControl.LabelVisibilityUpdated += this.OnOverlayVisibilityChanged;
                }

                Layer.Map3D.Add(Layer, control);
                UpdateBackground(control);

                return true;
            }

            return false;
        }

        private void OnMeshUpdated(object sender, EventArgs e)
        {   Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
            {
                UpdateBackground(sender as TerrainControl);
            }));
        }

        private void OnOverlayVisibilityChanged(object sender, EventArgs e)
        {   Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
            {
                if (terrainControl != null)
                {
                    var bounds = terrainControl.Bounds;
                    if (bounds.IsEmpty)
                    {
                        return;
                    }
                    // Shifts Y by the height: location (1000, 2000) with size 500 x 300 gives
                    // Rect(1000, 2300, 500, 300). This path skips the terrainBounds comparison, so
                    // a visibility change re-renders even when the bounds are unchanged.
                    var rect = new Rect(bounds.Location.X, bounds.Location.Y + bounds.SizeY, bounds.SizeX, bounds.SizeY);

                    UpdateBackground(rect, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }));
        }

        private void UpdateBackground(TerrainControl terrainControl)
        {
            if (terrainControl != null)
            {
                var bounds = terrainControl.Bounds;
                if (bounds.IsEmpty)
                {
                    return;
                }

                var rect = new Rect(bounds.Location.X, bounds.Location.Y + bounds.SizeY, 
                    bounds.SizeX, bounds.SizeY);

                // Only changed bounds blank the existing materials to transparent, so old imagery
                // is not shown at a new extent before the new images arrive.
                if (rect != terrainBounds)
                {
                    foreach (var material in materialMap.Values)
                    {
                        material.Brush = Brushes.Transparent;
                    }

                    terrainBounds = rect;
                    UpdateBackground(rect, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
        }

        private void UpdateBackground(Rect bounds, TaskScheduler updateTaskScheduler)
        {
            if (bounds.Width > 0 || bounds.Height > 0)
            {
                // The larger side sets the dpi: 48,000 gives 8, and 768,000 gives 0.5.
                var maxDimension = Math.Max(bounds.Width, bounds.Height);

                // The dpi is increased so that the largest dimension will be 384,000 meters,
                // which is the max width of UTM zone 6 * 2. This is really an arbitrary limit, but
                // an attempt will be made to not over sample the background
                var dpi = 384000 / maxDimension;

                var mapLayerServices = IoC.GetAll<IMapLayerRenderService>();

                // Do not allow concurrent updates
                if (Interlocked.CompareExchange(ref updateInProgress, 1, 0) == 0)
                {
                    // Each service gets its own chain: it renders on the thread pool and applies
                    // the result on the given scheduler.
                    foreach (var renderService in mapLayerServices)
                    {
                        Task<ImageOverlay>.Run(() => renderService.CreateImageBrush(bounds, dpi))
                            .ContinueWith(t => ApplyImageOverlay(t.Result, renderService.DataSource),
                                updateTaskScheduler)
                            .ContinueWith(t =>
                            {
                                // The final continuation has no scheduler, so the retry passes the
                                // UI scheduler on; a false result means the image was stale and is
                                // rendered again for the current terrainBounds.
                                Interlocked.Exchange(ref updateInProgress, 0);

                                if (!t.Result)
                                {
                                    UpdateBackground(terrainBounds, updateTaskScheduler);
                                }
                            });
                    }
                }
            }
        }

        private bool ApplyImageOverlay(ImageOverlay overlay, string dataSource)
        {
            // An overlay rendered for an older rectangle is dropped, and the false result makes
            // the caller retry.
            if (overlay.Rect == terrainBounds)
            {
                if (!materialMap.TryGetValue(dataSource, out var material))
                {
                    material = new DiffuseMaterial(overlay.ImageBrush);

                    materialMap.Add(dataSource, material);
                    // The material joins the terrain's material group, which is why UnloadDtm
                    // clears the map together with the terrain.
                    terrainControl.MaterialGroup.Children.Add(material);
                }

                // Only use the overlay brush if the overlay is displayed
                material.Brush = overlayControl.IsLabelVisible ? overlay.ImageBrush : null;

                return true;
            }

            return false;
        }

        #endregion
    }
}
