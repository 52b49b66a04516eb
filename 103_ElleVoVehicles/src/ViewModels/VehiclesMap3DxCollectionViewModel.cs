/*
 * Keeps one VehiclesMap3DxViewModel for each Maps3DX map control model. It creates them for the
 * maps in Map3DxCollection at construction and adds one whenever a map is added. When a map is
 * removed, the matching view model is disposed and dropped.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.Maps3DX;
using ElleVo.Maps3DX.ViewModels;

namespace ElleVo.Vehicles.ViewModels
{
    /// <inheritdoc />
    public class VehiclesMap3DxCollectionViewModel : Map3DxCollectionViewModel
    {
        private readonly IVehicleService vehicleService;
        /// <summary>
        /// One entry per map. A map whose view model failed to construct has no entry.
        /// </summary>
        private readonly List<VehiclesMap3DxViewModel> mapModels = new List<VehiclesMap3DxViewModel>();

        /// <inheritdoc />
        public VehiclesMap3DxCollectionViewModel(IVehicleService vehicleService)
        {
            this.vehicleService = vehicleService;
            foreach (var map3Dx in Map3DxCollection.Instance)
            {
                AddMap(map3Dx);
            }
        }

        /// <inheritdoc />
        protected override void OnMapAdded(MapControlModel map3D)
        {
            AddMap(map3D);
        }

        /// <inheritdoc />
        protected override void OnMapRemoved(MapControlModel map3D)
        {
            // Matches by map reference; only the first match is disposed and removed.
            var existing = mapModels.FirstOrDefault(i => i.Map3Dx == map3D);
            if (existing != null)
            {
                existing.Dispose();
                mapModels.Remove(existing);
            }
        }

        private void AddMap(MapControlModel map3D)
        {
            try
            {
                // The view model adds its own "Vehicles" layer to the map and starts loading the
                // vehicles. If it throws, the exception is swallowed and nothing is added to the
                // list.
                var vm = new VehiclesMap3DxViewModel(map3D, vehicleService);
                mapModels.Add(vm);
            }
            catch
            {
                // ignored
            }
        }
    }
}
