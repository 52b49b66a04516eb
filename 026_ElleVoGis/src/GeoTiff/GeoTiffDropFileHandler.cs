using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.Common.Helpers;
using ElleVo.Gis.Layers;
using ElleVo.Maps;

namespace ElleVo.Gis.GeoTiff
{
    /// <summary>
    /// Turns raster files dropped on the map into GeoTIFF layers, one per file.
    /// </summary>
    internal class GeoTiffDropFileHandler : IMapFileDropHandler
    {
        private readonly IGisLayerService _gisLayerService;

        [ImportingConstructor]
        public GeoTiffDropFileHandler(IGisLayerService gisLayerService)
        {
            _gisLayerService = gisLayerService;
        }

        /// <summary>
        /// Works synchronously and returns a completed task; a file that throws is skipped silently
        /// so the rest still load.
        /// </summary>
        public Task ProcessFilesAsync(string[] files)
        {
            foreach (var file in files)
            {
                try
                {
                    // Extension match is case-insensitive because the supported list is all lower
                    // case.
                    var extension = Path.GetExtension(file).ToLowerInvariant();
                    if (!GeoTiffLayerConfig.SupportedFileExtensions.Contains(extension))
                    {
                        continue;
                    }

                    // Check if file already exists in the service
                    if (_gisLayerService.GisLayers.OfType<GeoTiffMapLayer>().FirstOrDefault(i => i.Config.FileName.ToLowerInvariant() == file) != null)
                    {
                        continue;
                    }

                    // The stored file name is relative to the current working directory, so
                    // opening it later depends on that directory staying the same.
                    var geoTiffMapLayer = new GeoTiffMapLayer(new GeoTiffLayerConfig
                    {
                        FileName = FileHelpers.RelativePathTo(Directory.GetCurrentDirectory(), file),
                        Name = Path.GetFileNameWithoutExtension(file),
                        Category = "GEOTIFF"
                    });

                    _gisLayerService.Add(geoTiffMapLayer);
                }
                catch
                {
                }
            }

            return Task.CompletedTask;
        }
    }
}
