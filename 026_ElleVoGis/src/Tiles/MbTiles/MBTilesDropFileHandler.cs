/*
 * Passes files dropped on the map to the layer service's MBTiles import. The handler is created
 * through MEF with the service injected.
 */
using System.ComponentModel.Composition;
using System.IO;
using System.Threading.Tasks;
using ElleVo.Common.Helpers;
using ElleVo.Gis.Layers;
using ElleVo.Maps;

namespace ElleVo.Gis.Tiles.MbTiles;

internal class MBTilesDropFileHandler : IMapFileDropHandler
{
    private readonly IGisLayerService gisLayerService;

    private static string GetRelativePath(string path)
    {
        return FileHelpers.RelativePathTo(Directory.GetCurrentDirectory(), path);
    }
    
    [ImportingConstructor]
    public MBTilesDropFileHandler(IGisLayerService gisLayerService)
    {
        this.gisLayerService = gisLayerService;
    }

    public Task ProcessFilesAsync(string[] files)
    {
        // Returns the service's task directly, so the caller awaits the import itself.
        return gisLayerService.TryAddMbTilesAsync(files);
    }
}
