/*
 * Adds a "PressureCaps" layer with ZIndex 10 to each map and wraps it in a
 * PressureCapsMapLayerViewModel fed by the provider. Maps that exist at construction are handled
 * in the constructor and later ones through OnMapAdded. ProjectConfigurationChanged redraws every
 * such layer view model.
 */
using System.Linq;

using ElleVo.Maps;
using ElleVo.Maps.ViewModels;

namespace ElleVo.SubseaStructures.ViewModels
{
    public class PressureCapsMapCollectionViewModel : MapCollectionViewModel
    {
        private readonly IPressureCapsProvider pressureCapsProvider;
        public PressureCapsMapCollectionViewModel(IPressureCapsProvider pressureCapsProvider)
        {
            this.pressureCapsProvider = pressureCapsProvider;
            // Enumerates a snapshot copy of the map collection.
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
            foreach (PressureCapsMapLayerViewModel viewModel in this.ViewModels.OfType<PressureCapsMapLayerViewModel>())
            {
                viewModel.Redraw();
            }
        }
        private void AddMap(Map map)
        {
            // Errors are swallowed. If the failure happens after AddLayer, the map keeps the layer
            // but gets no view model for it.
            try
            {
                var layer = map.CreateMapLayer("PressureCaps");
                layer.ZIndex = 10;
                map.AddLayer(layer);
                ViewModels.Add(new PressureCapsMapLayerViewModel(pressureCapsProvider, layer));
            }
            catch
            {
            }

        }
    }
}
