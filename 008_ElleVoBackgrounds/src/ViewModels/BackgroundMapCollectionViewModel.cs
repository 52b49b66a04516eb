/*
 * Gives every map its own backgrounds map layer at z-index 2, together with a layer view model
 * bound to the shared background service. This covers the maps already in MapCollection.Instance
 * at construction and each map added later.
 */
using System;
using System.Linq;
using ElleVo.Maps;
using ElleVo.Backgrounds.Models;
using ElleVo.Maps.ViewModels;

namespace ElleVo.Backgrounds.ViewModels
{
    public class BackgroundMapCollectionViewModel : MapCollectionViewModel
    {
        private readonly IMapBackgroundService mapBackgroundsService;

        public BackgroundMapCollectionViewModel(IMapBackgroundService mapBackgroundService)
        {
            // A null service makes construction fail at once, instead of failing later inside each
            // layer view model.
            this.mapBackgroundsService = mapBackgroundService ?? throw new ArgumentNullException(nameof(mapBackgroundService));

            // ToArray takes a snapshot, so the loop does not run over the live collection.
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
            ///-----------------------------------------------
            /// Add a MapLayerModel for the background
            ///-----------------------------------------------
            var layer = map.CreateMapLayer(LocalizedResources.Strings.Backgrounds);
            // The render service's off-screen map uses the same z-index 2, so both maps stack the
            // backgrounds layer the same way.
            layer.ZIndex = 2;
            map.AddLayer(layer);
            ViewModels.Add(new BackgroundsMapLayerViewModel(layer, mapBackgroundsService));
        }

    }
}
