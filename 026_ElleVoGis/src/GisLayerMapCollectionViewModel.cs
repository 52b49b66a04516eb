/*
 * Gives each map a GIS layer with its own layer manager. Maps already in the global map collection
 * are handled in the constructor, and maps added later arrive through OnMapAdded. Each map gets a
 * new layer named "GIS" at ZIndex 1, and a GisLayerManager for it is added to ViewModels.
 */
using System;
using System.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Gis.Layers;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;

namespace ElleVo.Gis;

internal class GisLayerMapCollectionViewModel : MapCollectionViewModel
{
    private readonly IGisLayerService gisLayerService;

    public GisLayerMapCollectionViewModel(IGisLayerService gisLayerService)
    {
        this.gisLayerService = gisLayerService ?? throw new ArgumentNullException();

        // ToArray loops over a copy of the current maps rather than over the live collection.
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
        var gisLayer = map.CreateMapLayer("GIS");
        gisLayer.ZIndex = 1;
        map.AddLayer(gisLayer);
        
        ViewModels.Add(new GisLayerManager(gisLayerService, gisLayer));
    }
}
