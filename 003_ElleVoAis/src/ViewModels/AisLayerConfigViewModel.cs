/*
 * Wraps an AisLayerConfig for binding. Its line and text graphic settings are exposed through
 * child view models built once from the same config object's sub-settings.
 */
using Caliburn.Micro;
using ElleVo.Ais.Models;
using ElleVo.Maps.ViewModels;

namespace ElleVo.Ais.ViewModels;

internal class AisLayerConfigViewModel : PropertyChangedBase
{
    public AisLayerConfigViewModel(AisLayerConfig config)
    {
        Config = config;

        LineConfig = new LineGraphicConfigViewModel(Config.LineConfig);
        TextConfig = new TextGraphicConfigViewModel(Config.TextConfig);
    }

    public AisLayerConfig Config { get; }

    public LineGraphicConfigViewModel LineConfig { get; }

    public TextGraphicConfigViewModel TextConfig { get; }
}
