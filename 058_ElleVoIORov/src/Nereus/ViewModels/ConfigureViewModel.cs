/*
 * Dialog screen that edits a NereusConfig built from the device's current decode config. Ok hands
 * that config to the device only when it no longer equals the device's own, and both Ok and Cancel
 * close the dialog.
 */
using Caliburn.Micro;

namespace ElleVo.IO.Rov.Nereus.ViewModels
{
  internal class ConfigureViewModel : Screen
  {
    public ConfigureViewModel(NereusDevice device)
    {
      DisplayName = "Configure Nereus ROV";
      Device = device;
      ConfigViewModel = new NereusConfigViewModel(new Models.NereusConfig(Device.NereusDecodeStrategy.Config));
    }

    public NereusDevice Device { get; }

    public NereusConfigViewModel ConfigViewModel { get; }

    public void Ok()
    {
      if (!Device.NereusDecodeStrategy.Config.Equals(ConfigViewModel.Config))
      {
        Device.UpdateConfig(ConfigViewModel.Config);
      }

      TryClose();
    }

    public void Cancel()
    {
      TryClose();
    }
  }
}
