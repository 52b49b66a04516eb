/*
 * Dialog model that edits the AutoTrack settings of a SchillingUhd on a private copy and hands
 * that copy to the device only when Ok is called. The edit properties pass straight through to the
 * copy, while the chosen guidance is turned into an id only on Ok.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;

namespace ElleVo.IO.Schilling.ViewModels
{
    /// <summary>
    /// Edits a copy of the AutoTrack settings: the point-to-route guidance it follows, whether it
    /// runs, how often it sends, reversed steering and the source number; Ok hands the copy to the
    /// device.
    /// </summary>
    public class ConfigureAutoTrackViewModel : Screen
    {
        private readonly SchillingUhd device;
        private readonly AutoTrackConfig config;

        public ConfigureAutoTrackViewModel(SchillingUhd device, IEnumerable<IGuidanceServiceEx> guidanceServices)
        {
            DisplayName = "Configure AutoTrack";
            this.device = device;
            // This is a copy, so edits made before Cancel never touch the device's own config.
            config = new AutoTrackConfig(device.AutoTrack.Config);
            Guidances = guidanceServices.SelectMany(s => s.Items.OfType<PointToRouteGuidance>()).ToList();
            // The selection is null when no listed guidance carries the saved id.
            SelectedGuidance = Guidances.FirstOrDefault(g => g.Id == config.GuidanceCalculationId);
        }

        public IList<PointToRouteGuidance> Guidances { get; }

        public PointToRouteGuidance SelectedGuidance { get; set; }

        public bool IsEnabled
        {
            get => config.IsEnabled;
            set => config.IsEnabled = value;
        }

        public bool Inverse
        {
            get => config.Inverse;
            set => config.Inverse = value;
        }

        public double UpdateIntervalSeconds
        {
            get => config.UpdateInterval.TotalSeconds;
            // The value is in seconds as a double, so 0.5 stores an interval of 500 ms.
            set => config.UpdateInterval = TimeSpan.FromSeconds(value);
        }

        public int Source
        {
            get => config.Source;
            set => config.Source = value;
        }

        public void Ok()
        {
            // With no selection, Guid.Empty is saved.
            config.GuidanceCalculationId = SelectedGuidance?.Id ?? Guid.Empty;
            device.AutoTrack.UpdateConfig(config);
            // The device is notified only after the new config is in place.
            device.NotifyConfigurationChanged();
            TryClose(true);
        }

        public void Cancel()
        {
            TryClose(false);
        }
    }
}
