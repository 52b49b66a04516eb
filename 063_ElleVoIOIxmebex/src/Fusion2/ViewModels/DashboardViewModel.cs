/*
 * Dashboard tool pane for one Fusion 2 client, showing its vehicles and solutions. Setting
 * Fusion2Client takes the device id and name from the client and builds a new SystemViewModel over
 * its fusion system. The setter dereferences the value, so it must not be null. Activation and
 * deactivation of the pane are forwarded to that child view model.
 */
using System;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.IO.Ixmebex.Fusion2.Models;

namespace ElleVo.IO.Ixmebex.Fusion2.ViewModels
{
    /// <summary>
    /// Dashboard tool of one Fusion 2 client: its vehicles and solutions with their live status.
    /// </summary>
    internal class DashboardViewModel : Tool
    {
        private Fusion2Client fusion2Client;

        public Fusion2Client Fusion2Client
        {
            get => fusion2Client;
            set
            {
                fusion2Client = value;
                DeviceId = value.Id;
                DisplayName = value.Name;
                FusionSystemViewModel = new SystemViewModel(value.FusionSystem);
                // FusionSystemViewModel has a private setter that raises no notification, so the
                // change is announced here.
                NotifyOfPropertyChange(nameof(FusionSystemViewModel));
            }
        }

        public Guid DeviceId { get; private set; }

        public SystemViewModel FusionSystemViewModel { get; private set; }

        public override PaneLocation PreferredLocation => PaneLocation.Right;

        protected override void OnActivate()
        {
            base.OnActivate();
            ScreenExtensions.TryActivate(FusionSystemViewModel);
        }

        protected override void OnDeactivate(bool close)
        {
            // The child is deactivated before the pane's own deactivation.
            ScreenExtensions.TryDeactivate(FusionSystemViewModel, close);
            base.OnDeactivate(close);
        }
    }
}
