/*
 * Mirrors the layers of a GIS layer service into a map layer tree, placing each layer's entity
 * layer under a group layer named after its category. The constructor builds the tree from the
 * service's current layers before subscribing to its added and removed events. Each created entity
 * layer is recorded in a dictionary keyed by its source layer, and the remove and config-change
 * handlers use that dictionary to find it again. A category change moves the entity layer to the
 * matching group and prunes the old group if it is left empty. Dispose detaches the event handlers
 * this class attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Gis.Layers;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;

namespace ElleVo.Gis;

internal class GisLayerManager : MapLayerViewModel
{
    private readonly IGisLayerService _gisLayerService;
    private readonly MapLayer _mapLayer;
    /// <summary>
    /// Maps each source layer to the entity layer made for it. An entry exists only when
    /// CreateMapEntityLayer returned a non-null layer, and Add throws if the same source layer is
    /// added twice.
    /// </summary>
    private readonly Dictionary<IGisLayer, MapEntityLayer> _gisEntityLayers = new Dictionary<IGisLayer, MapEntityLayer>();

    public GisLayerManager(IGisLayerService gisLayerService, MapLayer mapLayer) : base(mapLayer)
    {
        _gisLayerService = gisLayerService;
        _mapLayer = mapLayer;
        
        // Runs before the subscriptions below, so layers already in the service are built here and
        // only later additions arrive through GisLayerAdded.
        Initialize();
        
        _gisLayerService.GisLayerAdded += OnGisLayerAdded;
        _gisLayerService.GisLayerRemoved += OnGisLayerRemoved;
    }

    private void Initialize()
    {
        // Grouping by Category lets each group layer be fetched or created once and shared by
        // every layer in that category; for example, categories A, A and B give two group layers.
        var gisLayerGroups = _gisLayerService
            .GisLayers
            .GroupBy(i => i.Category);

        foreach (var gisLayerGroup in gisLayerGroups)
        {
            var groupLayer = _mapLayer.GetOrCreateGroupLayer(gisLayerGroup.Key);
            
            foreach (var gisLayer in gisLayerGroup)
            {
                AddGisLayerLayer(gisLayer, groupLayer);
            }
        }
    }

    private void AddGisLayerLayer(IGisLayer gisLayer, MapLayer parent)
    {
        // Building the entity layer, changing the tree and writing the dictionary all happen
        // inside this dispatcher call.
        currentDispatcher.InvokeIfRequired(() =>
        {
            var gisEntityLayer = gisLayer.CreateMapEntityLayer(MapLayer.Map, parent);
            if (gisEntityLayer != null)
            {
                gisEntityLayer.IsHitTestVisible = true;
                // The new layer starts with its group's visibility, so it shows and hides together
                // with the group.
                gisEntityLayer.Visibility = parent.Visibility;

                // If the parent holds a saved XML element for this layer id, its settings are
                // applied before the layer joins the tree.
                var element = parent.FindXElementForMapEntityLayer(gisEntityLayer.Id);
                if (element != null)
                {
                    gisEntityLayer.FromXElement(element);
                }

                parent.AddLayer(gisEntityLayer);

                _gisEntityLayers.Add(gisLayer, gisEntityLayer);

                // Subscribing only after the dictionary entry exists ensures that
                // OnGisLayerChanged can find the entity layer for this source.
                gisLayer.ConfigChanged += OnGisLayerChanged;
            }
        });
    }

    private void OnGisLayerAdded(object sender, GisLayerEventArgs e)
    {
        currentDispatcher.InvokeWithoutBlocking(() =>
        {
            // The group is resolved by category when the event is handled, and it is created if
            // this is the first layer of that category.
            var groupLayer = _mapLayer.GetOrCreateGroupLayer(e.GisLayer.Category);

            AddGisLayerLayer(e.GisLayer, groupLayer);
        });
    }

    private void OnGisLayerRemoved(object sender, GisLayerEventArgs e)
    {
        currentDispatcher.InvokeWithoutBlocking(() =>
        {
            // The handler is detached first, so it is removed even when no entity layer was
            // recorded for this source.
            e.GisLayer.ConfigChanged -= OnGisLayerChanged;

            if (!_gisEntityLayers.TryGetValue(e.GisLayer, out var entityLayer))
            {
                return;
            }
            var parent = entityLayer.ParentLayer;
            if (parent == null)
            {
                return;
            }

            // The entity layer leaves its parent and the dictionary before it is disposed; the
            // parent group is then pruned if this was its last child.
            parent.RemoveLayer(entityLayer);
            _gisEntityLayers.Remove(e.GisLayer);

            (entityLayer as IDisposable)?.Dispose();
            parent.RemoveMapLayerTreeIfEmpty();
        });
    }

    private void OnGisLayerChanged(object? sender, System.EventArgs e)
    {
        currentDispatcher.InvokeWithoutBlocking(() =>
        {
            // The sender must be the source layer itself, because the dictionary is keyed on it.
            if (sender is not IGisLayer gisLayer)
            {
                return;
            }

            if (!_gisEntityLayers.TryGetValue(gisLayer, out var entityLayer))
            {
                return;
            }
            var currentParent = entityLayer.ParentLayer;
            if (currentParent == null)
            {
                return;
            }
            // Nothing moves when the current group already carries the layer's category name; for
            // example, category "Roads" under group "Roads" returns here.
            if (currentParent.LayerName == gisLayer.Category)
            {
                return;
            }

            var newParent = _mapLayer.GetOrCreateGroupLayer(gisLayer.Category);

            // The entity layer keeps its dictionary key while it moves, and the old group is
            // pruned afterwards if it is now empty.
            entityLayer.ChangeParent(newParent);

            currentParent.RemoveMapLayerTreeIfEmpty();
        });
    }

    public override void Dispose()
    {
        _gisLayerService.GisLayerAdded -= OnGisLayerAdded;
        _gisLayerService.GisLayerRemoved -= OnGisLayerRemoved;

        // ConfigChanged is subscribed only when a dictionary entry is added, and it is
        // unsubscribed before any entry is removed, so walking the dictionary detaches every such
        // handler.
        foreach (var gisEntityLayer in _gisEntityLayers)
        {
            gisEntityLayer.Key.ConfigChanged -= OnGisLayerChanged;
        }

        base.Dispose();
    }
}
