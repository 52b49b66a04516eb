/*
 * Settings dialog model for archived profiles, built on the shared settings view model with OK and
 * Cancel buttons and the data-source settings section hidden.
 */
using System.Windows;

using ElleVo.AdcpProfiler.Models;
using ElleVo.Common.Time;
using ElleVo.Framework;

using Screen = Caliburn.Micro.Screen;

namespace ElleVo.AdcpProfiler.ViewModels
{
    internal class ArchiveSettingsViewModel : SettingsViewModel
    {
        public ArchiveSettingsViewModel(ProfilerSettings settings)
            : base(settings, DialogButtons.Ok | DialogButtons.Cancel)
        {
            DialogButtons = DialogButtons.Ok | DialogButtons.Cancel;
            SourceSettingsVisibility = Visibility.Collapsed;
        }
    }
}
