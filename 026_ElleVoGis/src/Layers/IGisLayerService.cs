/*
 * Extends the loadable GIS layer provider with a logger factory, single and batch adding and
 * removing of layers, and saving the configuration to a file path that may be omitted.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Maps;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;

namespace ElleVo.Gis.Layers
{
    interface IGisLayerService : IGisLayerProvider, ILoadable
    {
        ILoggerFactory LoggerFactory { get; }

        void Add(IEnumerable<IGisLayer> layersParam);

        void Add(IGisLayer layer);

        void Remove(IEnumerable<IGisLayer> layersParam);

        void Remove(IGisLayer layer);

        void SaveConfig(string filePath = null);
    }
}
