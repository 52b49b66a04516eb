using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ElleVo.Common.Extensions;
using ElleVo.Framework.Results;
using ElleVo.Maps3DX;
using ElleVo.Maps3DX.Data.Models;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Vehicles.Events;

namespace ElleVo.Vehicles.ViewModels
{
    /// <summary>
    /// Read the current vehicles and add and maintain them on the Map3Dx instance.
    /// </summary>
    public class VehiclesMap3DxViewModel : IDisposable
    {
        /// <summary>
        /// One view model per vehicle id; a second add for the same id would throw in
        /// Dictionary.Add.
        /// </summary>
        private readonly IVehicleService vehicleService;
        private readonly GroupLayer layer;
        private readonly Dictionary<Guid, VehicleMap3DxViewModel> vmDictionary = new Dictionary<Guid, VehicleMap3DxViewModel>();

        /// <summary>
        /// Create the per Map3DX instance viewmodel.
        /// </summary>
        /// <param name="map3Dx"></param>
        /// <param name="vehicleService"></param>
        public VehiclesMap3DxViewModel(MapControlModel map3Dx, IVehicleService vehicleService)
        {
            // Must be built on the UI thread, because it adds layers and keeps a dictionary shared
            // with UI-thread events.
            Application.Current?.Dispatcher?.VerifyAccess();
            Map3Dx = map3Dx;
            this.vehicleService = vehicleService;
            layer = map3Dx.AddLayer(vehicleService.Id, "Vehicles");
            vehicleService.CollectionChanged += OnVehicleCollectionChanged;
            // Loading is not awaited; vehicles appear one by one after the constructor returns.
            _ = LoadVehiclesAsync();
        }

        /// <summary>
        /// Possess <see cref="Map3Dx"/> references.
        /// </summary>
        public MapControlModel Map3Dx { get; }

        private void OnVehicleCollectionChanged(object sender, VehicleCollectionChangedEventArgs e)
        {
            Application.Current?.Dispatcher?.VerifyAccess();
            try
            {
                // On Removed an existing entry for the id is disposed and dropped, but no new one is
                // loaded here.
                if (e.EventType == VehicleCollectionChangedEventType.Removed)
                {
                    //Remove existing
                    //The vmDictionary will be cleared upon Sim Stop as the Map3D is recreated.
                    if (e.Vehicle != null)
                    {
                        if (vmDictionary.TryGetValue(e.Vehicle.Id, out var removeViewModel))
                        {
                            removeViewModel.Dispose();
                            vmDictionary.Remove(e.Vehicle.Id);
                        }
                    }                        
                }
                else if (e.EventType == VehicleCollectionChangedEventType.Added)
                {
                    // On Added a vehicle is loaded and selected, but only if its id is not
                    // already present.
                    if (e.Vehicle == null)
                    {
                        return;
                    }

                    if (vmDictionary.ContainsKey(e.Vehicle.Id))
                    {
                        return;
                    }

                    _ = LoadVehicleAsync(e.Vehicle, true);  
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Awaits each vehicle in name order so layers are added one at a time.
        /// </summary>
        private async Task LoadVehiclesAsync()
        {
            foreach (var vehicle in vehicleService.Vehicles.OrderBy(s => s.Name))
            {
                await LoadVehicleAsync(vehicle); //We work here but prefer to bulk add the layers
            }
        }

        /// <summary>
        /// Add the vehicle for this Map3Dx instance.
        /// </summary>
        /// <param name="vehicle"></param>
        /// <param name="isSelected"></param>
        public async Task LoadVehicleAsync(Vehicle vehicle, bool isSelected = false)
        {
            // Must run on the UI thread; the dictionary is changed after the await without
            // locking.
            Application.Current?.Dispatcher.VerifyAccess();

            DataLayer vehicleLayer;
            // A vehicle with no model file gets a null layer, but still an entry so its label can
            // be shown.
            if (string.IsNullOrEmpty(vehicle.Visual3DObject.GetFile()))
            {
                vehicleLayer = null;
            }
            else
            {
                try
                {
                    var positioning = VehicleMapHelpers.GetVehiclePositioning(vehicle);
                    var labelInfo = new DataLayerLabelInfo(vehicle.VehicleLabel3D(),
                        positioning.Location);
                    var vehicleId = vehicle.Id;
                    vehicleLayer = await MapLayersHelper.AddModelChildLayerAsync(layer, vehicleId,
                        vehicle.Name,
                        vehicle.Visual3DObject.GetFile(), positioning, new VehicleMenuProvider(vehicle), labelInfo);
                }
                catch (Exception)
                {
                    vehicleLayer = null;
                }

                if (vehicleLayer != null)
                {
                    vehicleLayer.IsSelected = isSelected;
                }
            }

            //Pass a null vehicle layer tell the Map3Dx control the 3Dmodel could not be located but allow the 3D label to be created                
            var viewModel = new VehicleMap3DxViewModel(this, vehicleLayer, vehicle);
            // Throws if the id was added during the await; the fire-and-forget callers drop that
            // exception.
            vmDictionary.Add(vehicle.Id, viewModel);
        }

        /// <summary>
        /// Change a viewmodels configuration or remove and add.
        /// </summary>
        /// <param name="vehicle"></param>
        public void HandleVehicleChange(Vehicle vehicle)
        {
            if (vehicle is null)
            {
                // Vehicles not on this map are ignored.
                return;
            }

            Application.Current?.Dispatcher?.InvokeIfRequired(() =>
            {
                if (!vmDictionary.TryGetValue(vehicle.Id, out var viewModel))
                {
                    return;
                }

                if (viewModel.FilePath == vehicle.Visual3DObject.GetFile())
                {
                    if (viewModel.Name != vehicle.Name)
                    {
                        viewModel.Name = vehicle.Name;
                        if (viewModel.VehicleLayer != null)
                        {
                            viewModel.VehicleLayer.Name = viewModel.Name;
                        }
                    }

                    if (viewModel.VehicleLayer != null)
                    {
                        // Update all configurable properties
                        var positioning = VehicleMapHelpers.GetVehiclePositioning(vehicle);
                        MapLayersHelper.UpdateModelPositioning(viewModel.VehicleLayer, positioning);
                        viewModel.VehicleLayer.LabelInfo = new DataLayerLabelInfo(viewModel.Vehicle.VehicleLabel3D(),
                            positioning.Location);
                    }
                }
                else
                {
                    // Remove and add a new layer because the model has changed
                    var isSelected = viewModel.VehicleLayer?.IsSelected ?? false;
                    viewModel.Dispose();
                    vmDictionary.Remove(vehicle.Id);
                    _ = LoadVehicleAsync(vehicle, isSelected);
                }
            });
        }

        /// <inheritdoc />
        public void Dispose()
        {            
            vehicleService.CollectionChanged -= OnVehicleCollectionChanged;
            // Each vehicle view model is disposed before the group layer that holds their layers.
            foreach (var kvp in vmDictionary)
            {
                kvp.Value.Dispose();
            }

            layer.Dispose();
        }
    }
}
