/*
 * Shows each tile set of a `Tiles3DService` as a terrain layer on one 3D map. The constructor must
 * run on the UI thread. It loads the current tile sets in name order and then subscribes to the
 * service for changes. Every change to `vmDictionary` is queued onto the dispatcher captured at
 * construction, so the dictionary is only touched on that thread. A modified tile set is updated
 * in place when its display flag is unchanged. When the flag has flipped, its view model is
 * disposed and rebuilt. `Dispose` ends the subscription.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using ElleVo.Common.Extensions;
using ElleVo.Maps3DX;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3DX.Terrains;
using ElleVo.NavViewCore.Visualizations;
using HelixToolkit.Wpf.SharpDX;
using IO = System.IO;

namespace ElleVo.Tiles3D.ViewModels
{
    

    public class TileSetsMap3DxViewModel : IDisposable, IObserver<TilesUpdateArgs>
    {
        private readonly Tiles3DService service;

        /// <summary>
        /// One child view model per tile set, keyed by config Id.
        /// </summary>
        private readonly Dictionary<Guid, TileSetMap3DxViewModel> vmDictionary = new Dictionary<Guid, TileSetMap3DxViewModel>();

        private readonly GroupLayer layer;

        private readonly  Dispatcher _dispatcher;
        private IDisposable subscription;

        public TileSetsMap3DxViewModel(MapControlModel map3Dx, Tiles3DService service)
        {
            // `VerifyAccess` throws unless the caller is on the application's UI thread, so the
            // dispatcher captured on the next line is that thread's.
            Application.Current?.Dispatcher.VerifyAccess();
            _dispatcher = Dispatcher.CurrentDispatcher;

            Map3Dx = map3Dx;
            this.service = service;

            layer = map3Dx.AddLayer(service.Id, "Terrains");

            foreach (var tileSet in service.TileSets.OrderBy(s => s.Config.Name))
            {
                LoadTileSet(tileSet);
            }

            // The subscription is made only after the existing tile sets have been queued for
            // loading.
            subscription = service.Subscribe(this);

        }

        public MapControlModel Map3Dx { get; }

        private void LoadTileSet(TileSet tileSet, bool isSelected=false)
        {
            _dispatcher.InvokeWithoutBlocking(() =>
            {
                // A tile set can be queued twice, once from the initial load and once from an
                // Added notification, so a known Id is ignored here.
                if (vmDictionary.ContainsKey(tileSet.Config.Id))
                {
                    return;
                }

                var vm = new TileSetMap3DxViewModel(this, tileSet);
                vm.Load();

                vmDictionary.Add(tileSet.Config.Id, vm);

            });
        }


        /// <summary>
        /// `Active` was fixed when the view model was built, so comparing it with `config.Display`
        /// tells whether the display flag has changed since then.
        /// </summary>
        public void HandleChange(TileSet tile)
        {
            var config = tile.Config;
            if (config == null)
                return;

            if (!vmDictionary.TryGetValue(config.Id, out var current))
                return;

            // The flag is unchanged, so the name and color map are applied to the existing layer
            // without rebuilding it.
            if (current.Active == config.Display)
            {
                if (current.Name != config.Name)
                {
                    current.Name = config.Name;

                    if (current.Layer != null)
                    {
                        current.Layer.Name = current.Name;
                    }
                }


                if (current.Layer?.MapData is TerrainControl3DX terrainControl)
                {
                    terrainControl.TerrainShadingConfigurationId = config.ColorMap;
                    // The map is told to pick up the terrain's new shading configuration.
                    current.Layer.Map.ProcessTerrainShadingConfigurationsChange();
                }

                

                return;
            }

            // The flag flipped, for example from shown to hidden. The old layer is disposed and a
            // new view model is loaded. Its `Load` creates a layer only when `Display` is true.
            var isSelected = current.Layer?.IsSelected ?? false;
            current.Dispose();

            vmDictionary.Remove(config.Id);

            LoadTileSet(tile, isSelected);
        }

        public void Dispose()
        {
            subscription.Dispose();
        }

        /// <summary>
        /// Added tile sets go through `LoadTileSet`, which dispatches itself. Modified and Removed
        /// entries are dispatched here. On one dispatcher they are queued in the order Added,
        /// Modified, Removed.
        /// </summary>
        public void OnNext(TilesUpdateArgs value)
        {
            foreach (var t in value.Added)
            {
                LoadTileSet(t);
            }

            foreach (var t in value.Modified)
            {
                _dispatcher.InvokeWithoutBlocking(() => HandleChange(t));
            }


            foreach (var t in value.Removed)
            {
                _dispatcher.InvokeWithoutBlocking(() =>
                {
                    if (vmDictionary.TryGetValue(t.Config.Id, out var vm))
                    {
                        vm.Dispose();
                        vmDictionary.Remove(t.Config.Id);
                    }
                });
            }




        }

        public void OnError(Exception error)
        {
            
        }

        public void OnCompleted()
        {
            
        }
    }

    /// <summary>
    /// Holds the map layer for one tile set. `Layer` is null when the set is not displayed or when
    /// loading it failed.
    /// </summary>
    public class TileSetMap3DxViewModel :  IDisposable
    {
        private TerrainControl3DX terrain;
        private bool isDisposed;

        public TileSetMap3DxViewModel(TileSetsMap3DxViewModel parent, TileSet tileSet)
        {
            Parent = parent;
            TileSet = tileSet;
            Name = tileSet.Config.Name;

           Active = tileSet.Config.Display;

        }

        /// <summary>
        /// Builds a terrain control from the tile set's source, info and terrain data. It then adds
        /// that control as a child data layer, keyed by the tile set's Id, under a group layer
        /// named "Terrains".
        /// </summary>
        public void Load()
        {
            if (!TileSet.Config.Display)
            {
                Layer = null;
                return;
            }

            try
            {
                terrain = TerrainControl3DX.Create(Parent.Map3Dx.MapControl, TileSet.Source, TileSet.Info, TileSet.Terrain);
                terrain.TerrainShadingConfigurationId = TileSet.Config.ColorMap;

                // The group layer is found by its name. If none exists, a new one is added with a
                // random Id.
                var layer = Parent.Map3Dx.Layers.OfType<GroupLayer>()
                    .FirstOrDefault(s => s.Name.Equals("Terrains"));
                if (layer == null)
                {
                    layer = Parent.Map3Dx.AddLayer(Guid.NewGuid(), "Terrains");
                }

                 Layer = layer.AddChildDataLayer(TileSet.Config.Id, TileSet.Config.Name, terrain);
            }
            catch (Exception e)
            {
                // A load error is only traced; the tile set then has no layer.
                Trace.WriteLine("Error loading terrain " + TileSet.Config.Name + " on 3D map: " + e.Message);
                Layer = null;
            }



        }

        public TileSetsMap3DxViewModel Parent { get;  }
        public TileSet TileSet { get; }
        public DataLayer Layer { get; private set; }

        public string Name { get; set; }
        public bool Active { get; }
        /// <summary>
        /// The `isDisposed` flag makes repeat calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
                return;

            isDisposed = true;

            Layer?.Dispose();
            Layer = null;


            

        }
    }
}
