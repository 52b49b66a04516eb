/*
 * Settings dialog view model for continuous live capture: it passes settings and buttons to the
 * shared editor, shows the source and continuous sections, and hides the elevation source.
 */
using ElleVo.AdcpProfiler.Models;
using ElleVo.Framework;
using System.Windows;

namespace ElleVo.AdcpProfiler.ViewModels
{
    internal class ContinuousSettingsViewModel : SettingsViewModel
    {
        public ContinuousSettingsViewModel(ProfilerSettings settings, DialogButtons buttons = ElleVo.Framework.DialogButtons.All)
            :base(settings, buttons)
        {
            DisplayName = "ADCP Continuous Live Capture Settings";
            SourceSettingsVisibility = Visibility.Visible;
            ContinuousSettingsVisibility = Visibility.Visible;
            HasElevationSource = false;   // remove fixed elevation for continuous profiles for now
        }
    }
}
