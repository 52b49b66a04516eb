/*
 * Keeps a local copy of one remote sensor's heat map and colour map, built from the state messages
 * it receives. Config changes rebuild the heat map only when the bin size changes, and rebuild the
 * colour map only when the palette changes. Each state carries a data version, so a state that is
 * already applied is skipped without deserialising. The colour map is rebuilt when the state's
 * range or the configured palette differs from the current one.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.Common.SparseGrids;
using ElleVo.NavViewCore.Protobuf.State;
using Microsoft.Extensions.Logging;

namespace ElleVo.ConnectionService.MagneticFieldConnection.Models;

internal static class FloatExtensions
{
    internal static bool IsEqual(this float a, float b, float epsilon)
    {
        // The exact-equality test lets equal infinities match, because the difference of two equal
        // infinities is NaN and fails the tolerance test.
        return (a == b || Math.Abs(a - b) < epsilon);
    }
}

internal class RemoteMagneticFieldSensor : IMagneticFieldSensor 
{
    private readonly RemoteMagneticFieldCalculation _magneticFieldCalculation;
    private readonly ILogger _logger;
    /// <summary>
    /// Null until the first state sets a range or after ClearHeatMap; the builder reads it through
    /// a delegate, so it always sees the current value.
    /// </summary>
    private ColorMapItem? _colorMapItem;
    
    public RemoteMagneticFieldSensor(
        MagneticFieldSensorConfig config, 
        RemoteMagneticFieldCalculation magneticFieldCalculation,
        ILogger logger)
    {
        Config = config;
        _magneticFieldCalculation = magneticFieldCalculation;
        _logger = logger;
        HeatMapBuilder = new HeatMapBuilder(logger)
            .WithHeatMap(
                new HeatMap(Config.BinSize.Projected2DValue, HeatMapBinAggregation.Average),
                resampleOldData: false)
            .WithColorMapItem(() => _colorMapItem);
        // Config already equals config and there is no colour map yet, so neither branch of
        // ApplyConfig runs here.
        ApplyConfig(config);
    }

    public MagneticFieldSensorConfig Config { get; private set; }

    public Guid Id => Config.Id;

    public string Name => Config.Name;

    public string Description => Config.Description;

    public HeatMapBuilder HeatMapBuilder { get; }
    
    public ColorMapItem? ColorMapItem => _colorMapItem;

    public event EventHandler<EventArgs>? ConfigChanged;

    public void NotifyConfigChanged()
    {
        ConfigChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler<EventArgs>? HeatMapChanged;

    public void NotifyHeatMapChanged()
    {
        HeatMapChanged?.Invoke(this, EventArgs.Empty);
    }

    public void UpdateConfig(MagneticFieldSensorConfig config)
    {
        if (config == null || Config.Equals(config))
        {
            return;
        }
        ApplyConfig(config);
        // Config is replaced only after ApplyConfig, because ApplyConfig compares the new bin size
        // with the old one held in Config.
        Config = config;
        NotifyConfigChanged();
    }
    
    private void ApplyConfig(MagneticFieldSensorConfig config)
    {
        if (config.BinSize != Config.BinSize)
        {
            // A new bin size replaces the heat map and resamples the old data into the new bins
            // instead of dropping it.
            HeatMapBuilder.WithHeatMap(
                new HeatMap(config.BinSize.Projected2DValue, HeatMapBinAggregation.Average),
                resampleOldData: true);
        }
        // A palette change keeps the current range, e.g. bounds 0 and 50 carry over to the new
        // palette.
        if (_colorMapItem != null && config.Palette != _colorMapItem.ColorMap.PaletteName)
        {
            double lower = _colorMapItem.ColorMap.Lower;
            double upper = _colorMapItem.ColorMap.Upper;
            _colorMapItem = TryCreateColorMapItem((float)lower, (float)upper, config.Palette);
        }
    }

    public void ClearHeatMap()
    {
        HeatMapBuilder.WithHeatMap(
            new HeatMap(Config.BinSize.Projected2DValue, HeatMapBinAggregation.Average),
            resampleOldData: false);
        _colorMapItem = null;
    }

    private static ColorMapItem? TryCreateColorMapItem(float lower, float upper, string paletteName)
    {
        try
        {
            return ColorMapItem.CreateWithTransparency(new ColorMapConfig
            {
                Lower = lower,
                Upper = upper,
                Palette = paletteName
            });
        }
        catch
        {
            // Palette not found or other error
            return null;
        }
    }

    public void UpdateState(MagneticFieldSensorState state)
    {
        if (state == null )
        {
            return;
        }

        // An equal version means this data is already shown, so the heat map is neither
        // deserialised nor replaced.
        if (state.Version == HeatMapBuilder.GetDataVersion())
        {
            return;
        }

        var data = HeatMap.DeserializeFromBytes(state.HeatMapData);
        // Ranges are compared with a 0.01 tolerance: a state min of 10.004 against a lower bound
        // of 10.0 keeps the map, while 10.02 rebuilds it.
        if (_colorMapItem == null 
            || !state.RangeMin.IsEqual((float)_colorMapItem.ColorMap.Lower, 0.01f) 
            || !state.RangeMax.IsEqual((float)_colorMapItem.ColorMap.Upper, 0.01f)
            || _colorMapItem.ColorMap.PaletteName != Config.Palette)
        {
            _colorMapItem = TryCreateColorMapItem(state.RangeMin, state.RangeMax, Config.Palette);
        }
        // The remote data replaces the local heat map entirely, without resampling.
        HeatMapBuilder.WithHeatMap(data, resampleOldData: false);
        NotifyHeatMapChanged();
    }

    public void SaveHeatMap(string directory, string baseSensorFileName)
    {
        MagneticFieldSensorCalculation.SaveHeatMap(HeatMapBuilder, directory, baseSensorFileName );
    }
    
    public void Dispose()
    {
    }
}
