/*
 * Builds the list of layer check-box trees shown when configuring a map's layers, and saves the
 * map's configuration when the screen deactivates. Each read of Entities rebuilds the list from
 * the map's current layers plus the viewport's overlay layer.
 */
using System.Collections.ObjectModel;
using System.Linq;

using Caliburn.Micro;

namespace ElleVo.Maps.ViewModels
{
    public class ConfigureEntitiesViewModel : Screen
    {
        readonly Map map;
        readonly ObservableCollection<MapEntityViewModel> entities;

        public ConfigureEntitiesViewModel(Map map)
        {
            DisplayName = "Configure Map Layers";
            this.map = map;
            entities = new ObservableCollection<MapEntityViewModel>();
        }

        public ObservableCollection<MapEntityViewModel> Entities
        {
            get
            {
                // The working list is cleared on every read, so earlier reads never leave
                // duplicates in it.
                entities.Clear();
                foreach (var layer in map.Layers)
                {
                    // Hidden layers must always be shown on the map.
                    // They cannot be shown/hidden by the user.
                    if (!layer.IsHidden)
                    {
                        var mapEntity = new MapEntityViewModel(layer);                        
                        // Layers with no child layers are left out of the list.
                        if (mapEntity.Children.Any())
                            entities.Add(mapEntity);
                    }
                }

                var overlayMapEntity = new MapEntityViewModel(map.Viewport.OverlayLayer, null);
                if (overlayMapEntity.Children.Any())
                    entities.Add(overlayMapEntity);

                // A new sorted collection is returned on each read, e.g. layers named Roads and
                // Areas come back as Areas, Roads; the field holds only the unsorted working list.
                return new ObservableCollection<MapEntityViewModel>(entities.OrderBy(i => i.Name));
            }
        }

        protected override void OnDeactivate(bool close)
        {
            map.SaveConfig();
        }
    }
}
