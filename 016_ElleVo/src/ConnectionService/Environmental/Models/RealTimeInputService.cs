/*
 * Feeds a LocalEnvironmental with the inputs for its wind calculation. Wind velocity observations
 * arrive on a callback, and only the latest is kept. A loop ticking once a second takes that
 * observation and looks up the reference body's position, heading and velocity at the
 * observation's time. When all are valid and the connection is enabled, it calls UpdateCalc.
 * StartAsync applies the config before starting the loop, and ApplyConfig can be called again to
 * point both observers at new sources.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.ConnectionService.Environmental.Models
{
    internal class RealTimeInputService
    {
        private readonly LocalEnvironmental environmental;
        private readonly InterpolatedBodyStateObserver referenceBodyStateObserver;
        private readonly ObservationObserverEx<LinearVelocityObservation> windVelocityObserver;
        private readonly AsyncProcessingLoop asyncProcessingLoop;

        /// <summary>
        /// Written by the observer callback and taken by the loop. Using Interlocked.Exchange on
        /// both sides means each observation is used at most once, and only the newest between
        /// ticks survives.
        /// </summary>
        private LinearVelocityObservation windObservation;

        public RealTimeInputService(LocalEnvironmental environmental)
        {
            this.environmental = environmental;
            referenceBodyStateObserver = new InterpolatedBodyStateObserver(TimeSpan.FromSeconds(10));
            windVelocityObserver = new ObservationObserverEx<LinearVelocityObservation>(OnWindObservation);
            asyncProcessingLoop = new AsyncProcessingLoop() { Interval = TimeSpan.FromSeconds(1) };
        }


        public Config Config => environmental.Config;

        public void ApplyConfig(Config config)
        {
            // A null config leaves both observers on their current sources.
            if (config == null) return;
            referenceBodyStateObserver.DataSourceId = config.ReferenceBodyDataSourceId;
            windVelocityObserver.UpdateSource(config.WindLinearVelocityDataSourceId);
        }        

        public Task StartAsync(CancellationToken cancellationToken)
        {
            // Applied before the loop starts, so the observers are attached to the configured
            // sources by the first tick.
            ApplyConfig(Config);
            asyncProcessingLoop.Start(DoWorkAsync, CancellationToken.None);
            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            asyncProcessingLoop.Stop();
            referenceBodyStateObserver.Dispose();
            windVelocityObserver.Dispose();
            return Task.CompletedTask;
        }

        private void OnWindObservation(object arg1, LinearVelocityObservation obs)
        {
            Interlocked.Exchange(ref windObservation, obs);
        }

        private Task DoWorkAsync()
        {
            try
            {
                // The check comes before the observation is taken, so while disabled the latest
                // wind observation stays stored for a later tick.
                if (!Config.IsEnabled) return Task.CompletedTask;

                var httl = TimeSpan.FromSeconds(5);

                // Taking the observation also clears it, so a tick without new wind data does
                // nothing, and a failed body lookup below discards this observation.
                var lvob = Interlocked.Exchange(ref windObservation, null);
                if (lvob == null) return Task.CompletedTask;

                // Body values are looked up at the wind observation's own time, so position,
                // heading and velocity match the moment the wind was measured.
                var when = lvob.SystemTime;

                // Based on the subject system data source, get the position and heading    
                var pob = referenceBodyStateObserver.GetGeographic2DObservation(when, httl);
                var hob = referenceBodyStateObserver.GetHeadingObservation(when, httl);
                var rlv = referenceBodyStateObserver.GetLinearVelocityObservation(when, httl);

                // Missing observations become invalid values, so the checks below treat null and
                // invalid alike.
                var p = pob?.Geographic2D ?? Geographic2D.Invalid;
                var h = hob?.Heading ?? Angle.Invalid;

                if (p == null || !p.IsValid) return Task.CompletedTask;
                if (!h.IsValid) return Task.CompletedTask;
                if (rlv == null || !rlv.XVelocity.IsValid || !rlv.YVelocity.IsValid) return Task.CompletedTask;

                // Update calculations
                environmental.UpdateCalc(when, p, h, rlv.LinearVelocity3D, lvob.LinearVelocity3D, lvob.ReferenceFrame);
            }
            catch
            {
            }

            return Task.CompletedTask;
        }
    }    
}
