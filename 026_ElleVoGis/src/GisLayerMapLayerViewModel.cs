/*
 * Keeps the entity layers of the GIS service's layers directly under one map layer, which
 * serializes under the element name GISLayers. The constructor adds the service's current layers
 * and then follows its added and removed events, passing each one to the dispatcher through Invoke
 * at Normal priority. Entity layers are found again by the source layer's Id in the map layer's
 * EntityLayers instead of in a local table. Dispose detaches the events and removes the entity
 * layers of every layer the service still lists.
 */
using System;
using System.Diagnostics;
using System.Windows.Threading;
using System.Xml.Linq;
using ElleVo.Gis.Layers;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;

namespace ElleVo.Gis;

internal class GisLayerMapLayerViewModel : MapLayerViewModel
{
    /// <summary>
    /// Also returned as XName, the name of this view model's XML element.
    /// </summary>
    internal const string SerializationName = "GISLayers";

    private readonly IGisLayerService gisLayerService;
    
    public GisLayerMapLayerViewModel(MapLayer mapLayer, IGisLayerService gisLayerService) : base(mapLayer)
    {
        this.gisLayerService = gisLayerService;
        
        foreach (var gisLayer in this.gisLayerService.GisLayers)
        {
            AddGisLayer(gisLayer);
        }

        this.gisLayerService.GisLayerAdded += OnGisLayerAdded;
        this.gisLayerService.GisLayerRemoved += OnGisLayerRemoved;
    }
    
    public override XName XName => SerializationName;

    private void OnGisLayerAdded(object sender, GisLayerEventArgs e)
    {
        Invoke(() =>
        {
            AddGisLayer(e.GisLayer);
        }, DispatcherPriority.Normal);
    }

    private void OnGisLayerRemoved(object sender, GisLayerEventArgs e)
    {
        Invoke(() =>
        {
            RemoveGisLayer(e.GisLayer);
        }, DispatcherPriority.Normal);
    }

    private void AddGisLayer(IGisLayer gisLayer)
    {
        // A layer whose creation, setup or rendering throws is traced by name and skipped, so the
        // remaining layers still load.
        try
        {
            var gisEntityLayer = gisLayer.CreateMapEntityLayer(MapLayer.Map);
            if (gisEntityLayer != null)
            {
                gisEntityLayer.IsHitTestVisible = true;
                // Stored settings for this entity layer's id are applied before the layer is added
                // and rendered.
                var element = MapLayer.FindXElementForMapEntityLayer(gisEntityLayer.Id);
                if (element != null)
                {
                    gisEntityLayer.FromXElement(element);
                }
                MapLayer.AddLayer(gisEntityLayer);
                gisEntityLayer.Render();
            }
        }
        catch (Exception)
        {
            Trace.WriteLine("Failed to create GIS map layer for " + gisLayer.LayerName);
        }
    }

    private void RemoveGisLayer(IGisLayer gisLayer)
    {
        if (gisLayer == null)
        {
            return;
        }

        // The entity layer is looked up by the source layer's Id; a layer with no matching entry
        // is left alone.
        if (MapLayer.EntityLayers.TryGetValue(gisLayer.Id, out var gisEntityLayer))
        {
            (gisEntityLayer as IDisposable)?.Dispose();
            MapLayer.RemoveLayer(gisEntityLayer);
        }
    }

    public override void Dispose()
    {
        gisLayerService.GisLayerAdded -= OnGisLayerAdded;
        gisLayerService.GisLayerRemoved -= OnGisLayerRemoved;

        // Each layer the service still lists has its entity layer disposed and removed before the
        // base is disposed.
        foreach (var gisLayer in gisLayerService.GisLayers)
        {
            RemoveGisLayer(gisLayer);
        }

        base.Dispose();
    }
}
