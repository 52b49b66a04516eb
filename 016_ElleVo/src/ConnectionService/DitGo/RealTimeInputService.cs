/*
 * Polls cable count and cable speed once a second and feeds them, with the current system time,
 * into the owning LocalDitGo's UpdateCalc. Both providers are built from the owner's Config and
 * reconfigured through ApplyConfig. StartAsync applies the current config before starting the
 * loop, and StopAsync stops the loop and then disposes the providers. Config is read live from the
 * owner each time, not cached.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using ElleVo.Common;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.ConnectionService.DitGo.Models;
using Config = ElleVo.ConnectionService.DitGo.Models.Config;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.ConnectionService.DitGo
{
    internal class RealTimeInputService
    {
        private readonly LocalDitGo ditGo;

        private readonly ObservationDataProviderEx<DistanceObservation, Length> cableCountProvider;
        private readonly ObservationDataProviderEx<SpeedObservation, Speed> cableSpeedProvider;
        private readonly AsyncProcessingLoop asyncProcessingLoop;

        public RealTimeInputService(LocalDitGo ditGo)
        {
            this.ditGo = ditGo;

            cableCountProvider = new ObservationDataProviderEx<DistanceObservation, Length>(
                Config.CableCounterConfig,
                o => o.Distance,
                Length.Invalid);

            cableSpeedProvider = new ObservationDataProviderEx<SpeedObservation, Speed>(
                Config.CableSpeedConfig,
                o => o.Speed,
                Speed.Invalid);

            asyncProcessingLoop = new AsyncProcessingLoop
            {
                Interval = TimeSpan.FromSeconds(1)
            };
        }

        public Config Config => ditGo.Config;

        public void ApplyConfig(Config config)
        {
            if (config == null) { return; }

            cableCountProvider.UpdateConfig(config.CableCounterConfig);
            cableSpeedProvider.UpdateConfig(config.CableSpeedConfig);
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            ApplyConfig(Config);

            // The loop is started with CancellationToken.None, so the token passed to StartAsync
            // does not stop it; only StopAsync does.
            asyncProcessingLoop.Start(DoWorkAsync, CancellationToken.None);

            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            asyncProcessingLoop.Stop();

            cableCountProvider.Dispose();
            cableSpeedProvider.Dispose();
           
            return Task.CompletedTask;
        }




        private Task DoWorkAsync()
        {
            // Any exception in a tick is swallowed, so the returned task never faults and that
            // tick's UpdateCalc is simply skipped.
            try
            {
                var utcNow = TimeController.SystemNow;

                var cableCount = cableCountProvider.GetObsValue();

                ///////////////Cable Speed/////////////
                var cableSpeed = cableSpeedProvider.GetObsValue();

                ditGo.UpdateCalc(utcNow, cableCount, cableSpeed);
            }
            catch { }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Reads the current count directly from the provider, independent of the loop.
        /// </summary>
        public Length GetCableCount() => cableCountProvider.GetObsValue();
    }
}
