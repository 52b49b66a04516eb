/*
 * Exported through MEF as a map layer factory. For a given map it adds a new "GIS" layer at ZIndex
 * 1 and returns a GisLayerMapLayerViewModel that fills that layer from the injected GIS layer
 * service.
 */
using System.ComponentModel.Composition;
using ElleVo.Gis.Layers;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;

namespace ElleVo.Gis.ViewModels;

[Export(typeof(IMapLayerFactory))]
internal class GisMapLayerFactory : IMapLayerFactory
{
    private readonly IGisLayerService _gisLayerService;

    /// <summary>
    /// MEF calls this private constructor through ImportingConstructor and supplies the service.
    /// </summary>
    [ImportingConstructor]
    private GisMapLayerFactory(IGisLayerService gisLayerService)
    {
        _gisLayerService = gisLayerService;
    }
    
    public MapLayerViewModel CreateMapLayerViewModel(Map map)
    {
        var gisLayer = map.CreateMapLayer("GIS");
        gisLayer.ZIndex = 1;
        map.AddLayer(gisLayer);
        
        return new GisLayerMapLayerViewModel(gisLayer, _gisLayerService);
    }
}
