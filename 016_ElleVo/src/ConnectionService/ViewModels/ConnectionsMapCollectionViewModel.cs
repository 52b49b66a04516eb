/*
 * Gives every 2D map a connections layer, covering the maps present at construction and any added
 * later. Each layer is created under the connections serialization name, configured, attached to
 * its map and wrapped in a ConnectionsMapLayerViewModel that is added to ViewModels.
 */
namespace ElleVo.ConnectionService.ViewModels
{
    using System.Linq;

    using ElleVo.Maps;
    using ElleVo.ConnectionService.Interfaces;

    public class ConnectionsMapCollectionViewModel : MapCollectionViewModel
    {
        IConnectionService connectionService;

        public ConnectionsMapCollectionViewModel(IConnectionService connectionService)
        {
            this.connectionService = connectionService;

            // The collection is copied with ToArray before looping.
            foreach (var map in MapCollection.Instance.ToArray())
            {
                AddMap(map);
            }
        }

        protected override void OnMapAdded(Map map)
        {
            AddMap(map);
        }

        private void AddMap(Map map)
        {
            var mapLayer = map.CreateMapLayer(
                ConnectionsMapLayerViewModel.SerializationName, null);

            // The z-order and hit testing are set before the layer is attached to the map.
            mapLayer.ZIndex = 70;
            mapLayer.IsHitTestVisible = true;

            map.AddLayer(mapLayer);

            var mapVM = new ConnectionsMapLayerViewModel(mapLayer, connectionService);

            ViewModels.Add(mapVM);
        }
    }
}
