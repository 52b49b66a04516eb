/*
 * Pairs GIS layers with their editor screens. The factory matches a layer's runtime type against
 * five layer types and returns the matching view model, or null for any other type.
 * GisLayerViewModel is the shared base: it captures the dispatcher of the thread that constructs
 * it, listens to the layer's ConfigChanged from initialization until the screen closes, and passes
 * each change to the subclass's HandleLayerConfigChanged on that dispatcher.
 */
using System;
using System.Windows.Threading;
using ElleVo.Common.Extensions;
using ElleVo.Framework;
using ElleVo.Gis.Layers;
using ElleVo.Gis.ShapeFile;
using ElleVo.Gis.ShapeFile.ViewModels;

namespace ElleVo.Gis.ViewModels;

internal static class GisLayerViewModelFactory
{
    public static GisLayerViewModel? Create(IGisLayer layer)
    {
        // Cases are tested in order, so a layer that matches more than one type gets the first
        // listed view model.
        switch (layer)
        {
            case ShapeFileLayer shapeFileLayer:
                return new ShapeFileLayerViewModel(shapeFileLayer);
            case Wms.Models.WmsLayer wmsLayer:
                return new Wms.ViewModels.WmsLayerViewModel(wmsLayer);
            case FileGdb.FileGdbLayer fileGdbLayer:
                return new FileGdb.ViewModels.FileGdbLayerViewModel(fileGdbLayer);
            case Tiles.TileGisLayer tileGisLayer:
                return new Tiles.ViewModels.TileMapLayerViewModel(tileGisLayer);
            case GeoTiff.GeoTiffMapLayer geoTiffMapLayer:
                return new GeoTiff.ViewModels.GeoTiffMapLayerViewModel(geoTiffMapLayer);
            default:
                return null;
        }
    }
}

internal abstract class GisLayerViewModel : SaveableScreen
{
    private readonly Dispatcher _dispatcher;
    public IGisLayer Layer { get; }

    protected GisLayerViewModel(IGisLayer layer) : base(DialogButtons.Ok)
    {
        Layer = layer;
        // Captured at construction, so HandleLayerConfigChanged runs on the dispatcher of the
        // thread that created this view model.
        _dispatcher = Dispatcher.CurrentDispatcher;
    }

    protected override void OnInitialize()
    {
        Layer.ConfigChanged += OnLayerConfigChanged;
        base.OnInitialize();
    }

    protected override void OnDeactivate(bool close)
    {
        // Deactivation without closing keeps the subscription, so a screen that is hidden but
        // still open continues to follow changes.
        if (close)
        {
            Layer.ConfigChanged -= OnLayerConfigChanged;
        }
        base.OnDeactivate(close);
    }

    private void OnLayerConfigChanged(object? sender, EventArgs e)
    {
        _dispatcher.InvokeWithoutBlocking(HandleLayerConfigChanged);
    }

    protected abstract void HandleLayerConfigChanged();
}
