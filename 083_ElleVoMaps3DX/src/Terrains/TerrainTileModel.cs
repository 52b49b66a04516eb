/*
 * Forms a node of a terrain tile tree that shows either its own mesh or its four child tiles, and
 * also builds texture overlays for tiles. UpdateCamera drives it: callers pass camera position,
 * frustum and view size, and internal calls pass nulls to re-run with the last stored camera state
 * after a child tile arrives or an overlay material is ready. The tile keeps its own mesh visible
 * until all existing children are loaded, then swaps them in and passes the camera on to them.
 * Vertex texture coordinates come either from an elevation colour map or from an overlay image.
 * Overlay images are drawn on one shared background STA thread from a static queue, cached by Guid
 * and handed back through the dispatcher. Dispose marks the tile and its children so later
 * callbacks and the worker skip them.
 */
using Caliburn.Micro;
using  ElleVo.Maps3DX.Data.Terrains;
using  ElleVo.Maps3DX.Core;
using  ElleVo.Maps3DX.Data;
using  ElleVo.Common;
using  ElleVo.Common.Interfaces;
using  ElleVo.Maps3DX.Gpu;
using  ElleVo.Maps3DX.Models;
using HelixToolkit.Wpf.SharpDX;
using SharpDX.Direct3D11;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using Colors = System.Windows.Media.Colors;
using FillMode = SharpDX.Direct3D11.FillMode;
using Grid = System.Windows.Controls.Grid;
using Image = System.Windows.Controls.Image;
using Material = HelixToolkit.Wpf.SharpDX.Material;
using MeshGeometry3D = HelixToolkit.Wpf.SharpDX.MeshGeometry3D;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Rect = System.Windows.Rect;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;
using Vector2 = SharpDX.Vector2;
using Vector2Collection = HelixToolkit.Wpf.SharpDX.Vector2Collection;

namespace ElleVo.Maps3DX.Terrains
{
    public class TerrainTileModel : GroupModel3D
    {
        public TerrainTileModel(TerrainControl3DX terrain, TerrainTileData tileData)
        {
            Terrain = terrain;
            TileData = tileData;

            Guid = Guid.NewGuid();

            // subTilesInfo is only built for tiles that have children; UpdateCamera only indexes
            // it when it wants sub-tiles, which needs NumberOfSubTiles above zero.
            if (this.TileData.NumberOfSubTiles > 0)
            {
                // Child grid coordinates are twice the parent's plus a local offset, so tile (3,5)
                // with offset (1,0) gives (7,10); children that do not exist get null.
                this.subTilesInfo = Enumerable.Range(0, 4)
                    .Select(ix => this.TileData.SubTilesInfo[ix].Exists
                        ? (this.TileData.TileX * 2 + TerrainTile.SubTileLocalIndexes[ix].Item1,
                            this.TileData.TileY * 2 + TerrainTile.SubTileLocalIndexes[ix].Item2)
                        : (ValueTuple<int, int>?)null)
                    .ToArray();
            }

            // The sphere around the tile centre is used both for the frustum test and to measure
            // the camera's distance to the tile surface.
            this.boundingSphere = new Sphere(this.TileData.TileCenter,
                Math.Sqrt(this.TileData.TileSize.X.Pow2() + this.TileData.TileSize.Y.Pow2() + this.TileData.TileSize.X.Pow2()) / 2.0);
        }

        public TerrainControl3DX Terrain { get; }
        public TerrainTileData TileData { get; }

        /// <summary>
        /// Starts random, but sub-tiles take their tile data's Guid, and the value keys
        /// MaterialCache, so tiles sharing a Guid share an overlay material.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// Slots follow the sub-tile local index 0 to 3 and stay null until that child is loaded.
        /// </summary>
        private readonly TerrainTileModel[] subTiles = new TerrainTileModel[4];
        private readonly (int X, int Y)?[] subTilesInfo;
        private readonly Sphere boundingSphere;

