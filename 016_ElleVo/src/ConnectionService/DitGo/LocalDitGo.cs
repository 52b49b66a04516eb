/*
 * Runs the distance-to-go calculation for a cable connection on this machine. LocalDitGo owns a
 * RealTimeInputService, started on load and stopped on unload. UpdateCalc turns a cable count and
 * speed into a CalculationState and hands it to UpdateState; the state holds validity flags, the
 * distance and time to the next cable body, and whether marking is allowed. MarkCableBody records
 * the current count against the next body in Config, which advances the index that later
 * calculations read.
 */
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.ConnectionService.DitGo.Models;
using ElleVo.ConnectionService.DitGo.NetworkServices;
using ElleVo.ConnectionService.DitGo.ViewModels;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Framework;
using ElleVo.Maps.ViewModels;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3DX.ViewModels;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.ResourceLibrary.Fonts;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.Threading;
using Caliburn.Micro;

#nullable  enable

namespace ElleVo.ConnectionService.DitGo
{
    internal class LocalDitGo : DitGo
    {
        internal const string SerializationTypeName = "LocalDitGo";

        public LocalDitGo(Config config, ILogger<DitGo> logger)
            : base(config, logger)
        {
            ConnectionViewModelFactory = new LocalViewModelFactory(this);
            InputService = new(this);
        }

        public override bool IsLocal => true;

        public RealTimeInputService InputService { get; }

        internal override string GetSerializationTypeName() => SerializationTypeName;
        
        /// <summary>
        /// A null config is ignored entirely; otherwise the base class applies it first and the
        /// input service then receives the same config.
        /// </summary>
        protected override void ApplyConfig(Config? config)
        {
            if (config is null)
            {
                return;
            }

            base.ApplyConfig(config);
            InputService.ApplyConfig(config);

            return;
        }

        public override IDataLink CreateNetworkServiceClient(IWebServiceController webController) => new DitGoNetworkPublisher(this, webController);

        public override void OnLoaded()
        {
            base.OnLoaded();
            // Wait blocks the calling thread until the input service has started, so loading does
            // not finish before input is running.
            InputService?.StartAsync(CancellationToken.None).Wait();
        }

        public override void Unload()
        {
            base.Unload();
            InputService?.StopAsync(CancellationToken.None).Wait();
        }

        public override void MarkCableBody()
        {
            if (!CanMarkCableBody)
            {
                return;
            }

            // The count is read from the input service at the moment of marking; an invalid
            // reading throws instead of recording a bad position on the body.
            var cableCount = InputService.GetCableCount();

            if (!cableCount.IsValid)
            {
                throw new ArgumentException("Cable count is invalid");
            }

            Config.MarkNextCableBody(cableCount, TimeController.UtcNow);
            NotifyConfigChanged();
        }

        internal void UpdateCalc(TimeSpan systemTime, Length cableCount, Speed cableSpeed)
        {
            try
            {
                var calcState = new CalculationState
                {
                    LastModified = TimeController.UtcFromSystem(systemTime),
                    CurrentCableCount = cableCount,
                    CurrentCableSpeed = cableSpeed,
                };

                if (cableCount.IsValid)
                {
                    calcState.CalculationStateFlags |= CalculationStateFlags.CountValid;
                }

                if (cableSpeed.IsValid)
                {
                    calcState.CalculationStateFlags |= CalculationStateFlags.SpeedValid;
                }

                // When disabled, or without a valid count, the state is published with only the
                // count and speed flags set and no cable body data.
                if (!Config.IsEnabled || !cableCount.IsValid)
                {
                    UpdateState(systemTime, calcState);
                    return;
                }

                var nextCableBody = Config.GetNextCableBody();

                if (nextCableBody is not null)
                {
                    calcState.CalculationStateFlags |= CalculationStateFlags.NextCableBodyValid;
                }

                calcState.NextCableBodyIndex = Config.NextBodyIndex;

                var previousCableBody = Config.GetPreviousCableBody();

                if (previousCableBody is not null)
                {
                    calcState.CalculationStateFlags |= CalculationStateFlags.PreviousCableBodyValid;
                }

                calcState.DistanceTo = CalculateDistanceToGo(cableCount, nextCableBody, previousCableBody);

                var legDistance = CalculateLegDistance(nextCableBody, previousCableBody);

                // Marking is allowed within 20 m of the next body or within 20 % of the current
                // leg. Example: next body planned at 1500 m, previous planned at 1000 m and marked
                // at an actual 1020 m, count 1440 m. The distance is 500 - 420 = 80 m, the leg is
                // 500 m, and 80 / 500 = 0.16, so the trigger is enabled.
                calcState.IsMarkTriggerEnabled = calcState.DistanceTo < Length.FromMetres(20) || Math.Abs(calcState.DistanceTo.Metres / legDistance.Metres) < 0.2;

                // With an invalid speed, TimeTo and TimeOf keep their invalid defaults. Otherwise,
                // for example, 80 m at 2 m/s gives a TimeTo of 40 s and a TimeOf of now plus 40 s.
                if (cableSpeed.IsValid)
                {
                    if (cableSpeed != Speed.Zero && calcState.DistanceTo.IsValid)
                    {
                        calcState.TimeTo = TimeSpan.FromSeconds(calcState.DistanceTo.Metres / cableSpeed.MetresPerSecond);
                        calcState.TimeOf = TimeController.UtcNow + calcState.TimeTo;
                    }
                    else
                    {
                        calcState.TimeTo = CalculationState.TimeSpanInvalid;
                        calcState.TimeOf = CalculationState.DateTimeInvalid;
                    }
                }

                UpdateState(systemTime, calcState);
            }
            catch (Exception ex)
            {
                // Any exception is only written to the trace, and UpdateState is not reached for
                // that sample.
                Trace.WriteLine(ex.Message);
            }

            return;
        }

        private static Length CalculateDistanceToGo(Length cableCount, CableBodyItem? nextCableBody, CableBodyItem? previousCableBody)
        {
            if (nextCableBody is null)
            {
                return Length.Invalid;
            }

            // With a marked previous body, the distance is measured from where that body was
            // actually laid. It is the planned leg minus the cable paid out since that mark, which
            // absorbs any gap between planned and actual distance.
            if (previousCableBody is not null && previousCableBody.ActualDistance.IsValid)
            {
                return nextCableBody.CableDistance - previousCableBody.CableDistance - (cableCount - previousCableBody.ActualDistance);
            }

            // Without a marked previous body, the planned distance of the next body is compared
            // directly with the count; for example, 1500 m planned at a count of 1300 m leaves 200
            // m.
            return nextCableBody.CableDistance - cableCount;
        }

        private static Length CalculateLegDistance(CableBodyItem? nextCableBody, CableBodyItem? previousCableBody)
        {
            if (nextCableBody is null)
            {
                return Length.Invalid;
            }

            // The leg starts at the previous planned body distance when that body has been marked,
            // otherwise at zero, matching the reference that CalculateDistanceToGo uses.
            if (previousCableBody is not null && previousCableBody.ActualDistance.IsValid)
            {
                return nextCableBody.CableDistance - previousCableBody.CableDistance;
            }

            return nextCableBody.CableDistance;
        }
    }
}
