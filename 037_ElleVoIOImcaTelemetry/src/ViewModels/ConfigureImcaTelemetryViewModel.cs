/*
 * Shows a dialog that edits a working ImcaTelemetryConfig built from the live telemetry's
 * configuration, with receive and transmit editors each bound to one part of that working config.
 * On Ok the receive editor saves first, then the working config goes back to the telemetry only if
 * it differs from the current one; Cancel closes without passing it back.
 */
namespace ElleVo.IO.ImcaTelemetry.ViewModels
{
    using System;
    using Caliburn.Micro;

    internal class ConfigureImcaTelemetryViewModel : Screen
    {
        private ImcaTelemetryConfig config;
        public ConfigureImcaTelemetryViewModel(ImcaTelemetry imcaTelemetry)
        {
            DisplayName = "Configure IMCA Telemetry";
            ImcaTelemetry = imcaTelemetry ?? throw new ArgumentNullException();

            // Runs here and again on initialize, so the dialog reflects the telemetry's
            // configuration at activation and earlier unsaved edits are discarded.
            UpdateFromModel();
        }

        public ImcaTelemetry ImcaTelemetry { get; }

        public ConfigureReceiveReportsViewModel ReceiveViewModel { get; private set; }
        public ConfigureTransmitReportsViewModel TransmitViewModel { get; private set; }

        protected override void OnInitialize()
        {
            UpdateFromModel();
            base.OnInitialize();
        }

        private void UpdateFromModel()
        {
            // Child editors are recreated around the fresh working config, and the notifications
            // make bound views pick up the new instances.
            config = new ImcaTelemetryConfig(ImcaTelemetry.Config);
            ReceiveViewModel = new ConfigureReceiveReportsViewModel(config.ReceiveConfig);
            TransmitViewModel = new ConfigureTransmitReportsViewModel(config.TransmitConfig);

            NotifyOfPropertyChange(nameof(ReceiveViewModel));
            NotifyOfPropertyChange(nameof(TransmitViewModel));
        }

        public void Ok()
        {
            // Runs before the comparison so that whatever the receive editor writes into the
            // working config is included when deciding whether to update.
            ReceiveViewModel.SaveChanges();

            if (!config.Equals(ImcaTelemetry.Config))
                ImcaTelemetry.UpdateConfig(config);

            TryClose();
        }

        public void Cancel()
        {
            TryClose();
        }
    }
}
