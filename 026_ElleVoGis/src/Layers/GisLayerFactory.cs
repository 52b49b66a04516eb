/*
 * Builds one layer from a saved Layer element by switching on its Type attribute. The WMS and tile
 * builders are awaited and the others are called directly. A missing or unknown Type, matched
 * case-sensitively, throws ArgumentException.
 */
using ElleVo.Framework;
using ElleVo.Gis.FileGdb;
using ElleVo.Gis.Layers.ViewModels;
using ElleVo.ResourceLibrary.Unit;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ElleVo.Gis.Layers
{
    internal static class GisLayerFactory
    {
        public static async Task<IGisLayer> CreateAsync(XElement element, ILoggerFactory loggerFactory)
        {
            string type = (string)element.Attribute("Type");
            switch (type)
            {
                case "ShapeFile":
                    return ShapeFile.ShapeFileLayer.Create(element);

                case "WMS":
                    return await Wms.Models.WmsLayer.CreateAsync(element, loggerFactory).ConfigureAwait(false);

                case "FileGdb":
                    return FileGdbLayer.Create(element);

                case "Tile":
                    return await Tiles.TileGisLayer.CreateAsync(element).ConfigureAwait(false);

                case "GeoTiff":
                    // The GeoTiff layer is built first and rejected afterwards if its configured
                    // file is missing, so a saved entry whose file has gone fails with the layer
                    // name in the message.
                    var layer = GeoTiff.GeoTiffMapLayer.Create(element);
                    if (File.Exists(layer.Config.FileName) == false)
                    {
                        throw new ArgumentException($"{layer.LayerName} does not exist.");
                    }

                    return layer;

                default:
                    throw new ArgumentException();
            }
        }
    }
}
