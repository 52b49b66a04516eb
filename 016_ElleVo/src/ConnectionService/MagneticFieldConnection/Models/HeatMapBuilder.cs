/*
 * Holds one binned HeatMap and a factory for its color map, and turns the bins into frozen
 * Indexed8 bitmaps with one pixel per rendered bin. WithHeatMap and WithColorMapItem set this
 * state fluently. RenderToBitmap snaps a requested world rectangle outward to bin edges, then the
 * private RenderToBitmapImage writes each bin's palette index into a byte grid. The builder also
 * serializes and restores the heat map, resets it, and adds points to it. The rendering and export
 * methods expect a heat map to be set, and rendering also expects the color-map factory to be set.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ElleVo.Common.Helpers;
using ElleVo.Common.SparseGrids;
using Microsoft.Extensions.Logging;

namespace ElleVo.ConnectionService.MagneticFieldConnection.Models;

internal class HeatMapBuilder(ILogger logger)
{
    private readonly ILogger    _logger = logger;
    private HeatMap             _heatMap;
    private Func<IColorMapItem> _colorMapItemFunc;

    public HeatMapBuilder WithHeatMap(HeatMap heatMap, bool resampleOldData = false)
    {
        // When both the old and new maps exist, each old bin's value is re-added at that bin's
        // centre, so data survives a change of bin size.
        if (resampleOldData && _heatMap != null && heatMap != null)
        {
            foreach (var bin in _heatMap.EnumerateBins())
            {
                heatMap.AddPoint((bin.MinX + bin.MaxX) / 2, (bin.MinY + bin.MaxY) / 2, bin.Value);
            }
        }
        _heatMap = heatMap;
        return this;
    }

    public HeatMapBuilder WithColorMapItem(Func<IColorMapItem> colorMapItem)
    {
        _colorMapItemFunc = colorMapItem;
        return this;
    }

    public bool HasHeatMap => _heatMap != null;

    private BitmapSource RenderToBitmapImage(Range2D renderArea, int pixelWidth, int pixelHeight, double mapScale, DpiScale dpiScale)
    {
        // A pixel width or height outside 1..10000 returns null instead of a bitmap.
        if (pixelWidth < 1 || pixelHeight < 1 || pixelWidth > 10000 || pixelHeight > 10000)
            return null;

        if (_heatMap == null)
            return null;

        var colorMapItem = _colorMapItemFunc();
        if (colorMapItem == null)
            return null;

        // Gives the on-screen size of one bin, floored at 1. Example: 800 px wide, BinSize 2,
        // mapScale 4 gives 8, so 100 encoded bins across.
        double sgridBinSize = _heatMap.BinSize * mapScale;

        if (sgridBinSize < 1)
            sgridBinSize = 1;

        int encodedBinCountX = (int)Math.Round(pixelWidth / sgridBinSize);
        int encodedBinCountY = (int)Math.Round(pixelHeight / sgridBinSize);

        int stride = encodedBinCountX;

        // A fresh array starts at zero, so every cell with no bin keeps palette index 0.
        var bitmapData = new byte[encodedBinCountY * encodedBinCountX];
        Array.Clear(bitmapData, 0, bitmapData.Length);

        var scaleX = encodedBinCountX / (renderArea.MaxX - renderArea.MinX);
        var scaleY = encodedBinCountY / (renderArea.MaxY - renderArea.MinY);

        foreach (var bin in _heatMap.EnumerateBinsInArea(renderArea))
        {
            var x = (int)Math.Round((bin.MinX - renderArea.MinX) * scaleX);
            // Rows are counted down from MaxY because bitmap rows run top to bottom while world Y
            // grows upward.
            var y = (int)Math.Round((renderArea.MaxY - bin.MaxY) * scaleY);
            y = MathHelpers.Clamp(y, 0, encodedBinCountY - 1);
            x = MathHelpers.Clamp(x, 0, encodedBinCountX - 1);

            var pixelColor = colorMapItem.ColorMap.GetPaletteIndex((double)bin.Value);

            // Index 0 is kept for empty cells, so a real value that maps to 0 is moved to 1 and
            // stays distinct from empty space.
            if (pixelColor == 0)
                pixelColor = 1;

            bitmapData[y * encodedBinCountX + x] = (byte)pixelColor;
        }

        var bitmap = BitmapSource.Create(
            encodedBinCountX, encodedBinCountY,
            dpiScale.PixelsPerInchX, dpiScale.PixelsPerInchY,
            PixelFormats.Indexed8, colorMapItem.BitmapPalette,
            bitmapData, stride);

        // Freezing makes the bitmap read-only, which lets it be used from threads other than the
        // one that created it.
        bitmap.Freeze();

        return bitmap;
    }

    public (Range2D extents, double binSize, BitmapSource image) RenderToBitmapImage()
    {
        var extents = _heatMap.GetCurrentDataRange();

        // Renders the whole data range at one pixel per bin. For example, extents 0..100 with
        // BinSize 2 give 50 pixels across.
        var widthBinCount = (int)((extents.MaxX - extents.MinX) / _heatMap.BinSize);
        var heightBinCount = (int)((extents.MaxY - extents.MinY) / _heatMap.BinSize);

        var image = RenderToBitmapImage(extents, widthBinCount, heightBinCount, 1, new DpiScale(96, 96));

        return (extents, _heatMap.BinSize, image);
    }

    public byte[] SerializeToBytes() => _heatMap?.SerializeToBytes();

    /// <summary>
    /// Despite its name, this replaces the heat map with one decoded from data. If decoding throws,
    /// the previous map is kept.
    /// </summary>
    public void SerializeToBytes(byte[] data)
    {
        try
        {
            _heatMap = HeatMap.DeserializeFromBytes(data);
        }
        catch
        {
        }
    }

    public void SerializeToEsriAsciiGrid(Stream stream)
    {
        var extents = _heatMap.GetCurrentDataRange();

        _heatMap.SerializeToEsriAsciiGrid(stream, extents);
    }

    /// <summary>
    /// Returns 0 when no heat map is set.
    /// </summary>
    public long GetDataVersion() => _heatMap?.DataVersion ?? 0;

    public (BitmapSource image, Rect worldRect, long dataVersion) RenderToBitmap(double minX, double minY, double maxX, double maxY,
        int pixelWidth, int pixelHeight, double mapScale, DpiScale dpiScale)
    {
        var binSize = _heatMap.BinSize;

        // Calculate map tile boundaries that encompass the requested rectangle
        var tileMinX = Math.Floor(minX / binSize) * binSize;
        var tileMaxX = Math.Ceiling(maxX / binSize) * binSize;
        var tileMinY = Math.Floor(minY / binSize) * binSize;
        var tileMaxY = Math.Ceiling(maxY / binSize) * binSize;

        // Calculate pixel dimensions to maintain 1:1 aspect ratio
        var widthBinCount = (int)Math.Round((tileMaxX - tileMinX) * mapScale);
        var heightBinCount = (int)Math.Round((tileMaxY - tileMinY) * mapScale);

        // Create the world rectangle representing the bin-aligned render area
        var worldRect = new Rect(new Point(tileMinX, tileMinY), new Point(tileMaxX, tileMaxY));

        var image = RenderToBitmapImage(new Range2D(tileMinX, tileMinY, tileMaxX, tileMaxY),
                                      widthBinCount, heightBinCount, mapScale, dpiScale);

        return (image, worldRect, _heatMap.DataVersion);
    }

    public void Reset()
    {
        if (_heatMap == null)
            return;

        // Drops all bins but keeps the bin size and aggregation mode.
        _heatMap = new HeatMap(_heatMap.BinSize, _heatMap.BinAggregation);
    }

    public void AddData(double x, double y, double z)
    {
        // Points are ignored while no heat map is set, and z is narrowed to float.
        _heatMap?.AddPoint(new Point(x, y), (float)z);
    }

    public event EventHandler<EventArgs> DataChanged;

    /// <summary>
    /// AddData and Reset do not raise DataChanged; callers must call this themselves.
    /// </summary>
    public void NotifyDataChanged()
    {
        DataChanged?.Invoke(this, EventArgs.Empty);
    }
}
