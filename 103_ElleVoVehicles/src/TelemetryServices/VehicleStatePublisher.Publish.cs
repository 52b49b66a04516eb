using ElleVo.Common.Time;
using ElleVo.NetworkService.DataLinks.Models;
using System;

namespace ElleVo.Vehicles.TelemetryServices
{
    internal partial class VehicleStatePublisher
    {
        /// <summary>
        /// Queues a position broadcast of the vehicle, at most once per update interval.
        /// </summary>
        private void OnVehicleStateChanged(object sender, EventArgs e)
        {
            if (!IsEnabled)
                return;

            var now = TimeController.SystemNow;
            if (lastSuccessTime.HasValue && Math.Abs(now.Ticks - lastSuccessTime.Value.Ticks) < updateInterval.Ticks)
                return;

            lastUpdateTime = now;
            jobRunner.AddJob(new PublishPositionJob(Vehicle, commandInterface, HandleJobCompleted, HandleJobException));
        }
    }
}
