/*
 * Adds an "AIS Targets" layer at z-index 10 to each 2D map and keeps a layer view-model for each.
 * Maps already present are handled at construction and maps added later through the override.
 * Projection changes are passed on to every such layer view-model.
 */
using ElleVo.Ais.Models;
using System.Linq;
using ElleVo.Maps.ViewModels;
using ElleVo.Maps;

namespace ElleVo.Ais.ViewModels
{
    /// <summary>
    /// View-model for managing collection of <see cref="IAisTarget"/> <see cref="MapLayerViewModel"/>.
    /// </summary>
    internal class AisTargetsMapCollectionViewModel : MapCollectionViewModel
    {
        private readonly IAisService aisService;

        public AisTargetsMapCollectionViewModel(IAisService aisService)
        {
            this.aisService = aisService;

            // Iterates over an array copy, so maps added while this loop runs do not disturb it.
            foreach (var map in MapCollection.Instance.ToArray())
            {
                AddMap(map);
            }
        }

        protected override void OnMapAdded(Map map)
        {
            AddMap(map);
        }

        protected void ProjectConfigurationChanged()
        {
            foreach (var layer in ViewModels.OfType<AisTargetsMapLayerViewModel>())
            {
                layer.HandleProjectionChanged();
            }
        }

        private void AddMap(Map map)
        {
            try
            {
                var mapLayer = map.CreateMapLayer("AIS Targets");
                mapLayer.ZIndex = 10;
                map.AddLayer(mapLayer);
                ViewModels.Add(new AisTargetsMapLayerViewModel(aisService, mapLayer));
            }
            catch
            {
            }
        }
    }
}
