/*
 * Keeps one AisTargetsMap3DViewModel per 3D map. It seeds models from the maps already in
 * Map3DCollection.Instance at construction, then adds or disposes models as the base class reports
 * maps added or removed.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.Ais.Models;
using ElleVo.Maps3D;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3D.ViewModels;

namespace ElleVo.Ais.ViewModels;

internal class AisMap3DCollectionViewModel : Map3DCollectionViewModel
{
    readonly List<AisTargetsMap3DViewModel> mapModels;
    readonly IAisService aisService;

    public AisMap3DCollectionViewModel(IAisService aisService)
    {
        mapModels = new List<AisTargetsMap3DViewModel>();
        this.aisService = aisService;
        foreach (var map3D in Map3DCollection.Instance)
            AddMap(map3D);
    }

    protected override void OnMapAdded(Map3D map3D)
    {
        AddMap(map3D);
    }

    protected override void OnMapRemoved(Map3D map3D)
    {
        // Models are matched by reference to the Map3D they were built for.
        var item = mapModels.FirstOrDefault(i => i.Map3D == map3D);
        if (item != null)
        {
            item.Dispose();
            mapModels.Remove(item);
        }
    }

    void AddMap(Map3D map3D)
    {
        // An exception while building a map's model is caught and ignored. That map then gets no
        // AIS model, and OnMapRemoved finds nothing to dispose for it.
        try
        {
            var model = new AisTargetsMap3DViewModel(map3D, aisService);
            mapModels.Add(model);
        }
        catch
        {
        }
    }
}
