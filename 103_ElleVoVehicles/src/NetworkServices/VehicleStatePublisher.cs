/*
 * Publishes a local vehicle's body state on the pub/sub client, using the vehicle's Id as the
 * topic, after the vehicle raises StateChanged. The handler only queues PublishData as a job. The
 * job converts the current state and additional data to protobuf bytes and records the time. The
 * StateChanged subscription made in the constructor is removed in OnCleanup.
 */
using System;
using System.Threading;
using Google.Protobuf;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Grpc;
using ElleVo.NavViewCore.Observations;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.Vehicles.NetworkServices
{
  sealed class VehicleStatePublisher : PublishingDataLink
  {
    private readonly IWebServiceController navViewNetworkService;
    private static TimeSpan DefaultMinPublishInterval = TimeSpan.FromSeconds(1);

    public VehicleStatePublisher(IWebServiceController navViewNetworkService, Vehicle vehicle) : 
      base(navViewNetworkService.JobRunner)
    {
      this.navViewNetworkService = navViewNetworkService;
      this.lastUpdateTime = TimeSpan.Zero;
      this.UpdateInterval = DefaultMinPublishInterval;
      Vehicle = vehicle;
      Vehicle.StateChanged += OnVehicleStateChanged;
    }

    public override Guid Id => Vehicle.Id;

    public override string Name => Vehicle.Name + " Publisher";

    public override string Description => Vehicle.Description;

    public Vehicle Vehicle { get; }

    public void OnVehicleStateChanged(object sender, EventArgs e)
    {
      if (!IsEnabled)
        return;

      if (!(sender is Vehicle vehicle))
        return;

      var now = TimeController.SystemNow;

      if (lastSuccessTime.HasValue)
      {
        // Events closer than UpdateInterval (one second by default) to lastSuccessTime are
        // dropped. Because of Math.Abs, a clock step backwards smaller than that is dropped too.
        if (Math.Abs(now.Ticks - lastSuccessTime.Value.Ticks) <
            updateInterval.Ticks)
          return;
      }

      lastMessage = $"Publish state {vehicle.Name}";

      AddJob(PublishData);
    }

    private void PublishData(CancellationToken token)
    {
      // Reads state from the Vehicle property rather than the event sender.
      ElleVo.NavViewCore.Grpc.BodyStateObs dto = Vehicle.BodyStateObs
        .ToDto(Vehicle.AdditionalData);

      navViewNetworkService.PubSubClient.Publish(Id, dto.ToByteArray());
      lastUpdateTime = TimeController.SystemNow;
    }

    protected override void OnCleanup()
    {
      Vehicle.StateChanged -= OnVehicleStateChanged;
    }
  }
}
