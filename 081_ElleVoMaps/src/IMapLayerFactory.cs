/*
 * Builds a map layer view model for a given map.
 */
using ElleVo.Maps.ViewModels;

namespace ElleVo.Maps
{
    public interface IMapLayerFactory
    {
        MapLayerViewModel CreateMapLayerViewModel(Map map);
    }
}
