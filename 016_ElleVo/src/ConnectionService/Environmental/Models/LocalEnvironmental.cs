/*
 * Computes true wind locally from a reference body's position, heading and velocity and a measured
 * wind vector, and stores each result as a new CalculationState. UpdateCalc turns the wind into
 * east and north components according to its reference frame, adds the body's velocity, wraps
 * everything in a state and passes it to UpdateState. The instance owns a RealTimeInputService
 * that receives each applied configuration, is started when the connection is loaded and is
 * stopped when it is unloaded.
 */
using System;
using System.Diagnostics;
using System.Threading;
using ElleVo.ConnectionService.Environmental.NetworkServices;
using ElleVo.ConnectionService.Environmental.ViewModels;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using Microsoft.Extensions.Logging;

namespace ElleVo.ConnectionService.Environmental.Models
{
    /// <summary>
    /// A locally calculated true wind source.
    /// </summary>
    class LocalEnvironmental : Models.Environmental
    {
        internal const string SerializationTypeName = "LocalEnvironmental";

        public LocalEnvironmental(Guid id, ILogger logger) : base(id, logger)
        {
            ConnectionViewModelFactory = new LocalViewModelFactory(this);
            // The input service is constructed with this instance and gets each applied
            // configuration through ApplyConfig.
            InputService = new RealTimeInputService(this);
        }

        public override bool IsLocal => true;

        public RealTimeInputService InputService { get; }

        internal override string GetSerializationTypeName()
        {
            return SerializationTypeName;
        }

        protected override void ApplyConfig(Config config)
        {
            if (config == null) return;
            base.ApplyConfig(config);

            // Runs after the base has applied the configuration, so the input service sees the
            // same settings; a null configuration is ignored by both.
            InputService.ApplyConfig(config);
        }

        public override IDataLink CreateNetworkServiceClient(IWebServiceController webController)
        {
            return new EnvironmentalNetworkPublisher(this, webController);
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            // Blocks the caller until the input service has started.
            InputService?.StartAsync(CancellationToken.None).Wait();
        }

        public override void Unload()
        {
            base.Unload();
            InputService?.StopAsync(CancellationToken.None).Wait();
        }

        internal void UpdateCalc(
            TimeSpan systemTime,
            Geographic2D referenceGeographic2D,
            Angle referenceHeading,
            LinearVelocity3D referenceLinearVelocity3D,
            LinearVelocity3D windLinearVelocity3D,
            ReferenceFrame windReferenceFrame)
        {
            try
            {
                var forceDto = windLinearVelocity3D.X.MetresPerSecond;
                var forceStarboardDto = windLinearVelocity3D.Y.MetresPerSecond;
                var adjXDto = referenceLinearVelocity3D.X.MetresPerSecond;
                var adjYDto = referenceLinearVelocity3D.Y.MetresPerSecond;
                // The configured C minus O correction is added to the heading before rotating; for
                // example a heading of 1.0 rad with a correction of 0.05 rad rotates by 1.05 rad.
                var trueHeading = referenceHeading.Radians + Config.WindAngleCMinusO.Radians;

                double windEast, windNorth;
                switch (windReferenceFrame)
                {
                    case ReferenceFrame.Earth:
                        // Earth-frame wind is already east and north, so only the reference
                        // velocity is added to each component.
                        windEast = forceDto + adjXDto;
                        windNorth = forceStarboardDto + adjYDto;
                        break;
                    case ReferenceFrame.Surface:
                        // This rotates body-frame X (fore) and Y (starboard) by the corrected
                        // heading into east and north, then adds the vessel velocity. For example,
                        // at heading 0, X = 5 gives east 0 and north 5, plus the vessel velocity.
                        windEast = forceDto * Math.Sin(trueHeading) + forceStarboardDto * Math.Cos(trueHeading) + adjXDto;
                        // At heading 90 degrees, X = 5 and Y = 2 give east 5 and north -2 before
                        // the vessel velocity is added.
                        windNorth = forceDto * Math.Cos(trueHeading) - forceStarboardDto * Math.Sin(trueHeading) + adjYDto;
                        break;
                    default:
                        // Any other frame leaves the current state unchanged.
                        return;
                }

                var state = new CalculationState
                {
                    LastModified = TimeController.UtcFromSystem(systemTime),
                    ReferenceGeographic2D = referenceGeographic2D,
                    ReferenceHeading = referenceHeading,
                    ReferenceLinearVelocity3D = referenceLinearVelocity3D,
                    WindLinearVelocity3D = windLinearVelocity3D,
                    WindReferenceFrame = windReferenceFrame,
                    WindCMinusO = Config.WindAngleCMinusO
                }.WithEnvironmental(Speed.FromMetersPerSecond(windEast), Speed.FromMetersPerSecond(windNorth));
                
                UpdateState(systemTime, state);
            }
            catch (Exception e)
            {
                // Any failure is written to the trace output and the previous state is kept.
                Trace.WriteLine(e.Message);
            }
        }
    }
}
