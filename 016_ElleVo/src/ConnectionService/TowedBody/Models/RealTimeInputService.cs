/*
 * Gathers live inputs for a local towed body once a second and passes them to its calculation.
 * Observation providers for Z offset, depth, direction, cable length and catenary factor are built
 * from the towed body's config. An interpolated observer tracks the reference body's state, and
 * ApplyConfig re-points the observer and the providers. StartAsync applies the current config and
 * starts the loop. Each DoWorkAsync pass reads the reference position and elevation at system
 * time, ends early if either is missing, and otherwise hands all values to UpdateCalc. StopAsync
 * stops the loop and disposes the observer and the providers.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Common.Coordinates;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.ConnectionService.TowedBody.Models
{
    internal class RealTimeInputService
    {
        /// <summary>
        /// The towed body supplies the config and receives each pass's results through UpdateCalc.
        /// </summary>
        private readonly LocalTowedBody towedBody;
        private readonly ObservationDataProviderEx<DistanceObservation, Length> zOffsetProvider;
        private readonly ObservationDataProviderEx<DistanceObservation, Length> depthProvider;
        private readonly ObservationDataProviderEx<HeadingObservation, Angle> directionProvider;
        private readonly ObservationDataProviderEx<DistanceObservation, Length> cableLengthProvider;
        private readonly ObservationDataProviderEx<DoubleObservation, Scale> catenaryFactorProvider;
        private readonly AsyncProcessingLoop asyncProcessingLoop;

        public RealTimeInputService(LocalTowedBody towedBody)
        {
            this.towedBody = towedBody;

            // The observer's data source id is only set in ApplyConfig, so it has no source until
            // StartAsync or a later ApplyConfig runs.
            ReferenceBodyStateObserver = new InterpolatedBodyStateObserver(TimeSpan.FromSeconds(10));

            zOffsetProvider = new ObservationDataProviderEx<DistanceObservation, Length>(
                Config.ZOffsetConfig,
                o => o.Distance,
                Length.Invalid
            );

            depthProvider = new ObservationDataProviderEx<DistanceObservation, Length>(
                Config.DepthConfig,
                o => o.Distance,
                Length.Invalid
            );

            directionProvider = new ObservationDataProviderEx<HeadingObservation, Angle>(
                Config.DirectionConfig,
                o => o.Heading,
                Angle.Invalid
            );

            cableLengthProvider = new ObservationDataProviderEx<DistanceObservation, Length>(
                Config.DepthConfig,
                o => o.Distance,
                Length.Invalid
            );

            // The observation is a plain double taken as a unity ratio; for example, a value of
            // 0.9 becomes Scale.FromUnity(0.9).
            catenaryFactorProvider = new ObservationDataProviderEx<DoubleObservation, Scale>(
                Config.CatenaryFactorConfig,
                o => Scale.FromUnity(o.Value),
                Scale.Invalid
            );

            // The loop calls DoWorkAsync about once every second after Start.
            asyncProcessingLoop = new AsyncProcessingLoop()
            {
                Interval = TimeSpan.FromSeconds(1),
            };
        }

        /// <summary>
        /// The config is read from the towed body on each access, so it follows any config object
        /// that replaces the old one there.
        /// </summary>
        public Config Config => towedBody.Config;
        public InterpolatedBodyStateObserver ReferenceBodyStateObserver { get; }

        public void ApplyConfig(Config config)
        {
            // A null config is ignored, and the providers keep their previous settings.
            if (config is null)
            {
                return;
            }

            ReferenceBodyStateObserver.DataSourceId = config.ReferenceBodyDataSourceId;
            zOffsetProvider.UpdateConfig(config.ZOffsetConfig);
            depthProvider.UpdateConfig(config.DepthConfig);
            directionProvider.UpdateConfig(config.DirectionConfig);
            cableLengthProvider.UpdateConfig(config.CableLengthConfig);
            catenaryFactorProvider.UpdateConfig(config.CatenaryFactorConfig);
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            // The config is applied before the loop starts, so the observer and providers already
            // have their sources on the first pass.
            ApplyConfig(Config);
            asyncProcessingLoop.Start(DoWorkAsync, CancellationToken.None);

            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            asyncProcessingLoop.Stop();

            ReferenceBodyStateObserver.Dispose();
            zOffsetProvider.Dispose();
            depthProvider.Dispose();
            directionProvider.Dispose();
            cableLengthProvider.Dispose();
            catenaryFactorProvider.Dispose();

            return Task.CompletedTask;
        }

        private Task DoWorkAsync()
        {
            // Any exception in a pass is caught and ignored, and the pass then returns a completed
            // task, as the early exits do.
            try
            {
                var systemTime = TimeController.SystemNow;
                // Five seconds is passed as the maximum history to both reference body lookups.
                var maxHistoryTime = TimeSpan.FromSeconds(5);

                var referenceBodyObsLatLon = ReferenceBodyStateObserver.GetGeographic2DObservation(systemTime, maxHistoryTime);
                var referenceBodyLatLon = referenceBodyObsLatLon?.Geographic2D ?? Geographic2D.Invalid;

                // Without a valid reference position there is nothing to place the towed body
                // against. The pass ends without calling UpdateCalc, so the last calculated state
                // stays in place.
                if (!referenceBodyLatLon.IsValid)
                {
                    return Task.CompletedTask;
                }

                var referenceBodyObsElevation = ReferenceBodyStateObserver.GetElevationObservation(systemTime, maxHistoryTime);
                var referenceBodyElevation = referenceBodyObsElevation?.Elevation ?? Length.Invalid;
                if (!referenceBodyElevation.IsValid)
                {
                    return Task.CompletedTask;
                }

                // These values are not checked here; invalid ones are passed to UpdateCalc as they
                // are.
                var zOffset = zOffsetProvider.GetObsValue();
                var depth = depthProvider.GetObsValue();
                var direction = directionProvider.GetObsValue();
                var cableLength = cableLengthProvider.GetObsValue();
                var catenaryFactor = catenaryFactorProvider.GetObsValue();

                towedBody.UpdateCalc(systemTime, referenceBodyLatLon, referenceBodyElevation, direction, zOffset, depth, cableLength, catenaryFactor);
            }
            catch
            {
            }

            return Task.CompletedTask;
        }
    }
}