        /// <summary>
        /// Describes what Children holds: nothing, this tile's own mesh, or the child tiles.
        /// </summary>
        private enum VisibleData
        {
            None,
            CurrentTile,
            SubTiles
        }

        /// <summary>
        /// visibleData is what is shown now; desiredVisibleData is the target from the last camera
        /// evaluation and is also read by the overlay worker thread.
        /// </summary>
        private VisibleData visibleData;
        private VisibleData desiredVisibleData = VisibleData.CurrentTile;
        /// <summary>
        /// Set when child loads are requested and cleared when children are discarded; TileReceived
        /// drops arrivals while it is false.
        /// </summary>
        private bool subTilesRequested;
        /// <summary>
        /// Last full camera state, reused when UpdateCamera is called with nulls and passed down to
        /// children.
        /// </summary>
        private Point3D? lastCameraPosition;
        private Frustum lastCameraFrustum;
        private double lastViewDiagonalInPixels;

        private TerrainShadingConfiguration shadingConfiguration;
        private Material currentMaterial;
        private Material terrainImageOverlayMaterial;

        /// <summary>
        /// Shared by all tiles; entries are added by the rendering worker and never removed.
        /// </summary>
        private static readonly Dictionary<Guid, Material> MaterialCache = new Dictionary<Guid, Material>();
        /// <summary>
        /// Tiles waiting for an overlay image; every access goes through MapRenderingSyncLock.
        /// </summary>
        private static readonly Queue<TerrainTileModel> MapImageRenderingQueue = new Queue<TerrainTileModel>();
        private static readonly object MapRenderingSyncLock = new object();
        /// <summary>
        /// Last camera position given to any tile, read by IsInBounds on the worker thread.
        /// </summary>
        private static Point3D _cameraPosition;
        /// <summary>
        /// Created on the first scheduling request and then loops for the rest of the process.
        /// </summary>
        private static Thread mapImageRenderingThread;

        /// <summary>
        /// Takes a loaded child for slot tileIndex. It is ignored when the tile is disposed,
        /// children are no longer wanted, or the slot was already filled, for example from the
        /// cache. Otherwise the child is stored and UpdateCamera with nulls re-evaluates using the
        /// stored camera, swapping children in once all are present.
        /// </summary>
        internal void TileReceived(int tileIndex, TerrainTileData tileData)
        {
            Application.Current?.Dispatcher?.VerifyAccess();

            if (!this.CheckSubTilesStillNeeded())
            {
                return;
            }

            if (this.subTiles[tileIndex] != null)
            {
                return;
            }

            this.subTiles[tileIndex] = new TerrainTileModel(this.Terrain, tileData);
            this.subTiles[tileIndex].Guid = tileData.Guid;
            this.UpdateCamera(null, null, double.NaN);
        }

        private IEnumerable<TerrainTileModel> GetLoadedSubTiles()
        {
            return this.subTiles.Where(ct => ct != null);
        }

        private bool CheckAllSubTilesLoaded()
        {
            // Only existing children count, so a tile with three real children is complete at
            // three.
            return this.GetLoadedSubTiles().Count() == this.TileData.NumberOfSubTiles;
        }

        public bool CheckSubTilesStillNeeded()
        {
            return !this.isDisposed && this.subTilesRequested;
        }

