namespace ElleVo.IO.QuavevikEvnevio.Profiler.ViewModels
{
    using System;
    using ElleVo.Common.ViewModel;
    using ElleVo.NavViewCore.Observations;
    using ElleVo.NavViewCore.Observations.Events;

    /// <summary>
    /// ScanCaptureViewModel is the view model for <see cref="ScanCaptureView" />.
    /// </summary>
    internal class ScanCaptureViewModel : RealTimeUIViewModelBase
    {
        /// <summary>
        /// Holds the latest observation from each head; the UI refresh reads them rather than the
        /// event handlers drawing.
        /// </summary>
        private readonly QuavevikProfiler profiler;
        private ImagingObservation masterImagingObservation;
        private ImagingObservation slaveImagingObservation;

        /// <summary>
        /// ScanCaptureViewModel is the view model for <see cref="ScanCaptureView" />.
        /// </summary>
        /// <param name="profiler">The profiler.</param>
        public ScanCaptureViewModel(QuavevikProfiler profiler)
        {
            this.profiler = profiler;
            DisplayName = "Capture";
            // Both heads are shown by default.
            ShowMaster = true;
            ShowSlave = true;
            ProfilesViewModel = new ProfilesViewModel();
            // Handlers only store a reference, so they stay cheap and do no UI work.
            profiler.QuavevikProfilerDataSentenceStrategy.MasterImagingDataDataSource.NewObservation += MasterOnNewImagingbservation;
            profiler.QuavevikProfilerDataSentenceStrategy.SlaveImagingDataDataSource.NewObservation += SlaveOnNewImagingbservation;
        }

        /// <summary>
        /// Gets the profiles view model.
        /// </summary>
        /// <value>The profiles view model.</value>
        public ProfilesViewModel ProfilesViewModel { get; private set; }

        public bool ShowMaster { get; set; }
        public bool ShowSlave { get; set; }

        /// <summary>
        /// Masters the on new imagingbservation.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="observationEventArgs">The <see cref="ObservationEventArgs{ImagingObservation}" /> instance containing the event data.</param>
        private void MasterOnNewImagingbservation(object sender, ObservationEventArgs<ImagingObservation> observationEventArgs)
        {
            masterImagingObservation = observationEventArgs.Observation;
        }

        /// <summary>
        /// Slaves the on new imagingbservation.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="observationEventArgs">The <see cref="ObservationEventArgs{ImagingObservation}" /> instance containing the event data.</param>
        private void SlaveOnNewImagingbservation(object sender, ObservationEventArgs<ImagingObservation> observationEventArgs)
        {
            slaveImagingObservation = observationEventArgs.Observation;
        }

        private ImagingObservation GetDisplayMasterObservation()
        {
            // A head with no data or data older than 30 seconds is shown as empty, so a silent
            // head is cleared from the chart instead of freezing.
            return !ShowMaster || masterImagingObservation?.Age > TimeSpan.FromSeconds(30) ? null : masterImagingObservation;
        }

        private ImagingObservation GetDisplaySlaveObservation()
        {
            return !ShowSlave || slaveImagingObservation?.Age > TimeSpan.FromSeconds(30) ? null : slaveImagingObservation;
        }

        /// <summary>
        /// Updates the data.
        /// </summary>
        protected override void UpdateData()
        {
            // Master is updated first, so on first use the master series is added to the chart
            // before the slave series.
            ProfilesViewModel.Update(ProfileSource.Master, GetDisplayMasterObservation());
            ProfilesViewModel.Update(ProfileSource.Slave, GetDisplaySlaveObservation());
        }

        /// <summary>
        /// Called when [dispose].
        /// </summary>
        protected override void OnDispose()
        {
            // Unsubscribing stops the data sources holding this view model alive after it is
            // disposed.
            profiler.QuavevikProfilerDataSentenceStrategy.MasterImagingDataDataSource.NewObservation -= MasterOnNewImagingbservation;
            profiler.QuavevikProfilerDataSentenceStrategy.SlaveImagingDataDataSource.NewObservation -= SlaveOnNewImagingbservation;
            base.OnDispose();
        }
    }
}
