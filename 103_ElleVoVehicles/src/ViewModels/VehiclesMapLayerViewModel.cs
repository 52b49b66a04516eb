/*
 * Keeps one VehicleMapLayerViewModel and child map layer for each vehicle of a provider. These are
 * created for the provider's existing vehicles at construction, and added or removed as the
 * provider raises CollectionChanged. Dispose removes every current vehicle's layer and view model
 * by id, then detaches from the provider.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ElleVo.Vehicles.Events;
using ElleVo.Maps;
using static ElleVo.Maps.Extensions;
using ElleVo.Maps.ViewModels;
using ElleVo.Vehicles;

using System.Xml.Linq;

namespace ElleVo.Vehicles.ViewModels {
	public class VehiclesMapLayerViewModel: MapLayerViewModel {
		private IVehicleProvider			vehicleProvider;
		internal const string SerializationName = "Vehicles";

		public VehiclesMapLayerViewModel(MapLayer mapLayer, IVehicleProvider vehicleProvider): base(mapLayer) {
			// Assigning through the property subscribes to CollectionChanged before the initial
			// vehicles are added.
			VehicleProvider = vehicleProvider;
			foreach (var vehicle in vehicleProvider.Vehicles) {
				AddVehicleEntity(vehicle);
			}
		}

		private IVehicleProvider VehicleProvider
		{
			get => vehicleProvider;
			// Assigning the same provider again does nothing, so the handler is never attached
			// twice; assigning null only detaches.
			set {
				if (vehicleProvider != value) {
					if (vehicleProvider != null) {
						vehicleProvider.CollectionChanged -= OnVehicleCollectionChanged;
					}
					vehicleProvider = value;
					if (vehicleProvider != null) {
						vehicleProvider.CollectionChanged += OnVehicleCollectionChanged;
					}
				}
			}
		}

		private void OnVehicleCollectionChanged(object sender, VehicleCollectionChangedEventArgs e) {
			// Event types other than Added and Removed are ignored.
			switch (e.EventType) {
				case VehicleCollectionChangedEventType.Added:
					AddVehicleEntity(e.Vehicle);
					break;
				case VehicleCollectionChangedEventType.Removed:
					RemoveVehicleEntity(e.Vehicle);
					break;
			}
		}

		private void AddVehicleEntity(Vehicle vehicle) {
			// The child layer is keyed by the vehicle id, which is what RemoveVehicleEntity and
			// Dispose use to find it.
			var mapLayer = MapLayer.CreateMapLayer(vehicle.Name, vehicle.Id);
			var viewModel = new VehicleMapLayerViewModel(mapLayer, vehicle, vehicleProvider.Settings, vehicleProvider.FileSyncService);
			AddMapLayerViewModel(viewModel);
			MapLayer.AddMapLayer(mapLayer);
		}

		private void RemoveVehicleEntity(Vehicle vehicle) {
			// A removal event without a vehicle is ignored.
			if (vehicle != null) {
				MapLayer.RemoveMapLayer(vehicle.Id);
				RemoveMapLayerViewModel(vehicle.Id);
			}
		}

		private void RemoveVehicleLayer(Vehicle vehicle) {
			var mapLayer = MapLayer.MapLayers.FirstOrDefault(i => i.LayerName == vehicle.Name);
			if (mapLayer != null) {
				MapLayer.MapLayers.Remove(mapLayer);
			}
		}

		public override XName XName => SerializationName;

		public override void Dispose() {
			// This removes layers for the provider's current vehicles, so it must run before the
			// provider is set to null.
			foreach (var vehicle in vehicleProvider.Vehicles) {
				MapLayer.RemoveMapLayer(vehicle.Id);
				RemoveMapLayerViewModel(vehicle.Id);
			}
			VehicleProvider = null;
			base.Dispose();
		}
	}

}