        /// <summary>
        /// Must run on the UI thread. A call with null or NaN arguments keeps the previous desired
        /// state and only reapplies shading and visibility.
        /// </summary>
        public void UpdateCamera(Point3D? cameraPosition, Frustum cameraFrustum, double viewDiagonalInPixels)
        {
            Application.Current?.Dispatcher?.VerifyAccess();

            if (cameraPosition.HasValue)
            {
                _cameraPosition = cameraPosition.Value;
            }

            var newShadingConfiguration = this.Terrain.GetTerrainShadingConfiguration();
            // A different configuration object, or an overlay material that is ready but not in
            // use, forces a rebuild; on the first call shadingConfiguration is null, so the
            // reference test alone triggers it.
            if (!ReferenceEquals(this.shadingConfiguration, newShadingConfiguration) ||
                (this.shadingConfiguration.EnableImageOverlay && this.terrainImageOverlayMaterial != null && this.currentMaterial != this.terrainImageOverlayMaterial))
            {
                this.shadingConfiguration = newShadingConfiguration;
                this.currentMaterial = this.shadingConfiguration.EnableImageOverlay && this.terrainImageOverlayMaterial != null ? this.terrainImageOverlayMaterial : this.shadingConfiguration.Material;
                this.Children.Clear();
                // Setting None makes the visibility steps below rebuild the mesh with the new
                // material and texture coordinates.
                this.visibleData = VisibleData.None;
            }

            // The desired state only changes when all three camera values are given.
            if (cameraPosition.HasValue && cameraFrustum != null && !double.IsNaN(viewDiagonalInPixels))
            {
                this.lastCameraPosition = cameraPosition;
                this.lastCameraFrustum = cameraFrustum;
                this.lastViewDiagonalInPixels = viewDiagonalInPixels;

                if (!this.lastCameraFrustum.Intersects(this.boundingSphere))
                {
                    // Level 0 tiles keep their own mesh when out of view.
                    this.desiredVisibleData = this.TileData.Level == 0 ? VisibleData.CurrentTile : VisibleData.None;
                }
                else if (this.TileData.NumberOfSubTiles == 0)
                {
                    this.desiredVisibleData = VisibleData.CurrentTile;
                }
                else
                {
                    // Distance from the camera to the sphere surface, clamped to zero when the
                    // camera is inside it.
                    var distance = Math.Max(0, Point3DExtensions.DistanceTo(this.lastCameraPosition.Value, this.TileData.TileCenter) - this.boundingSphere.Radius);

                    var diagonal = this.TileData.TileSize.GetDiagonal();

                    // With a 2000 px view diagonal the factor is 0.2, so a tile with diagonal 5000
                    // splits when closer than 1000; larger views split from farther away.
                    var smallDimensionScreenFactor = 0.2 * this.lastViewDiagonalInPixels / 2000;

                    if (distance < diagonal * smallDimensionScreenFactor)
                    {
                        this.desiredVisibleData = VisibleData.SubTiles;
                    }
                    else
                    {
                        this.desiredVisibleData = VisibleData.CurrentTile;
                    }
                }
            }

            // Higher GPU tiers force the upper levels to split regardless of the camera: Medium
            // forces levels below 2 and High or above forces levels below 3.
            var minTileLevelForSubtiles = 0;
            if (GpuType.Performance == GpuType.GpuPerformance.Medium)
            {
                minTileLevelForSubtiles = 2;
            }
            else if (GpuType.Performance >= GpuType.GpuPerformance.High)
            {
                minTileLevelForSubtiles = 3;
            }

            if (this.TileData.Level < minTileLevelForSubtiles && this.TileData.NumberOfSubTiles > 0)
            {
                this.desiredVisibleData = VisibleData.SubTiles;
            }
            else if (this.desiredVisibleData == VisibleData.None)
            {
                this.desiredVisibleData = VisibleData.CurrentTile;
            }

            if (this.desiredVisibleData != VisibleData.SubTiles)
            {
                // Leaving the sub-tile state disposes the loaded children and clears the request
                // flag, so children that arrive late are dropped by TileReceived.
                if (this.subTilesRequested)
                {
                    for (var ix = 0; ix < this.subTiles.Length; ix++)
                    {
                        if (this.subTiles[ix] != null)
                        {
                            this.subTiles[ix].Dispose();
                            this.subTiles[ix] = null;
                        }
                    }

                    this.subTilesRequested = false;
                }

                if (this.desiredVisibleData == VisibleData.None)
                {
                    if (this.visibleData != VisibleData.None)
                    {
                        this.Children.Clear();
                        this.visibleData = VisibleData.None;
                    }
                }
                else
                {
                    if (this.visibleData != VisibleData.CurrentTile)
                    {
                        this.MakeCurrentTileVisible();
                    }
                }
            }
            else
            {
                // Until every existing child is loaded, the tile keeps showing its own mesh.
                // Missing children are requested only once per request cycle.
                if (this.visibleData != VisibleData.SubTiles)
                {
                    var subTilesLoaded = this.CheckAllSubTilesLoaded();

                    if (!subTilesLoaded)
                    {
                        if (!this.subTilesRequested)
                        {
                            this.subTilesRequested = true;

                            for (var ix = 0; ix < 4; ix++)
                            {
                                if (this.subTilesInfo[ix].HasValue && this.subTiles[ix] == null)
                                {
                                    // A non-null result is wrapped at once. A null leaves the slot
                                    // empty until it is filled later, for example through
                                    // TileReceived with the same index.
                                    var subTileData = TerrainTileDownloader.Instance.GetTileFromCacheOrScheduleDownload(this.Terrain.GetTileSource(this.TileData.Level + 1, this.subTilesInfo[ix].Value.X, this.subTilesInfo[ix].Value.Y), this, ix);
                                    if (subTileData != null)
                                    {
                                        this.subTiles[ix] = new TerrainTileModel(this.Terrain, subTileData);
                                        this.subTiles[ix].Guid = subTileData.Guid;
                                    }
                                }
                            }

                            subTilesLoaded = this.CheckAllSubTilesLoaded();
                        }

                        if (!subTilesLoaded)
                        {
                            // If the children were cleared earlier, for example by a shading
                            // change, this tile's own mesh is rebuilt so the area is not left
                            // empty while waiting.
                            if (this.visibleData == VisibleData.None)
                            {
                                this.MakeCurrentTileVisible();
                            }

                            return;
                        }
                    }

                    this.MakeSubTilesVisible();
                }

                // Children that are already shown still get the camera each time, so they can
                // split further themselves.
                foreach (var subTile in this.GetLoadedSubTiles())
                {
                    subTile.UpdateCamera(this.lastCameraPosition, this.lastCameraFrustum, this.lastViewDiagonalInPixels);
                }
            }

        }

