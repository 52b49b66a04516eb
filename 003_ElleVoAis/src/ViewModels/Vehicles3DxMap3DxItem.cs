/*
 * Keeps an "AIS" group layer on one 3D map in step with the AIS service, with one item per MMSI.
 * Service events are handled on the constructing dispatcher, and each value from the map
 * observable runs Update on every item. Because loads are asynchronous, a per-MMSI token in
 * pendingLoads decides whether a finished load is still wanted. Dispose makes later loads return
 * early.
 */
using ElleVo.Ais.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps3DX;
using ElleVo.Maps3DX.Data.Models;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3DX.ViewModels;
using ElleVo.Modules.Ribbon.Models;
using System;
using System.Linq;
using System.Windows;

namespace ElleVo.Ais.ViewModels
{
    internal class Vehicles3DxMap3DxItem : IUpdateable3DxMapItem, IDisposable, IObserver<bool>, IHavePriority
    {
        private readonly IAisService aisService;
        private readonly GroupLayer layer;
        private readonly System.Windows.Threading.Dispatcher dispatcher;
        private IDisposable subscription;

        public Vehicles3DxMap3DxItem(MapControlModel map3Dx, IAisService aisService)
        {
            // When the application has a UI thread, construction must happen on it. That thread's
            // dispatcher is then captured for all later event handling.
            Application.Current?.Dispatcher?.VerifyAccess();
            dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            Map3Dx = map3Dx;
            this.aisService = aisService;
            layer = map3Dx.AddLayer(aisService.Id, "AIS");
            this.aisService.TargetAdded += OnAisServiceTargetAdded;
            this.aisService.TargetRemoved += OnAisServiceTargetRemoved;
            this.aisService.ConfigChanged += OnAisServiceConfigChanged;
            // Not awaited: existing targets load in the background while construction finishes and
            // the map subscription is made.
            LoadVehiclesAsync();
            subscription = map3Dx.Subscribe(this);
        }

        #region Process ais state messages

        private void OnAisServiceTargetAdded(object sender, AisTargetEventArgs e)
        {
            dispatcher.InvokeWithoutBlocking(() =>
            {
                LoadVehicleAsync(e.AisTarget);
            });
        }

        private void OnAisServiceTargetRemoved(object sender, AisTargetEventArgs e)
        {
            dispatcher.InvokeWithoutBlocking(() =>
            {
                RemoveItem(e.AisTarget.Mmsi);
            });
        }

        private void OnAisServiceConfigChanged(object sender, EventArgs e)
        {
            dispatcher.InvokeWithoutBlocking(LoadChanges);
        }

        #endregion

        #region Implementation

        public MapControlModel Map3Dx { get; }

        private void LoadChanges()
        {
            // For each target: a target with no static config is removed. An existing item whose
            // graphics config no longer equals the current one is removed and reloaded. A target
            // with no item is loaded. Reloaded and new models are marked as selected.
            foreach (var vehicleState in aisService.Items)
            {
                if (vehicleState.AisStaticConfig == null)
                {
                    RemoveItem(vehicleState.Mmsi);
                }
                else if (vehicleState.AisStaticConfig != null)
                {
                    if (vmDictionary.TryGetValue(vehicleState.Mmsi, out var item))
                    {
                        if (!item.GraphicsConfig.Equals(vehicleState.AisStaticConfig.Config))
                        {
                            RemoveItem(vehicleState.Mmsi);
                            // The reload is not awaited, so several reloads can be in flight at
                            // once. The pending token keeps only the latest one for each MMSI.
                            LoadVehicleAsync(vehicleState, true);
                        }
                    }
                    else
                    {
                        LoadVehicleAsync(vehicleState, true);
                    }
                }
            }
        }

        private async System.Threading.Tasks.Task LoadVehiclesAsync()
        {
            // Loads one target at a time in ascending MMSI order, skipping targets without static
            // config.
            foreach (var state in aisService.Items.Where(i => i.AisStaticConfig != null).OrderBy(s => s.Mmsi))
            {
                await LoadVehicleAsync(state);
            }
        }

