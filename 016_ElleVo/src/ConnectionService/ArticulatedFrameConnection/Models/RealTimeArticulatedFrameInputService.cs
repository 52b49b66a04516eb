/*
 * Feeds an articulated frame with the pose of a reference body on a repeating timer. The observer
 * is bound to the configured data source. On each loop pass it is asked for position, elevation,
 * heading and pitch/roll from half a second in the past, and only when all of them are valid are
 * they handed to ArticulatedFrame.UpdateBody. ApplyConfig can change the source and interval at
 * any time; StartAsync starts the loop, and StopAsync stops it and disposes the observer.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.Models {
    class RealTimeArticulatedFrameInputService : ArticulatedFrameInputService {
        private readonly ArticulatedFrame articulatedFrame;
        private readonly AsyncProcessingLoop asyncProcessingLoop;

        public RealTimeArticulatedFrameInputService(ArticulatedFrame articulatedFrame) {
            this.articulatedFrame = articulatedFrame;
            Config = new RealTimeConfig();
            // The observer is built with a 10 second span, and the loop takes its interval from
            // the default config until ApplyConfig replaces it.
            ReferenceBodyStateObserver = new InterpolatedBodyStateObserver(TimeSpan.FromSeconds(10));
            asyncProcessingLoop = new AsyncProcessingLoop {Interval = Config.UpdateInterval};
        }

        public RealTimeConfig Config { get; private set; }

        public InterpolatedBodyStateObserver ReferenceBodyStateObserver { get; }

        /// <summary>
        /// A null config is ignored; otherwise both the observer's source and the loop interval
        /// follow the new real-time settings at once, even while the loop is running.
        /// </summary>
        public override void ApplyConfig(Config config) {
            if (config == null) {
                return;
            }

            Config = config.RealTimeConfig;
            ReferenceBodyStateObserver.DataSourceId = Config.ReferenceBodyDataSourceId;
            asyncProcessingLoop.Interval = Config.UpdateInterval;
        }

        /// <summary>
        /// Re-binds the source before starting in case no ApplyConfig call came first; the returned
        /// task completes at once while the loop keeps running.
        /// </summary>
        public override Task StartAsync(CancellationToken cancellationToken) {
            ReferenceBodyStateObserver.DataSourceId = Config.ReferenceBodyDataSourceId;
            asyncProcessingLoop.Start(DoWorkAsync);

            return Task.CompletedTask;
        }

        /// <summary>
        /// The loop is stopped before the observer is disposed; this method does not recreate the
        /// observer.
        /// </summary>
        public override Task StopAsync(CancellationToken cancellationToken) {
            asyncProcessingLoop.Stop();
            ReferenceBodyStateObserver.Dispose();

            return Task.CompletedTask;
        }

        private Task DoWorkAsync() {
            try {
                // Reads half a second behind now: at system time 100.0 s the pose is requested for
                // 99.5 s. Each observation may be at most 5 s older than that.
                TimeSpan timeNow = TimeController.SystemNow - TimeSpan.FromMilliseconds(500);
                TimeSpan maxAge = TimeSpan.FromSeconds(5);

                // Each check returns early, so the frame is updated only when position, elevation,
                // heading, pitch and roll are all valid together; one missing value skips the
                // whole pass.
                Geographic2D geographic2D = ReferenceBodyStateObserver.GetGeographic2DObservation(timeNow, maxAge)?.Geographic2D ?? Geographic2D.Invalid;
                if (!geographic2D.IsValid) {
                    return Task.CompletedTask;
                }

                Length elevation = ReferenceBodyStateObserver.GetElevationObservation(timeNow, maxAge)?.Elevation ?? Length.Invalid;
                if (!elevation.IsValid) {
                    return Task.CompletedTask;
                }

                Angle heading = ReferenceBodyStateObserver.GetHeadingObservation(timeNow, maxAge)?.Heading ?? Angle.Invalid;
                if (!heading.IsValid) {
                    return Task.CompletedTask;
                }

                PitchRollObservation pitchRollObservation = ReferenceBodyStateObserver.GetPitchRollObservation(timeNow, maxAge);
                Angle pitch = pitchRollObservation?.Pitch ?? Angle.Invalid;
                Angle roll = pitchRollObservation?.Roll ?? Angle.Invalid;
                if (!pitch.IsValid || !roll.IsValid) {
                    return Task.CompletedTask;
                }

                articulatedFrame.UpdateBody(timeNow, geographic2D, elevation, heading, pitch, roll, true);
            }
            catch {
                // DO NOTHING
            }

            return Task.CompletedTask;
        }
    }
}