        /// <summary>
        /// Builds one mesh from the tile data, with texture coordinates chosen by the shading
        /// configuration, and replaces the children with it.
        /// </summary>
        private void MakeCurrentTileVisible()
        {
            Application.Current?.Dispatcher?.VerifyAccess();

            if (this.visibleData == VisibleData.CurrentTile)
            {
                return;
            }

            this.Children.Clear();

            Vector2Collection textureCoordinates;

            if (this.shadingConfiguration.EnableImageOverlay)
            {
                textureCoordinates = new Vector2Collection(Enumerable.Range(0, this.TileData.Positions.Count)
                    .Select(ix =>
                    {
                        var p = this.TileData.Positions[ix];
                        // The horizontal coordinate is the vertex's world X measured from the
                        // tile's left edge, divided by the tile width and clamped to 0 to 1; with
                        // centre 500 and size 100 the left edge is 450, so X 475 gives 0.25.
                        var tu = (this.TileData.CoordinatesOffset.X + p.X - (this.TileData.TileCenter.X - (this.TileData.TileSize.X / 2))) / this.TileData.TileSize.X;
                        if (tu < 0)
                        {
                            tu = 0;
                        }
                        else if (tu > 1)
                        {
                            tu = 1;
                        }
                        // The vertical coordinate is flipped, so the tile's top edge maps to 0 and
                        // the bottom edge to 1.
                        var tv = 1 - (this.TileData.CoordinatesOffset.Y + p.Y - (this.TileData.TileCenter.Y - (this.TileData.TileSize.Y / 2))) / this.TileData.TileSize.Y;
                        if (tv < 0)
                        {
                            tv = 0;
                        }
                        else if (tv > 1)
                        {
                            tv = 1;
                        }

                        return new Vector2((float)tu, (float)tv);
                    })
                    .ToArray());
            }
            else
            {
                textureCoordinates = new Vector2Collection(Enumerable.Range(0, this.TileData.Positions.Count)
                    .Select(ix =>
                    {
                        // Height is taken from the input grid or from the offset mesh Z; it then
                        // picks a position along the colour map, for example MinZ 0, MaxZ 200 and
                        // height 50 give u 0.25, with v fixed at 0.5.
                        var value = this.shadingConfiguration.ColorMapZSource == TerrainColorMapZSource.InputCrsZ ? this.TileData.InputGridPoints[ix].Z : (this.TileData.CoordinatesOffset.Z + this.TileData.Positions[ix].Z);
                        var percent = (value - shadingConfiguration.MinZ) / (shadingConfiguration.MaxZ - shadingConfiguration.MinZ);
                        if (percent < 0)
                        {
                            percent = 0;
                        }
                        else if (percent > 1)
                        {
                            percent = 1;
                        }

                        return new Vector2((float)percent, 0.5f);
                    })
                    .ToArray());
            }

            var mesh = new MeshGeometry3D
            {
                Positions = this.TileData.Positions,
                TriangleIndices = this.TileData.TriangleIndices,
                Normals = this.TileData.Normals,
                TextureCoordinates = textureCoordinates
            };


            var meshModel = new MeshGeometryModel3D
            {
                Geometry = mesh,
                FillMode = FillMode.Solid,
                Material = this.currentMaterial
            };
            // Vertices are stored relative to the tile's own offset, so the mesh is moved by the
            // difference to the terrain's shared offset when the two differ.
            if (this.Terrain.RelativeCoordinatesOffset != this.TileData.CoordinatesOffset)
            {
                meshModel.Transform = new TranslateTransform3D(this.TileData.CoordinatesOffset.X - this.Terrain.RelativeCoordinatesOffset.X, this.TileData.CoordinatesOffset.Y - this.Terrain.RelativeCoordinatesOffset.Y, this.TileData.CoordinatesOffset.Z - this.Terrain.RelativeCoordinatesOffset.Z);
            }

            try
            {
                this.Children.Add(meshModel);
            }
            catch (Exception)
            {
            }

            this.visibleData = VisibleData.CurrentTile;

            // An overlay is wanted but not ready, so the tile is queued; when the worker sets the
            // material, UpdateCamera rebuilds the mesh with it.
            if (this.shadingConfiguration.EnableImageOverlay && this.terrainImageOverlayMaterial == null)
            {
                ScheduleTileMapImageRendering(this);
            }
        }

