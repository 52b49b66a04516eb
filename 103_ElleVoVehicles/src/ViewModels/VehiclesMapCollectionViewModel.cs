using System.Linq;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;

namespace ElleVo.Vehicles.ViewModels
{
    /// <summary>
    /// Encapuslates the Vehicles Map Collection View Model
    /// </summary>
    public class VehiclesMapCollectionViewModel : MapCollectionViewModel
    {
        private IVehicleProvider vehicleProvider;

        /// <summary>
        /// Create an instance of a <see cref="VehiclesMapCollectionViewModel"/>
        /// </summary>
        /// <param name="vehicleProvider">The <see cref="IVehicleProvider"/> to use to source vehicles</param>
        public VehiclesMapCollectionViewModel(IVehicleProvider vehicleProvider)
        {
            this.vehicleProvider = vehicleProvider;

            // Iterates over a snapshot taken with ToArray, so maps added during the loop do not
            // disturb the enumeration.
            foreach (var map in MapCollection.Instance.ToArray())
                AddMap(map);
        }

        /// <summary>
        /// Handler for when a new map is to be added to the collection
        /// </summary>
        /// <param name="map">The new <see cref="Map"/></param>
        protected override void OnMapAdded(Map map)
        {
            AddMap(map);
        }

        private void AddMap(Map map)
        {
            // Create the map layer for this map view model and assign
            var mapLayer = map.CreateMapLayer(LocalizedResources.Strings.Vehicles,null); 
            // The ZIndex is fixed at 100 for the vehicles layer.
            mapLayer.ZIndex = 100;
            map.AddLayer(mapLayer);
            ViewModels.Add(new VehiclesMapLayerViewModel(mapLayer, vehicleProvider));
        }
    }
}
