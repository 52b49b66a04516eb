/*
 * Adds an MBTiles tile layer to the layer service for each file whose extension is .mbtiles in any
 * letter case. A file is skipped when its path, relative to the current directory, already backs a
 * tile layer. Files are handled one after another. An exception for one file is swallowed and the
 * loop moves on to the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.Common.Helpers;
using ElleVo.Gis.Layers;

namespace ElleVo.Gis.Tiles.MbTiles;

internal static class MbTilesExtensions
{
    private static string GetRelativePath(string path)
    {
        return FileHelpers.RelativePathTo(Directory.GetCurrentDirectory(), path);
    }
    
    public static async Task TryAddMbTilesAsync(this IGisLayerService gisLayerService, System.Collections.Generic.IEnumerable<string> fileNames)
    {
        foreach (var fileName in fileNames)
        {
            try
            {
                var ext = Path.GetExtension(fileName).ToLowerInvariant();
                if (ext != ".mbtiles")
                {
                    continue;
                }

                // The stored path depends on the working directory at the time of the drop.
                var relativeFilePath = GetRelativePath(fileName);
                // The relative path is compared ignoring case, so a second drop of the same file
                // adds no layer.
                if (gisLayerService.GisLayers.OfType<TileGisLayer>().FirstOrDefault(i=> string.Equals(i.Config.MbtilesDatabasePath, relativeFilePath, StringComparison.InvariantCultureIgnoreCase)) != null)
                {
                    continue;
                }
                // For example, "roads.mbtiles" gives a layer named "roads".
                var layerName= Path.GetFileNameWithoutExtension(fileName);
                var tileLayer = await TileGisLayer.CreateAsync(new TileLayerConfig
                {
                    Id = Guid.NewGuid(),
                    Name = layerName,
                    TileSource = TileSource.MbTiles,
                    MbtilesDatabasePath = relativeFilePath
                });
                gisLayerService.Add(tileLayer);
            }
            catch
            {
                //Ignore any errors
            }
        }
    }
}
