/*
 * Adds or removes this object's map content under a given parent layer.
 */
using ElleVo.Maps.ViewModels;

namespace ElleVo.Calculations.Models
{
    public interface IHaveMapLayer
    {
        void AddToMap(MapLayerViewModel parentMapLayerViewModel);
        void RemoveFromMap(MapLayerViewModel parentMapLayerViewModel);
    }
}
