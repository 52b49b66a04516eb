/*
 * Wraps a GIS layer for binding and exposes its name, id and sequence number, reading each from
 * the layer on every access so the values follow the layer.
 */
using System;
using System.Windows.Threading;
using ElleVo.Common.Extensions;
using ElleVo.Common.ViewModel;
using ElleVo.Gis.Layers;

namespace ElleVo.Gis.ShapeFile.ViewModels;

internal class GisLayerInfo : BindableObject
{
    public GisLayerInfo(IGisLayer gisLayer)
    {
        GisLayer = gisLayer;
    }
    
    public IGisLayer GisLayer { get; }
    public string Name => GisLayer.LayerName;
    public Guid Id => GisLayer.Id;
    public int SequenceNumber => GisLayer.SequenceNumber;
}
