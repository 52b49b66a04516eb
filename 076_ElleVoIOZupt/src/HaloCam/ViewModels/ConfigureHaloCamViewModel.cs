/*
 * Edits a working copy of the HaloCAM strategy's settings. The copy is taken on construction and
 * compared by value to report changes. Saving pushes it back through UpdateConfig. After a save or
 * revert it is copied again, so later edits start from what the strategy holds.
 */
using ElleVo.IO.Zupt.HaloCam.Models;
using ElleVo.IO.Zupt.ViewModels;

namespace ElleVo.IO.Zupt.HaloCam.ViewModels;

class ConfigureHaloCamViewModel : ConfigureDecodeStrategyViewModel
{
    public ConfigureHaloCamViewModel(HaloCamDecodeStrategy decodeStrategy) : base(decodeStrategy)
    {
        DisplayName = "Configure HaloCAM";
        UpdateFromModel();
    }

    public HaloCamDecodeStrategy? HaloCamDecodeStrategy => DecodeStrategy as HaloCamDecodeStrategy;

    public HaloCamConfig Config { get; private set; }

    public int MinimumTargetsFilter
    {
        get => Config.MinimumTargetsFilter;
        set
        {
            // Equal values are skipped so no redundant change notification is raised.
            if (Config.MinimumTargetsFilter == value) return;
            Config.MinimumTargetsFilter = value;
            NotifyOfPropertyChange(nameof(MinimumTargetsFilter));
        }
    }
    
    private void UpdateFromModel()
    {
        // Copying keeps edits away from the live strategy until SaveChanges.
        Config = new HaloCamConfig(HaloCamDecodeStrategy!.Config);
        NotifyOfPropertyChange(nameof(Config));
        NotifyOfPropertyChange(nameof(MinimumTargetsFilter));
    }
    
    public override bool HasChanges()
    {
        return !Config.Equals(HaloCamDecodeStrategy!.Config);
    }

    public override void SaveChanges()
    {
        HaloCamDecodeStrategy!.UpdateConfig(Config);
        UpdateFromModel();
    }

    public override void RevertChanges()
    {
        UpdateFromModel();
    }
}
