/*
 * Gives every map, present and later, one Guidance layer, plus one layer view model per guidance
 * service on that layer. The constructor covers the maps already in MapCollection.Instance, and
 * OnMapAdded covers maps added afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.Guidance.Models;
using ElleVo.Maps;

namespace ElleVo.Guidance.ViewModels
{
    public class GuidanceMapCollectionViewModel : MapCollectionViewModel
    {
        #region FIELDS

        private readonly IEnumerable<IGuidanceServiceEx> services;

        #endregion
        #region CTORS

        public GuidanceMapCollectionViewModel(IEnumerable<IGuidanceServiceEx> services)
        {
            this.services = services;

            // Iterates a snapshot array of the maps that exist now.
            foreach (Map m in MapCollection.Instance.ToArray())
                AddMap(m);
        }

        #endregion

        #region OVERRIDES

        protected override void OnMapAdded(Map map)
        {
            AddMap(map);
        }

        #endregion

        #region METHODS

        private void AddMap(Map map)
        {
            var layer = map.CreateMapLayer(LocalizedResources.Strings.ResourceManager.GetString("Guidance"), null);
            // All services on a map share this single layer, drawn at Z-index 250.
            layer.ZIndex = 250;
            map.AddLayer(layer);

            foreach (var service in services)
                ViewModels.Add(new GuidanceServiceMapLayerViewModel(layer, service));
        }

        #endregion
    }
}
