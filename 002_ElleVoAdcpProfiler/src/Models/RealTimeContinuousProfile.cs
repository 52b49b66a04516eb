/*
 * Runs live processing for a local continuous profile. Load tears down the previous run, creates
 * the processing, subscribes one handler to each data source named in Settings and starts a timer.
 * Unload stops the timer, drops the subscriptions and disposes the capture. Every observation
 * reaches the processing under a single lock. Heading and elevation values are also kept in short
 * time-windowed lists that go along with each ADCP section. Each timer tick asks the processing
 * for a status, stores it for GetStatus and raises StatusUpdated.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using ElleVo.AdcpProfiler.Models.Logging;
using ElleVo.AdcpProfiler.Models.Processing;
using ElleVo.AdcpProfiler.Models.Status;
using ElleVo.Configuration.License;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.AdcpProfiler.Models
{
    /// <summary>
    /// A continuous profile of the local profiler: while loaded it bins the live ADCP sections
    /// (with the external heading, elevation, position, temperature and vessel velocity that the
    /// settings name) and publishes a status every ProcessInterval, which is also logged.
    /// Nothing runs unless ADCP profiling is licensed.
    /// </summary>
    internal class RealTimeContinuousProfile : ContinuousProfile
    {
        private readonly IAppConfiguration config;
        /// <summary>
        /// Guards processing and the headings and depths lists, which the observation handlers and
        /// the thread-pool timer callback both touch.
        /// </summary>
        private readonly object syncLock = new object();
        private readonly List<TimeTaggedValue> headings = new List<TimeTaggedValue>();
        private readonly List<TimeTaggedValue> depths = new List<TimeTaggedValue>();
        /// <summary>
        /// Holds one unload action per successful subscription; Unload runs them all and clears the
        /// list.
        /// </summary>
        private readonly List<Action> observers = new List<Action>();

        private ContinuousProcessingProfile processing;
        private ContinuousCapture capture;
        private Timer timer;
        /// <summary>
        /// The status from the latest tick that produced one; it is null until then.
        /// </summary>
        private ProfileStatus lastStatus;

        public RealTimeContinuousProfile(Guid id, IAppConfiguration config) : base(id)
        {
            this.config = config;
        }

        public override void Load()
        {
            // Unloading first means a repeated Load never leaves an older timer or subscription
            // running.
            Unload();

            // Without a config, or without the ADCP profiling feature, Load stops here, so nothing
            // is subscribed and no timer runs.
            if (!(config?.AppFeatures.HasAdcpProfiling ?? false))
                return;

            // processing is assigned under the lock because Locked and Add read it from
            // observation and timer callbacks.
            lock (syncLock)
            {
                processing = new ContinuousProcessingProfile(Id, Settings);
            }
            capture = new ContinuousCapture(this);

            Observe<AdcpProfileSectionObservation>(Settings.AdcpDataSource, OnAdcpObservation);
            // Headings and elevations are both stored for the ADCP sections and forwarded to
            // processing; the other sources are only forwarded.
            Observe<HeadingObservation>(Settings.HeadingDataSource, (s, o) => Add(headings, o.GetTimeTaggedValue(), () => processing.AddVesselHeading(o.Heading)));
            Observe<ElevationObservation>(Settings.ElevationDataSource, (s, o) => Add(depths, o.GetTimeTaggedValue(), () => processing.AddExternalElevation(o.Elevation)));
            Observe<ElevationObservation>(Settings.SeabedElevationDataSource, (s, o) => Locked(() => processing.AddSeabedElevation(o.Elevation)));
            Observe<Geographic2DObservation>(Settings.Geographic2DDataSource, (s, o) => Locked(() => processing.UpdateGeographic2D(o.Geographic2D)));
            Observe<TemperatureObservation>(Settings.TemperatureDataSource, (s, o) => Locked(() => processing.AddTemperature(o.Temperature)));
            Observe<VelocityHorizontalObservation>(Settings.VelocityHorizontalDataSource, (s, o) => Locked(() => processing.AddVesselSpeed(o)));

            // ProcessInterval is both the first delay and the period, so the first status comes
            // one interval after Load.
            timer = new Timer(OnProcess, null, Settings.ProcessInterval, Settings.ProcessInterval);
        }

        public override void Unload()
        {
            // Stopping the timer first ends new status ticks before the subscriptions are
            // released.
            timer?.Dispose();
            timer = null;
            foreach (var unload in observers)
                unload();
            // Clearing the list keeps a second Unload, such as the one at the start of Load, from
            // running the same unload actions again.
            observers.Clear();
            capture?.Dispose();
            capture = null;
        }

        /// <summary>
        /// Applies the current settings to the processing and discards the binned data.
        /// </summary>
        public void Reset()
        {
            // Does nothing if Load has never created processing, because Locked skips a null
            // processing.
            Locked(() => processing.Reset());
        }

        public override ProfileStatus GetStatus()
        {
            // Returns the stored result of the last tick rather than asking processing, so it
            // stays null before the first status arrives.
            return lastStatus;
        }

        private void Observe<T>(Guid dataSourceId, Action<object, T> handler) where T : Observation
        {
            var observer = ObservationObserver<T>.Create(dataSourceId, (s, o) =>
            {
                // Null observations are dropped before the handler runs.
                if (o == null)
                    return;
                try
                {
                    handler(s, o);
                }
                catch (Exception e)
                {
                    // One bad reading must not stop the live feed.
                    Trace.WriteLine(e.Message);
                }
            });
            // When Create returns null, that data source is simply not observed and nothing is
            // added for Unload.
            if (observer != null)
                observers.Add(observer.Unload);
        }

        private void OnAdcpObservation(object sender, AdcpProfileSectionObservation observation)
        {
            if (observation.Data == null)
                return;

            // The section keeps the observation's UTC time so processing can relate it to the
            // stored headings and depths.
            var section = new TimeTaggedAdcpProfileSection(observation.UtcTime, observation.Data);
            // headings and depths are passed while the lock is held, so Add cannot change them
            // during the call.
            Locked(() => processing.AddAdcpProfileSection(section, headings, depths, Settings));
        }

        /// <summary>
        /// Keeps the external values that interpolation can still reach: those within twice the
        /// allowed data gap of the newest.
        /// </summary>
        private void Add(List<TimeTaggedValue> values, TimeTaggedValue value, Action apply)
        {
            lock (syncLock)
            {
                values.Add(value);
                // The cutoff is measured from the newest value. With MaxExternalSensorsDataGap of
                // 5 s and a value at t = 100 s, values older than t = 90 s are removed.
                var oldest = value.UtcTime - Settings.MaxExternalSensorsDataGap - Settings.MaxExternalSensorsDataGap;
                values.RemoveAll(v => v.UtcTime < oldest);
                // The value is stored even before processing exists; only forwarding it waits for
                // processing.
                if (processing != null)
                    apply();
            }
        }

        private void Locked(Action action)
        {
            lock (syncLock)
            {
                if (processing != null)
                    action();
            }
        }

        private void OnProcess(object state)
        {
            ProfileStatus status = null;
            // status stays null when processing is missing or returns none, and then nothing is
            // stored or raised.
            Locked(() => status = processing.GetStatus());
            if (status == null)
                return;

            lastStatus = status;
            try
            {
                // Handler exceptions are caught and traced so they do not escape on the timer's
                // thread-pool thread.
                NotifyStatusUpdated(status);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }
        }
    }
}
