/*
 * Adds a waypoint layer to every map, both those that exist at construction and any added later,
 * each managed by its own WaypointLayerManager. The constructor walks the current map collection,
 * and OnMapAdded handles new maps the same way.
 */
namespace ElleVo.Waypoints.ViewModels
{
    using System.Linq;
    using System.Windows;

    using Common.Extensions;

    using Framework.Framework;

    using Maps;
    using Maps.ViewModels;

    using Waypoints.LocalizedResources;
    public class WaypointsMapCollectionViewModel : MapCollectionViewModel
    {
        private readonly IWaypointService waypointService;
        private readonly IFileSyncService fileSyncService;

        public WaypointsMapCollectionViewModel(IWaypointService waypointService)
        {
            this.waypointService = waypointService;
            this.fileSyncService = waypointService.FileSyncService;
            // ToArray takes a snapshot, so changes to the collection during the loop do not break
            // the enumeration.
            foreach (Map map in MapCollection.Instance.ToArray())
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
            MapLayer mapLayer = map.CreateMapLayer(Strings.Waypoints);
            // Drawn at z-index 50, with hit testing enabled on the layer.
            mapLayer.ZIndex = 50;
            mapLayer.IsHitTestVisible = true;

            map.AddLayer(mapLayer);

            // The manager fills the layer from the service at once and then follows its changes.
            ViewModels.Add(new WaypointLayerManager(waypointService, mapLayer));
        }
    }
}
