/*
 * Draws raster tiles of a tile GIS layer into one DrawingVisual on the map. Cull converts the
 * visible view rectangle into the tile source's CRS and passes the new view and resolution to the
 * fetcher. Both culls and fetcher DataChanged events set a dirty flag, and a two-second dispatcher
 * timer checks that flag before it redraws. Each redraw reprojects tile extents into map
 * coordinates, places the images in view space, and rotates them where source and target CRS
 * differ. A source whose CRS is not an EPSG code gets no reprojector, and its visual is left
 * empty. Config changes update z-order and opacity and trigger a render.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using BruTile;
using ElleVo.Common.Extensions;
using ElleVo.Gis.Core;
using ElleVo.Gis.Wms.Models;
using ElleVo.Maps;
using NetTopologySuite.Geometries;
using Units = ElleVo.Common.Units;

namespace ElleVo.Gis.Tiles;

internal class TileMapEntityLayer : MapEntityLayer, IDisposable
{
    private readonly DrawingVisual _imageVisual;
    private readonly TileGisLayer _tileGisLayer;
    private readonly GeodesyWorkingReprojector _reprojector;
    /// <summary>
    /// Set by culls and by fetched tiles, cleared when a redraw has selected its tiles. The timer
    /// redraws only while it is set.
    /// </summary>
    private bool _hasNewData;
    private readonly DispatcherTimer _timer;
    /// <summary>
    /// The visible area in map coordinates, with the view's Y axis negated.
    /// </summary>
    private Envelope _mapEnvelope = new();
    /// <summary>
    /// The visible area in the tile source's CRS, which RenderTiles uses to choose tiles.
    /// </summary>
    private Extent _sourceExtent;
    /// <summary>
    /// When set, tiles of a layer whose CRS differs from the map's are drawn as chunkCount by
    /// chunkCount pieces, each reprojected and rotated on its own.
    /// </summary>
    private bool useChunks;
    private int chunkCount = 2;

    /// <summary>
    /// Returns a reprojector only when the schema SRS parses as a CRS identifier whose authority is
    /// EPSG in any case. For example, authority "epsg" with identifier "3857" yields a reprojector
    /// built from 3857. In every other case it returns null.
    /// </summary>
    private static GeodesyWorkingReprojector CreateReprojector(ITileSource source)
    {
        if (BruTile.Wmts.CrsIdentifier.TryParse(source.Schema.Srs, out var crsIdentifier)
            && crsIdentifier.Authority.ToUpperInvariant() == "EPSG")
        {
            return new GeodesyWorkingReprojector(int.Parse(crsIdentifier.Identifier));
        }

        return null;
    }

    public TileMapEntityLayer(Map map, TileGisLayer tileGisLayer, MapLayer parentLayer = null)
        : base(map, tileGisLayer.Id, tileGisLayer.LayerName, parentLayer)
    {
        _imageVisual = new DrawingVisual();
        AddVisual(_imageVisual);

        _tileGisLayer = tileGisLayer;
        _tileGisLayer.ConfigChanged += OnConfigChanged;
        ApplyConfig(_tileGisLayer.Config);

        _reprojector = CreateReprojector(_tileGisLayer.TileSource);

        _tileGisLayer.Fetcher.DataChanged += OnFetcherDataChanged;
        _timer = new DispatcherTimer(DispatcherPriority.Render)
        {
            Interval = TimeSpan.FromSeconds(2),
            IsEnabled = true
        };
        _timer.Tick += OnTimerTick;
        _timer.Start();
    }

    private void ApplyConfig(TileLayerConfig config)
    {
        if (config == null)
        {
            return;
        }
        // The z-index comes from the sequence number and sets stacking order among siblings in a
        // Panel.
        SetValue(Panel.ZIndexProperty, config.SequenceNumber);
        Opacity = config.Opacity;
    }

    /// <summary>
    /// Only successful tiles that carry data mark the layer dirty. Errors and empty tiles cause no
    /// redraw.
    /// </summary>
    void OnFetcherDataChanged(object sender, DataChangedEventArgs<BitmapImage> e)
    {
        if (e.Error == null)
        {
            var tile = e.Tile;
            if (tile is { Data: not null })
            {
                _hasNewData = true;
            }
        }
    }

    public override void Cull(Rect cullRect)
    {
        if (Visibility != Visibility.Visible)
        {
            return;
        }

        // Y is flipped between view and world. For example, Top 10 and Bottom 50 give a map
        // envelope spanning Y -50 to -10.
        CullRect = new Rect(cullRect.Left, -cullRect.Bottom, cullRect.Width, cullRect.Height);
        _mapEnvelope = new Envelope(cullRect.Left, cullRect.Right, -cullRect.Top, -cullRect.Bottom);

        try
        {
            var sourceEnv = GeometryTransform.TransformBox(_mapEnvelope, _reprojector.ToSourceReprojector);
            _sourceExtent = sourceEnv.ToExtent();
            // The resolution passed is the reciprocal of the map scale; RenderTiles uses the same
            // value to select tiles.
            _tileGisLayer.Fetcher.ViewChanged(_sourceExtent, 1 / Map.Scale);
            // Marks the layer dirty so the next tick redraws for the new view, even before new
            // tiles arrive.
            _hasNewData = true;
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// Opening and closing a render context without drawing leaves the visual empty.
    /// </summary>
    private void ClearVisual()
    {
        using var _ = _imageVisual.RenderOpen();
    }

    /// <summary>
    /// Always redraws, whether or not the dirty flag is set.
    /// </summary>
    public override void Render(double scale)
    {
        CurrentScale = scale;

        if (Visibility != Visibility.Visible)
        {
            ClearVisual();
            return;
        }

        RenderTiles(true);
    }

    /// <summary>
    /// Splits range into chunks parts that differ by at most one, with the extra units going to the
    /// first parts. For example, 256 pixels in 3 parts gives 86, 85, 85.
    /// </summary>
    private static IEnumerable<int> DivMod(int range, int chunks)
    {
        var div = range / chunks;
        var mod = range % chunks;
        for (var i = 0; i < chunks; i++)
        {
            yield return div + (i < mod ? 1 : 0);
        }
    }

    /// <summary>
    /// Crops the bitmap into rows by columns pieces, row by row from the top left.
    /// </summary>
    private static IEnumerable<CroppedBitmap> ChunkImage(BitmapImage bitmapImage, int rows = 2, int columns = 2)
    {
        var heights = DivMod(bitmapImage.PixelHeight, rows).ToList();
        var widths = DivMod(bitmapImage.PixelWidth, columns).ToList();

        var y = 0;
        foreach (var dY in heights)
        {
            var x = 0;
            foreach (var dX in widths)
            {
                var rect = new Int32Rect(x, y, dX, dY);
                yield return new CroppedBitmap(bitmapImage, rect);
                x += dX;
            }
            y += dY;
        }
    }
    
    /// <summary>
    /// Besides cropping, this works out each piece's world extent from the tile's size in world
    /// units per pixel. Image rows run downward from MaxY. For example, a 256-pixel-wide tile
    /// spanning X 0 to 512 in 2 columns has 2 units per pixel, so its second column spans X 256 to
    /// 512.
    /// </summary>
    private static IEnumerable<(CroppedBitmap, Extent extent)> ChunkImage(Tile<BitmapImage> tile, int rows = 2, int columns = 2)
    {
        var heights = DivMod(tile.Image.PixelHeight, rows).ToList();
        var widths = DivMod(tile.Image.PixelWidth, columns).ToList();
        var dYWorld = tile.Info.Extent.Height / tile.Image.PixelHeight;
        var dXWorld = tile.Info.Extent.Width / tile.Image.PixelWidth;
        
        var y = 0;
        var yWorld = tile.Info.Extent.MaxY;
        foreach (var dY in heights)
        {
            var x = 0;
            var xWorld = tile.Info.Extent.MinX;

            foreach (var dX in widths)
            {
                var rect = new Int32Rect(x, y, dX, dY);
                yield return (
                    new CroppedBitmap(tile.Image, rect),
                    new Extent(
                        xWorld + x * dXWorld,
                        yWorld - (y + dY) * dYWorld,
                        xWorld + (x + dX) * dXWorld,
                        yWorld - y * dYWorld
                    )
                );
                x += dX;
            }
            y += dY;
        }
    }

    private void RenderTiles(bool forceRender = false)
    {
        if (Visibility != Visibility.Visible)
        {
            ClearVisual();
            return;
        }

        if (!forceRender && !_hasNewData)
        {
            return;
        }

        if (_reprojector == null)
        {
            ClearVisual();
            return;
        }
        
        // The same reciprocal scale that Cull passes to the fetcher.
        var scale = 1 / CurrentScale;
        
        var stopWatch = Stopwatch.StartNew();

        using (var dc = _imageVisual.RenderOpen())
        {
           var tilesToRender = _tileGisLayer.SelectTilesToRender(_sourceExtent, scale);
           // The flag is cleared after tile selection, so data that arrives later sets it again
           // for the next tick.
           _hasNewData = false;
                
            foreach (var tile in  tilesToRender)
            {
                if (useChunks && _tileGisLayer.CrsId != Map.ProjectedCrsCode)
                {
                    foreach (var (croppedBitmap, worldRect) in ChunkImage(tile, chunkCount, chunkCount))
                    {
                        var tileEnv = worldRect.ToEnvelope();
                        // Each piece is reprojected separately, so a distorted tile is
                        // approximated piece by piece instead of by one box.
                        var chunkEnv = GeometryTransform.TransformBox(tileEnv, _reprojector.ToTargetReprojector);
                        if (!chunkEnv.IsNull)
                        {
                            var chunkRect = chunkEnv.ToExtent();
                            // The top-left corner is taken from MinX and MaxY because view Y runs
                            // opposite to world Y.
                            var chunkTopLeft = Map.Projection.WorldToView(chunkRect.MinX, chunkRect.MaxY);
                            var rect = new Rect(chunkTopLeft.X, chunkTopLeft.Y, chunkRect.Width, chunkRect.Height);
                            
                            var mapP1 = _reprojector.ToTargetReprojector
                                .Reproject(new Coordinate(worldRect.MinX, worldRect.MinY));
                            var mapP2 = _reprojector.ToTargetReprojector
                                .Reproject(new Coordinate(worldRect.MinX, worldRect.MaxY));
                            // The bearing of the piece's left edge after reprojection gives the
                            // rotation. When north maps straight up, the bearing is 0 and nothing
                            // turns.
                            var angle = Units.Angle.Bearing(mapP2.X - mapP1.X, mapP2.Y - mapP1.Y);
                            var rectCenter = rect.GetCenter();
                            dc.PushTransform(new RotateTransform(angle.DecimalDegrees, rectCenter.X, rectCenter.Y));
                            dc.DrawImage(croppedBitmap, rect);
                            dc.Pop();
                        }
                    }
                    continue;
                }

                // The whole tile is reduced to its bounding box in the map CRS. A null envelope
                // skips the tile.
                var mapEnv = GeometryTransform.TransformBox(tile.Info.Extent.ToEnvelope(), _reprojector.ToTargetReprojector);

                if (mapEnv.IsNull)
                {
                    continue;
                }

                var mapRect = mapEnv.ToExtent();
                var mapTopLeft = Map.Projection.WorldToView(mapRect.MinX, mapRect.MaxY);
                var rct = new Rect(mapTopLeft.X, mapTopLeft.Y, mapRect.Width, mapRect.Height);
                
                
                // Rotation is used only across different CRSs. The same test guards the Pop below,
                // so pushes and pops stay paired.
                if (_reprojector.SourceCrsId != _reprojector.TargetCrsId)
                {
                    var mapP1 = _reprojector.ToTargetReprojector
                        .Reproject(new Coordinate(tile.Info.Extent.MinX, tile.Info.Extent.MinY));
                    var mapP2 = _reprojector.ToTargetReprojector
                        .Reproject(new Coordinate(tile.Info.Extent.MinX, tile.Info.Extent.MaxY));
                    var angle = Units.Angle.Bearing(mapP2.X - mapP1.X, mapP2.Y - mapP1.Y);
                    var rectCenter = rct.GetCenter();
                    dc.PushTransform(new RotateTransform(angle.DecimalDegrees, rectCenter.X, rectCenter.Y));
                }
                dc.DrawImage(tile.Image, rct);
                if (_reprojector.SourceCrsId != _reprojector.TargetCrsId)
                {
                    dc.Pop();
                }
            }
        }
    }

    /// <summary>
    /// Exceptions from a redraw are swallowed, so they never leave the timer tick.
    /// </summary>
    void OnTimerTick(object sender, EventArgs e)
    {
        try
        {
            if (_hasNewData)
            {
                RenderTiles();
            }
        }
        catch (Exception ex)
        {
        }
    }


    void OnConfigChanged(object sender, EventArgs e)
    {
        // Reapplies z-order and opacity from the current config, then renders through the
        // dispatcher.
        Dispatcher.InvokeWithoutBlocking(() =>
        {
            ApplyConfig(_tileGisLayer.Config);
            Render();
        });
    }

    /// <summary>
    /// Detaches from the layer's and fetcher's events and stops the timer. The visual keeps its
    /// last drawing.
    /// </summary>
    public void Dispose()
    {
        _tileGisLayer.ConfigChanged -= OnConfigChanged;
        _timer.Stop();
        _timer.Tick -= OnTimerTick;
        _tileGisLayer.Fetcher.DataChanged -= OnFetcherDataChanged;
    }
}
