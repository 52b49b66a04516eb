/*
 * Conductor pane that groups three child screens over one profiler service: archived results, live
 * capture and the shared settings editor with OK and Cancel. Each child receives the same service,
 * and the pane floats and is keyed by the Guid passed to its base.
 */
using ElleVo.AdcpProfiler.Models;
using ElleVo.Framework.Framework;
using ElleVo.Framework.Services;
using System;

namespace ElleVo.AdcpProfiler.ViewModels
{
    internal class ProfilerServiceViewModel : ConductorOneActiveTool
    {
        public ProfilerServiceViewModel(Guid id, ProfilerService service)
            :base(id)
        {
            ProfilerService = service;
            PreferredLocation = PaneLocation.Floating;
            DisplayName = "ADCP Profiler";
            Items.Add(new ArchivedViewModel(service, null) { DisplayName = "Archived" });
            Items.Add(new LiveServiceViewModel(service) { DisplayName = "Live Capture" });
            Items.Add(new SettingsViewModel(service.ProfilerSettings, ElleVo.Framework.DialogButtons.OK | ElleVo.Framework.DialogButtons.Cancel) { DisplayName = "Settings" });
        }

        public ProfilerService ProfilerService { get; }
    }
}
