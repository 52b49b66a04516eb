/*
 * Receives body state for remote vehicles. Each added vehicle's Id becomes a pub/sub topic, and
 * payloads on those topics are parsed from protobuf and applied to the matching vehicle. The
 * dictionary maps topic Id to vehicle, so data for an Id no longer registered is ignored.
 */
using System;
using System.Collections.Concurrent;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Grpc;
using ElleVo.NavViewCore.Observations;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.Vehicles.NetworkServices
{
  class VehicleStateSubscriber : RemoteDataLink
  {
    static Guid ServiceId = new Guid("{1F79DEE6-0BA5-494E-B90F-EBC24DB68151}");

    private IWebServiceController navViewNetworkService;
    private ConcurrentDictionary<Guid, RemoteVehicle> vehicles;

    public VehicleStateSubscriber(IWebServiceController navViewNetworkService)
    {
      this.navViewNetworkService = navViewNetworkService;
      vehicles = new ConcurrentDictionary<Guid, RemoteVehicle>();
    }

    public override Guid Id => ServiceId;

    public override string Name => "Remote Vehicles Subscriber";

    public override string Description => Name;

    public void AddVehicle(RemoteVehicle vehicle)
    {
      // TryAdd fails on a duplicate Id, so each vehicle is subscribed only once.
      if(vehicles.TryAdd(vehicle.Id, vehicle))
        navViewNetworkService.PubSubClient.Subscribe<byte[]>(vehicle.Id, OnTopicPublished);
    }

    public void RemoveVehicle(RemoteVehicle vehicle)
    {
      vehicles.TryRemove(vehicle.Id, out var remoteVehicle);
      // Unsubscribes even when the Id was not registered.
      navViewNetworkService.PubSubClient.Unsubscribe(vehicle.Id);
    }

    public void OnTopicPublished(Guid id, byte[] args)
    {
      try
      {
        if (vehicles.TryGetValue(id, out var vehicle))
        {
          var (obs, additionalData) = ElleVo.NavViewCore.Grpc.BodyStateObs.Parser.ParseFrom(args).FromDto();
          vehicle.UpdateVehicleState(obs, additionalData);
          lastMessage = $"Update {vehicle.Name}";
          lastUpateTime = TimeController.SystemNow;
          isLinkOk = true;
        }
      }
      catch
      {
        // A parse or update error only raises the failure count. The payload is dropped and the
        // other link fields keep their values.
        failureCount++;
      }
    }

    protected override void OnCleanup()
    {
      return;
    }
  }
}