        /// <summary>
        /// Puts the loaded children in place of this tile's mesh and passes the stored camera state
        /// on to them.
        /// </summary>
        private void MakeSubTilesVisible()
        {
            Application.Current?.Dispatcher?.VerifyAccess();

            if (this.visibleData == VisibleData.SubTiles)
            {
                return;
            }

            this.Children.Clear();
            foreach (var subTile in this.GetLoadedSubTiles())
            {
                this.Children.Add(subTile);
                subTile.UpdateCamera(this.lastCameraPosition, this.lastCameraFrustum, this.lastViewDiagonalInPixels);
            }

            this.visibleData = VisibleData.SubTiles;
        }

        /// <summary>
        /// Adding a tile that is already queued does nothing. The worker thread is started once, in
        /// the STA apartment that WPF elements and RenderTargetBitmap need, and as a background
        /// thread so it does not keep the process alive.
        /// </summary>
        private static void ScheduleTileMapImageRendering(TerrainTileModel tile)
        {
            lock (MapRenderingSyncLock)
            {
                if (MapImageRenderingQueue.Contains(tile))
                {
                    return;
                }

                MapImageRenderingQueue.Enqueue(tile);

                if (mapImageRenderingThread == null)
                {
                    mapImageRenderingThread = new Thread(MapImageRenderingWorker)
                    {
                        IsBackground = true
                    };
                    mapImageRenderingThread.SetApartmentState(ApartmentState.STA);
                    mapImageRenderingThread.Start();
                }
            }
        }

