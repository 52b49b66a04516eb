/*
 * Settings dialog view model for live capture that offers only OK and Cancel and shows the source
 * settings section; the button set goes to the base constructor and is assigned again after it.
 */
using ElleVo.AdcpProfiler.Models;
using ElleVo.Framework;
using System.Windows;

namespace ElleVo.AdcpProfiler.ViewModels
{
    internal class LiveSettingsViewModel : SettingsViewModel
    {
        public LiveSettingsViewModel(ProfilerSettings settings)
            :base(settings, ElleVo.Framework.DialogButtons.OK | DialogButtons.Cancel)
        {
            DialogButtons = ElleVo.Framework.DialogButtons.OK | DialogButtons.Cancel;
            SourceSettingsVisibility = Visibility.Visible;
            DisplayName = "ADCP Live Capture Settings";
        }
    }
}
