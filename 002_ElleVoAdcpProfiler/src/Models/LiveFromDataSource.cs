/*
 * Feeds live observations into a LiveCapture: ADCP profile sections always, and heading and
 * elevation whenever their observers can be created. The constructor builds the capture and the
 * observers. It requires the ADCP observer, and requires heading or elevation observers only when
 * the settings ask for external values. On any failure it tears down what it made and rethrows.
 * Each handler drops input while paused and swallows capture errors, so one bad observation does
 * not stop the stream. FinishProfile stops the observers and completes the capture, while Dispose
 * stops everything without finishing.
 */
using System;
using ElleVo.AdcpProfiler.Models.Logging;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.AdcpProfiler.Models
{
    class LiveFromDataSource : IDisposable
    {
        private readonly ObservationObserver<AdcpProfileSectionObservation> adcpDataObserver;
        private readonly ObservationObserver<HeadingObservation> headingDataObserver;
        private readonly ObservationObserver<ElevationObservation> elevationDataObserver;

        /// <summary>
        /// Only Pause and Resume change this flag. While it is true, the handlers discard
        /// observations rather than queue them, so data arriving during a pause is lost.
        /// </summary>
        private bool isPaused;

        public LiveFromDataSource(ProfilerSettings settings)
        {
            try
            {
                LiveCapture = new LiveCapture(settings);
                adcpDataObserver =
                    ObservationObserver<AdcpProfileSectionObservation>.Create(settings.AdcpDataSource,
                        OnAdcpObservation);
                // A null ADCP observer is always fatal, whatever the other settings say.
                if (adcpDataObserver == null)
                {
                    throw new InvalidOperationException("ADCP source must be set.");
                }

                headingDataObserver =
                    ObservationObserver<HeadingObservation>.Create(settings.HeadingDataSource, OnHeadingObservation);
                // The observer is created even when UseExternalHeading is false, and if it exists
                // its observations still reach the capture.
                if (settings.UseExternalHeading && headingDataObserver == null)
                {
                    throw new InvalidOperationException("Heading source must be set if using an external heading.");
                }

                elevationDataObserver =
                    ObservationObserver<ElevationObservation>.Create(settings.ElevationDataSource,
                        OnElevationObservation);
                if (settings.UseExternalElevation && elevationDataObserver == null)
                {
                    throw new InvalidOperationException("Elevation source must be set if using an external heading.");
                }

            }
            catch (Exception)
            {
                // cleanup observers on any failure
                Cleanup();
                throw;
            }
        }

        public LiveCapture LiveCapture { get; }
        public string ProfileId => LiveCapture.ProfileId;

        private void OnAdcpObservation(object sender, AdcpProfileSectionObservation observation)
        {
            if (isPaused || observation == null)
            {
                return;
            }
            try
            {
                // Each section is placed by the observation's own UTC time, not by when it
                // arrived.
                LiveCapture.AddProfileSection(observation.UtcTime, observation.Data);
            }
            catch
            {
                /* don't worry if this fails, just keep going */
            }
        }

        private void OnHeadingObservation(object sender, HeadingObservation observation)
        {
            if (isPaused || observation == null)
            {
                return;
            }
            try
            {
                // The heading is passed to the capture in decimal degrees.
                LiveCapture.AddExternalHeading(observation.UtcTime, observation.Heading.DecimalDegrees);
            }
            catch
            {
                /* don't worry if this fails, just keep going */
            }
        }

        private void OnElevationObservation(object sender, ElevationObservation observation)
        {
            if (isPaused || observation == null)
            {
                return;
            }
            try
            {
                // The depth is passed in metres from the elevation observation.
                LiveCapture.AddExternalDepth(observation.UtcTime, observation.Depth.Metres);
            }
            catch
            {
                /* don't worry if this fails, just keep going */
            }
        }

        public void Pause()
        {
            isPaused = true;
        }
        /// <summary>
        /// CanPause and CanResume are exact opposites, so exactly one of them is true at any time.
        /// </summary>
        public bool CanPause => !isPaused;
        public void Resume()
        {
            isPaused = false;
        }
        public bool CanResume => isPaused;

        public bool FinishProfile(bool saveProfileData = true)
        {
            // The observers are unloaded first so no further observation reaches the capture while
            // it finishes.
            Cleanup();
            var profile = LiveCapture.FinishProfile(saveProfileData);
            return profile;
        }

        private void Cleanup()
        {
            // The null-conditional calls let Cleanup run from the constructor's catch, where later
            // observers may not exist yet.
            headingDataObserver?.Unload();
            elevationDataObserver?.Unload();
            adcpDataObserver?.Unload();
            LiveCapture.Dispose();
        }

        public void Dispose()
        {
            Cleanup();
        }
    }
}
