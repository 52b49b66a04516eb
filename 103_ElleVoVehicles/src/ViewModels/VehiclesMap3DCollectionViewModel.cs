/*
 * Keeps one VehiclesMap3DViewModel for each Map3D in the shared collection. It creates them for
 * maps that already exist at construction and adds one whenever a map is added. When a map is
 * removed, the matching view model is disposed and dropped.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.Maps3D;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3D.ViewModels;

namespace ElleVo.Vehicles.ViewModels
{
    public class VehiclesMap3DCollectionViewModel : Map3DCollectionViewModel
    {
        private IVehicleService vehicleService;
        /// <summary>
        /// One entry per map. A map whose view model failed to construct has no entry.
        /// </summary>
        private List<VehiclesMap3DViewModel> mapModels;

        public VehiclesMap3DCollectionViewModel(IVehicleService vehicleService)
        {
            this.vehicleService = vehicleService;
            mapModels = new List<VehiclesMap3DViewModel>();
            foreach (var map3D in Map3DCollection.Instance)
            {
                AddMap(map3D);
            }
        }
        protected override void OnMapAdded(Map3D map3D)
        {
            AddMap(map3D);
        }
        protected override void OnMapRemoved(Map3D map3D)
        {
            // Matches by Map3D reference, and only the first match is disposed.
            var existing = mapModels.FirstOrDefault(i => i.Map3D == map3D);
            if (existing != null)
            {
                existing.Dispose();
                mapModels.Remove(existing);
            }
        }
        private void AddMap(Map3D map3D)
        {
            // Any exception while building a map's view model is swallowed, so that map gets no
            // vehicles and nothing is added to the list.
            try
            {
                var vm = new VehiclesMap3DViewModel(map3D, vehicleService);
                mapModels.Add(vm);
            }
            catch
            {
            }
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