        private void RemoveItem(uint mmsi)
        {
            // Dropping the token makes any in-flight load for this MMSI discard its result when it
            // finishes.
            pendingLoads.Remove(mmsi);
            if (vmDictionary.TryGetValue(mmsi, out var item))
            {
                item.Dispose();
                vmDictionary.Remove(mmsi);
            }
        }

        public async System.Threading.Tasks.Task LoadVehicleAsync(IAisTarget aisTarget, bool isSelected = false)
        {
            Application.Current?.Dispatcher.VerifyAccess();


            var staticConfig = aisTarget.AisStaticConfig;
            if (staticConfig == null || isDisposed)
                return;
            var loadToken = new object();
            // The new token replaces any earlier one for this MMSI, so an earlier load still in
            // flight will see a mismatch and dispose its item.
            pendingLoads[aisTarget.Mmsi] = loadToken;

            DataLayer vehicleLayer = null;
            var positioning = aisTarget.GetVehiclePositioning();
            // If there is no model file, the positioning is invalid, or adding the layer throws,
            // the item is still created with a null layer. It is then tracked but draws nothing.
            if (String.IsNullOrEmpty(staticConfig.Visual3DObject.GetFile()) ||
                !positioning.IsValid())
                vehicleLayer = null;
            else
            {
                try
                {
                    Guid modelId = aisTarget.Id;

                    vehicleLayer = await MapLayersHelper.AddModelChildLayerAsync(layer, modelId,
                        aisTarget.Name,
                        aisTarget.AisStaticConfig.Visual3DObject.GetFile(),
                        aisTarget.GetVehiclePositioning());
                    vehicleLayer.IsSelected = isSelected;
                }
                catch
                {
                    vehicleLayer = null;
                }
            }
            var item = new Vehicle3DxMap3DxItem(this, vehicleLayer, aisTarget);
            // Example: load A for MMSI 5 is awaiting when RemoveItem(5) or Dispose clears its
            // token, or load B stores its own. When A resumes, the token is missing or different,
            // so A's item is disposed and not added.
            if (!pendingLoads.TryGetValue(aisTarget.Mmsi, out var current) || current != loadToken)
            {
                item.Dispose();
                return;
            }
            pendingLoads.Remove(aisTarget.Mmsi);
            vmDictionary.Add(aisTarget.Mmsi, item);
        }
        #endregion

        // Layer managing
        private readonly System.Collections.Generic.Dictionary<uint, Vehicle3DxMap3DxItem>
            vmDictionary = new System.Collections.Generic.Dictionary<uint, Vehicle3DxMap3DxItem>();
        private readonly System.Collections.Generic.Dictionary<uint, object>
            pendingLoads = new System.Collections.Generic.Dictionary<uint, object>();
        private bool isDisposed;

        public void Dispose()
        {
            aisService.TargetAdded -= OnAisServiceTargetAdded;
            aisService.TargetRemoved -= OnAisServiceTargetRemoved;
            aisService.ConfigChanged -= OnAisServiceConfigChanged;
            isDisposed = true;
            subscription?.Dispose();
            pendingLoads.Clear();

            foreach (var item in vmDictionary)
                item.Value.Dispose();

            layer.Dispose();
        }

        public void Update()
        {
            try
            {
                // Iterates over an array copy, so changes to the dictionary during the pass do not
                // break enumeration. Any exception ends this pass and is only traced.
                foreach (var item in vmDictionary.Values.ToArray())
                {
                    item.Update();
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e);
            }
        }

        #region IHavePriority

        /// <summary>
        /// Every value from the map observable, true or false, starts an update pass.
        /// </summary>
        public void OnNext(bool value)
        {
            Update();
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }

        public int Priority { get; }

        #endregion
    }
}