        /// <summary>
        /// Loops forever and checks the queue once a second when it is empty. It skips tiles that
        /// no longer need an overlay, reuses cached materials, and otherwise renders every
        /// registered layer service into one bitmap.
        /// </summary>
        private static void MapImageRenderingWorker()
        {
            var mapRenderService = IoC.Get<IMapLayerRenderService>();
            if (mapRenderService == null)
            {
                throw new InvalidOperationException("Cannot resolve IMapLayerRenderService");
            }

            while (true)
            {
                TerrainTileModel currentTile = null;
                lock (MapRenderingSyncLock)
                {
                    if (MapImageRenderingQueue.Any())
                    {
                        currentTile = MapImageRenderingQueue.Dequeue();
                    }
                }

                if (currentTile == null)
                {
                    Thread.Sleep(1000);
                    continue;
                }

                // Tiles that are disposed, not meant to show their own mesh, already textured,
                // away from the camera or split into children are dropped from the queue.
                if (currentTile.isDisposed)
                {
                    continue;
                }

                if (currentTile.desiredVisibleData != VisibleData.CurrentTile)
                {
                    continue;
                }
                if (currentTile.terrainImageOverlayMaterial != null)
                {
                    continue;
                }
                var tileRect = new Rect(
                    currentTile.TileData.TileCenter.X - currentTile.TileData.TileSize.X / 2,
                    currentTile.TileData.TileCenter.Y + currentTile.TileData.TileSize.Y / 2,
                    currentTile.TileData.TileSize.X,
                    currentTile.TileData.TileSize.Y);
                if (!IsInBounds(tileRect))
                {
                    continue;
                }

                if (currentTile.TileData.NumberOfSubTiles>0)
                {
                    continue;
                }

                // A cached material is assigned on the UI thread without rendering again.
                if (MaterialCache.ContainsKey(currentTile.Guid))
                {
                    Application.Current?.Dispatcher?.Invoke(() =>
                    {
                        currentTile.terrainImageOverlayMaterial = MaterialCache[currentTile.Guid];
                        currentTile.UpdateCamera(null, null, double.NaN);
                    });
                    continue;
                }
                RenderTargetBitmap finalImage = null;

                try
                {
                    var maxSize=Math.Max(tileRect.Width,tileRect.Height);
                    // A larger tile gets a lower DPI; a tile 1000 units wide gives 384.
                    var dpi = 384000/maxSize;
                    // Each render service supplies one layer image. The first image sets the
                    // bitmap's size, DPI and format, and the images are stacked in a Grid over a
                    // gradient background.
                    var all = IoC.GetAll<IMapLayerRenderService>();
                    Grid gridx = null;
                    foreach (var mapLayerRenderService in all)
                    {
                        var image=mapLayerRenderService.CreateImageBrush(tileRect,dpi )?.ImageBrush?.ImageSource as RenderTargetBitmap;
                        if (image!=null)
                        {
                            Application.Current?.Dispatcher?.Invoke(() =>
                            {
                                if (finalImage == null)
                                {
                                    finalImage = new RenderTargetBitmap(image.PixelWidth, image.PixelHeight, image.DpiX, image.DpiY, image.Format);
                                }

                                if (gridx == null)
                                {
                                    // Pixel size times 96 over DPI gives the Grid's size in
                                    // device-independent units, so 4000 px at 384 DPI gives 1000,
                                    // matching the bitmap.
                                    gridx=new Grid
                                    {
                                        Width = image.PixelWidth*96/dpi,
                                        Height = image.PixelHeight*96/dpi,
                                        Background = ColormapBrush.GetGradientBrush(currentTile.shadingConfiguration.BrushType,
                                    5,255),
                                    };

                                }

                                gridx.Children.Add(new Image
                                {
                                    Source = image,
                                    Stretch = Stretch.Fill
                                });
                            });
                        }
                    }


                    if (finalImage!=null)
                    {
                        Application.Current?.Dispatcher?.Invoke(() =>
                        {
                            // The Grid is laid out before rendering so its children have sizes.
                            // Freezing lets the bitmap be read from the worker thread afterwards.
                            gridx.Arrange(new Rect(0,0,gridx.Width,gridx.Height));
                            gridx.UpdateLayout();
                            finalImage.Render(gridx);
                            finalImage?.Freeze();
                        });

                    }
                    // The tile's state is checked again because it may have changed while the
                    // layers were drawing.
                    if (currentTile.isDisposed)
                    {
                        continue;
                    }

                    if (currentTile.desiredVisibleData != VisibleData.CurrentTile)
                    {
                        continue;
                    }
                    if (currentTile.terrainImageOverlayMaterial != null)
                    {
                        continue;
                    }
                }
                catch (Exception ex)
                {
                  Console.WriteLine(ex);
                    continue;
                }

                Material afinalMaterial;

                try
                {
                    afinalMaterial = new PhongMaterial
                    {
                        DiffuseMap = TextureModel.Create(finalImage.ToMemoryStream()),
                        RenderShadowMap = true
                    };
                }
                catch (Exception)
                {
                    // If building the texture from the bitmap throws, a plain red material is used
                    // so the tile still gets a material.
                    afinalMaterial = new PhongMaterial
                    {
                        DiffuseColor = Colors.Red.ToColor4(),
                        RenderShadowMap = true
                    };
                }

                // Frozen so the material can be shared across threads and reused through the cache
                // by every tile with this Guid.
                afinalMaterial.Freeze();
                MaterialCache.Add(currentTile.Guid, afinalMaterial);
                // The state is checked a last time on the UI thread before the material is
                // assigned and the mesh is rebuilt.
                Application.Current?.Dispatcher?.Invoke(() =>
                {
                    if (currentTile.isDisposed)
                    {
                        return;
                    }

                    if (currentTile.desiredVisibleData != VisibleData.CurrentTile)
                    {
                        return;
                    }
                    if (currentTile.terrainImageOverlayMaterial != null)
                    {
                        return;
                    }

                    currentTile.terrainImageOverlayMaterial = afinalMaterial;
                    currentTile.UpdateCamera(null, null, double.NaN);
                });
            }
        }

        /// <summary>
        /// Counts which of the four edge tests the camera position passes, with Top as the upper Y
        /// edge and Top minus Height as the lower. It returns true when at least three pass, so a
        /// camera inside gives 4 and a camera only left of the tile but within its Y range gives 3.
        /// </summary>
        private static bool IsInBounds(Rect bounds)
        {
            var contains = 0;
            if (_cameraPosition.X >= bounds.Left)
            {
                contains++;
            }
            if (_cameraPosition.X <= bounds.Right)
            {
                contains++;
            }
            if (_cameraPosition.Y <= bounds.Top)
            {
                contains++;
            }
            if (_cameraPosition.Y >= bounds.Top - bounds.Height)
            {
                contains++;
            }
            return contains > 2;
        }

        private bool isDisposed;
        /// <summary>
        /// Runs its body only once. It marks this tile disposed, so TileReceived and the worker
        /// skip it, and then disposes every loaded child in turn.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            if (this.isDisposed)
            {
                return;
            }
            this.isDisposed = true;
            foreach (var st in this.subTiles)
            {
                st?.Dispose();
            }
        }
    }
}
