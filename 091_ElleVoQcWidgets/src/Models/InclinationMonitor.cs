/*
 * Runs as a hosted background loop that turns incoming pitch/roll readings into InclinationState
 * values and publishes them through StateChanged. The observer callbacks only filter and stash the
 * newest pitch/roll and heading observations with Interlocked.Exchange. Every 500 ms ExecuteAsync
 * takes the stashed pitch/roll reading, optionally rotates it using the stored heading, and raises
 * the event. UpdateConfig replaces Config wholesale and re-points both observers at the configured
 * sources, so the constructor must call ApplyConfig once for the defaults to take effect.
 */
using ElleVo.Common.Services;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.QcWidgets.Models
{
    /// <summary>
    /// Inclination monitor.
    /// </summary>
    /// <remarks>
    /// Inclination - tilt direction magnitude, platform rotation.
    /// </remarks>
    internal class InclinationMonitor : BackgroundService
    {
        /// <summary>
        /// Event raised when configuration is changed.
        /// </summary>
        public event EventHandler<EventArgs> ConfigChanged;

        /// <summary>
        /// Event raised when state is changed.
        /// </summary>
        public event EventHandler<InclinationStateEventArgs> StateChanged;

        private ILogger<InclinationMonitor> logger;
        /// <summary>
        /// Both observers are created once and only re-targeted by ApplyConfig, so their callbacks
        /// stay bound for the life of the monitor.
        /// </summary>
        private readonly ObservationObserverEx<PitchRollObservation> pitchRollObserver;
        private readonly ObservationObserverEx<HeadingObservation> referenceHeadingObserver;
        /// <summary>
        /// The observer callbacks write these slots and the loop reads them. The pitch/roll slot is
        /// cleared on each read, so each observation is published at most once. The heading slot is
        /// never cleared and is reused until it is a minute old.
        /// </summary>
        private PitchRollObservation lastPitchRollObservation;
        private HeadingObservation lastHeadingObservation;

        public InclinationMonitor(ILogger<InclinationMonitor> logger)
        {
            this.logger = logger;
            this.Config = new InclinationMonitorConfig();
            pitchRollObserver = new ObservationObserverEx<PitchRollObservation>(OnPitchRollObservation);
            referenceHeadingObserver = new ObservationObserverEx<HeadingObservation>(OnReferenceHeadingObservation);
            ApplyConfig();
        }

        /// <summary>
        /// Gets the inclination monitor configuration.
        /// </summary>
        public InclinationMonitorConfig Config { get; private set; }

        /// <summary>
        /// The state of the inclination monitor.
        /// </summary>
        public InclinationState State { get; private set; }

        /// <summary>
        /// Update configuration.
        /// </summary>
        /// <param name="config">Configuration settings.</param>
        public void UpdateConfig(InclinationMonitorConfig config)
        {
            // Copying the argument keeps later edits to the caller's object from changing the
            // monitor's settings without ApplyConfig running; a null argument throws in the copy
            // constructor.
            Config = new InclinationMonitorConfig(config);
            ApplyConfig();
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        private void ApplyConfig()
        {
            pitchRollObserver.UpdateSource(Config.PitchRollDataSourceId);
            referenceHeadingObserver.UpdateSource(Config.ReferenceHeadingDataSourceId);
        }

        /// <summary>
        /// Notify calculation state changed.
        /// </summary>
        private void NotifyCalculationStateChanged(InclinationState state)
        {
            State = state;
            // An exception from a subscriber is swallowed here, so State has already been updated
            // and the loop still reaches its delay.
            try
            {
                StateChanged?.Invoke(this, state);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handle observation event.
        /// </summary>
        private void OnPitchRollObservation(object sender, PitchRollObservation obs)
        {
            // Bounds are inclusive and apply to both axes. With the default ±10°, a pitch of 10°
            // passes, but a pitch of 10.1° or a roll of −12° drops the whole observation and
            // leaves the previously stored one in place.
            if (obs.Pitch < Config.MinimumAcceptedValue || obs.Pitch > Config.MaximumAcceptedValue)
            {
                return;
            }
            if (obs.Roll < Config.MinimumAcceptedValue || obs.Roll > Config.MaximumAcceptedValue)
            {
                return;
            }

            // Only the newest accepted reading is kept; readings that arrive between two loop
            // ticks overwrite each other.
            Interlocked.Exchange(ref lastPitchRollObservation, obs);
        }

        /// <summary>
        /// Handle observation event.
        /// </summary>
        private void OnReferenceHeadingObservation(object sender, HeadingObservation obs)
        {
            Interlocked.Exchange(ref lastHeadingObservation, obs);
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            logger.LogInformation("Inclination monitor is running.");

            while(!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    // Taking and clearing in one atomic step means a reading that arrives after
                    // this line waits for the next tick instead of being lost or published twice.
                    var obs = Interlocked.Exchange(ref lastPitchRollObservation, null);
                    if (obs != null)
                    {
                        if (Config.RotatePitchRoll)
                        {
                            // With rotation on, the reading is discarded and no state event is
                            // raised for this tick if no heading has arrived yet, if the heading
                            // is invalid, or if it is a minute old or older.
                            if (lastHeadingObservation != null)
                            {
                                if (lastHeadingObservation.Heading.IsValid && 
                                    (lastHeadingObservation.Age < TimeSpan.FromMinutes(1)))
                                {
                                    NotifyCalculationStateChanged(InclinationState.CreateRotated(obs, 
                                        lastHeadingObservation.Heading, Config.TargetHeading));
                                }
                            }
                        }
                        else
                        {
                            NotifyCalculationStateChanged(InclinationState.Create(obs));
                        }
                    }

                    // Cancellation during the delay throws TaskCanceledException, which is the
                    // normal way out of the loop.
                    await Task.Delay(500, stoppingToken);
                }
                catch (TaskCanceledException)
                {
                    break;
                }
                catch (Exception error)
                {
                    // Any other exception is logged and the loop continues; if it was thrown
                    // before the delay, the next pass starts at once.
                    logger.LogError(error, "Inclination monitor");
                }
            }

            logger.LogInformation("Inclination monitor is existing.");
        }
    }
}
