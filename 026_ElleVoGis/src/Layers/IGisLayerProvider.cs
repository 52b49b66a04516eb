/*
 * Defines the contract that exposes a set of GIS layers and raises events whenever a layer is
 * added or removed.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.Gis.Layers
{
    interface IGisLayerProvider
    {
        IEnumerable<IGisLayer> GisLayers { get; }

         event EventHandler<GisLayerEventArgs> GisLayerAdded;
        event EventHandler<GisLayerEventArgs> GisLayerRemoved;
    }
}
