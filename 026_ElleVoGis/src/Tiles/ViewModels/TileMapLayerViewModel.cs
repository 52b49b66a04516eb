/*
 * Edits a tile layer's settings on a private copy of its config. It exposes the fields plus
 * visibility flags for the parts of the view that depend on the source type. Activation and revert
 * copy the layer's current config. HasChanges compares the copy with that config, and SaveChanges
 * gives the layer a fresh copy and then reloads. Any config change on the layer discards unsaved
 * edits.
 */
using System;
using System.Windows;
using BruTile.Predefined;
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.Gis.ViewModels;

namespace ElleVo.Gis.Tiles.ViewModels;

internal class TileMapLayerViewModel : GisLayerViewModel
{
    /// <summary>
    /// Null until the first activation, and every property reads through it.
    /// </summary>
    private TileLayerConfig _config;

    public TileMapLayerViewModel(TileGisLayer layer) : base(layer)
    {
    }

    public TileGisLayer TileGisLayer => Layer as TileGisLayer;

    public bool IsKnown =>
        _config.TileSource == TileSource.Known ;
    public bool IsGoogle =>
        _config.TileSource == TileSource.Google ;

    public bool IsWmts =>
        _config.TileSource == TileSource.Wmts ;
    
    public bool IsMbTiles =>
        _config.TileSource == TileSource.MbTiles ;
    
    public string LayerName
    {
        get => _config.Name;
        set => _config.Name = value;
    }

    public string Category
    {
        get => _config.Category;
        set => _config.Category = value;
    }

    public double Opacity
    {
        get => _config.Opacity;
        // Values are clamped to the 0 to 1 range; for example, 1.4 is stored as 1 and -0.2 as 0.
        set => _config.Opacity = value.Clamp(0, 1);
    }

    public int SequenceNumber
    {
        get => _config.SequenceNumber;
        set => _config.SequenceNumber = value;
    }

    public Visibility KnownVisibility =>
        IsKnown
            ? Visibility.Visible
            : Visibility.Collapsed;

    public KnownTileSource KnownTileSource
    {
        get => _config.KnownTileSource;
        set => _config.KnownTileSource = value;
    }

    public Visibility WmtsVisibility =>
        IsWmts
            ? Visibility.Visible
            : Visibility.Collapsed;

    public string WmtsUrl
    {
        get => _config.WmtsUrl;
        set => _config.WmtsUrl = value;
    }

    public string WmtsLayerIdentifier
    {
        get => _config.WmtsLayerIdentifier;
        set => _config.WmtsLayerIdentifier = value;
    }

    public Visibility MbTilesVisibility =>
        IsMbTiles
            ? Visibility.Visible
            : Visibility.Collapsed;
    
    public string MbtilesDatabasePath
    {
        get => _config.MbtilesDatabasePath;
        set => _config.MbtilesDatabasePath = value;
    }

    protected override void OnActivate()
    {
        UpdateFromModel();
        base.OnActivate();
    }

    private void UpdateFromModel()
    {
        _config = new TileLayerConfig(TileGisLayer.Config);
    }
    
    public override bool HasChanges()
    {
        return !_config.Equals(TileGisLayer.Config);
    }
    
    public override void SaveChanges()
    {
        // Passes a new copy so later edits here never touch the layer's config object.
        TileGisLayer.UpdateConfig(new TileLayerConfig(_config), false);
        RevertChanges();
    }

    public override void RevertChanges()
    {
        UpdateFromModel();
        // Refresh raises change notifications for all properties, so bindings reread the new copy.
        Refresh();
    }

    protected override void HandleLayerConfigChanged()
    {
        // An outside change to the layer's config overwrites any edits not yet saved.
        RevertChanges();
    }
}
