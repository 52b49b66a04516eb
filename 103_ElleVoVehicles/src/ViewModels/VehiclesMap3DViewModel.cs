/*
 * Creates a "Vehicles" layer on one Map3D and gives each vehicle from the provider its own
 * VehicleMap3DViewModel on that layer. The initial vehicles are loaded in name order, and then the
 * provider's Added and Removed events keep the list in step. Each per-vehicle view model starts
 * loading its 3D model in its constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Maps3D.Models;
using ElleVo.Vehicles.Events;

namespace ElleVo.Vehicles.ViewModels
{
    public class VehiclesMap3DViewModel : IDisposable
    {
        private LayerControl layer;
        private IVehicleProvider vehicleProvider;
        private List<VehicleMap3DViewModel> vmList;

        public VehiclesMap3DViewModel(Map3D map3D, IVehicleProvider vehicleProvider)
        {
            this.Map3D = map3D;
            this.vehicleProvider = vehicleProvider;
            layer = map3D.CreateLayer("Vehicles");
            vmList = new List<VehicleMap3DViewModel>();

            LoadVehicles();
            // The subscription is made after the initial load, so vehicles already loaded are not
            // added a second time by an event.
            this.vehicleProvider.CollectionChanged += OnVehicleCollectionChanged;
        }

        public Map3D Map3D { get; private set; }

        private void OnVehicleCollectionChanged(object sender, VehicleCollectionChangedEventArgs e)
        {
            // Event types other than Added and Removed are ignored.
            switch (e.EventType)
            {
                case VehicleCollectionChangedEventType.Added:
                    LoadVehicle(e.Vehicle);
                    break;
                case VehicleCollectionChangedEventType.Removed:
                    RemoveVehicle(e.Vehicle);
                    break;                
            }
        }

        private bool LoadVehicles()
        {
            foreach (var vehicle in vehicleProvider.Vehicles.OrderBy(s => s.Name))
            {
                LoadVehicle(vehicle);
            }
            return true;
        }

        private void LoadVehicle(Vehicle vehicle)
        {
            try
            {
                // The constructor assigns Vehicle, which subscribes to the vehicle's events and
                // starts loading its model.
                var viewModel = new VehicleMap3DViewModel(layer, vehicle, vehicleProvider.FileSyncService);
                if (viewModel != null)
                {
                    vmList.Add(viewModel);
                }
            }
            catch (Exception)
            {
            }
        }        

        private void RemoveVehicle(Vehicle vehicle)
        {
            // ToArray takes a snapshot so vmList can be modified inside the loop; every entry with
            // a matching Id is disposed and removed.
            var existing = vmList.Where(i=>i.Vehicle.Id == vehicle.Id).ToArray();
            foreach(var viewModel in existing)
            {
                viewModel.Dispose();
                vmList.Remove(viewModel);
            }
        }

        public void Dispose()
        {
            // Detaches from the provider so later Added or Removed events no longer reach this
            // map.
            vehicleProvider.CollectionChanged -= OnVehicleCollectionChanged;            
        }        
    }
}
