/*
 * Keeps the vehicle list in step with other nodes through the shared-asset sync framework, and
 * owns the per-vehicle state links. Load creates a publisher for each real-time or
 * remote-telemetry vehicle and registers remote vehicles with one shared subscriber. It then
 * listens for local collection changes and for remote change notices on the vehicle namespace, and
 * schedules a first sync. Each sync job passes this object to SharedAssetSync.DoSync, so its
 * IAssetSyncService members serve that framework. Ids of locally removed vehicles stay queued
 * under syncLock until NotifyItemRemoved drops them.
 */
using Caliburn.Micro;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using ElleVo.Common;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Grpc;
using ElleVo.NavViewCore.Observations;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.Vehicles.Events;
using ElleVo.Vehicles.Models;

namespace ElleVo.Vehicles.NetworkServices
{
  class VehicleSyncService : ReliableDataLink, IAssetSyncService
  {
    private static readonly Guid VehicleTypeId = new Guid("7A9A96CF-D62F-46A2-83AB-2D5206DD803A");
    private const string VehicleTypeNameSpace = "vehicle";
    private readonly IVehicleService vehicleService;
    private readonly IWebServiceController webServiceController;
    /// <summary>
    /// Created in Load. DataLinks and both Handle methods assume Load has already run.
    /// </summary>
    private List<VehicleStatePublisher> vehicleStatePublishers;
    private VehicleStateSubscriber vehicleStateSubscriber;
    private readonly object syncLock;
    /// <summary>
    /// Both the collection handler and NotifyItemRemoved change this list, so every access is under
    /// syncLock.
    /// </summary>
    private readonly List<Guid> itemsToRemove;

    public VehicleSyncService(IVehicleService vehicleService,
      IWebServiceController networkDataServiceController) : base(networkDataServiceController.JobRunner)
    {
      this.vehicleService = vehicleService;
      this.webServiceController = networkDataServiceController;
      // A fresh Id for each instance. OnRemoteChange skips notices whose sender equals it.
      this.LocalServiceId = Guid.NewGuid();
      syncLock = new object();
      itemsToRemove = new List<Guid>();
    }

    public override Guid Id => vehicleService.Id;
    public override string Name => vehicleService.Name + " Configuration";
    public override string Description => vehicleService.Description;
    public Guid AssetTypeId => VehicleTypeId;
    public string AssetTypeNamespace => VehicleTypeNameSpace;
    public Guid LocalServiceId { get; }

    /// <summary>
    /// A new VehicleAsset is created for each vehicle on every enumeration, so the XML reflects the
    /// vehicle at read time.
    /// </summary>
    public IEnumerable<ISharedAsset> LocalItems
    {
      get
      {
        foreach (var vehicle in vehicleService.Vehicles)
        {
          yield return new VehicleAsset(vehicle);
        }
      }
    }

    /// <summary>
    /// Returns a copy taken under the lock, so callers can enumerate it while the queue changes.
    /// </summary>
    public IEnumerable<Guid> ItemsToRemove { get { lock (syncLock) { return itemsToRemove.ToList(); } } }

    public IEnumerable<IDataLink> DataLinks
    {
      get
      {
        foreach (var linkPublisher in vehicleStatePublishers)
        {
          yield return linkPublisher;
        }

        // The subscriber is yielded last even when it has no remote vehicles.
        yield return vehicleStateSubscriber;
      }
    }

    protected override Job CreateJob()
    {
      return new JobEx(DoSync, HandleJobCompleted, HandleJobException);
    }




    private void OnLocalVehicleCollectionChanged(object sender, VehicleCollectionChangedEventArgs e)
    {
      bool configChanged = false;
      switch (e.EventType)
      {
        case VehicleCollectionChangedEventType.Added:
          // An added vehicle schedules a sync only if IsUpdated is set. A removal always schedules
          // one.
          if (e.Vehicle.IsUpdated)
            configChanged = true;

          HandleVehicleAdded(e.Vehicle);
          break;
        case VehicleCollectionChangedEventType.Removed:
          // The Id is queued before the links are torn down, and is reported through ItemsToRemove
          // until NotifyItemRemoved drops it.
          lock (syncLock) { itemsToRemove.Add(e.Vehicle.Id); }

          configChanged = true;
          HandleVehicleRemoved(e.Vehicle);
          break;
      }

      // Notifications are delayed by a random interval, this will allow any subsequent
      // notifications to be applied before the synchronization runs.

      if (configChanged)
        LoadTimer(TimeSpan.FromMilliseconds(500).Random());
    }

    private void HandleVehicleAdded(Vehicle vehicle)
    {
      // Real-time and remote-telemetry vehicles each get a publisher, announced through
      // DataLinkAdded. Remote vehicles join the shared subscriber. Any other type gets no link,
      // but its ConfigChanged is still handled.
      if (vehicle is RealTimeVehicle || vehicle is RemoteTelemetryVehicle)
      {
        var vehiclePublisher = new VehicleStatePublisher(webServiceController, vehicle);
        vehicleStatePublishers.Add(vehiclePublisher);
        NotifyDataLinkAdded(vehiclePublisher);
      }
      else if (vehicle is RemoteVehicle remoteVehicle)
      {
        vehicleStateSubscriber.AddVehicle(remoteVehicle);
      }

      vehicle.ConfigChanged += OnVehicleConfigChanged;
    }

    private void HandleVehicleRemoved(Vehicle vehicle)
    {
      // Matched by reference. The publisher is cleaned up before its removal is announced.
      var vehiclePublisher = vehicleStatePublishers.FirstOrDefault(i => i.Vehicle == vehicle);
      if (vehiclePublisher != null)
      {
        vehicleStatePublishers.Remove(vehiclePublisher);
        vehiclePublisher.Cleanup();
        NotifyDataLinkRemoved(vehiclePublisher);
      }
      else if (vehicle is RemoteVehicle remoteVehicle)
      {
        vehicleStateSubscriber.RemoveVehicle(remoteVehicle);
      }

      vehicle.ConfigChanged -= OnVehicleConfigChanged;
    }

    private void OnVehicleConfigChanged(object sender, EventArgs e)
    {
      // Unlike collection and remote events, this uses a fixed 500 ms delay with no random part.
      if (sender is Vehicle vehicle && vehicle.IsUpdated)
        LoadTimer(TimeSpan.FromMilliseconds(500));
    }

    public void OnRemoteChange(string channel, Guid sender)
    {
      // Notices from this instance's own LocalServiceId are skipped. Others schedule a sync after
      // a randomized delay based on 500 ms.
      if (sender != LocalServiceId)
        LoadTimer(TimeSpan.FromMilliseconds(500).Random());
    }

    #region IDataLink implementation

    public event EventHandler<DataLinkEventArgs> DataLinkAdded;
    public event EventHandler<DataLinkEventArgs> DataLinkRemoved;

    private void NotifyDataLinkAdded(IDataLink value)
    {
      DataLinkAdded?.Invoke(this, new DataLinkEventArgs(value));
    }

    private void NotifyDataLinkRemoved(IDataLink value)
    {
      DataLinkRemoved?.Invoke(this, new DataLinkEventArgs(value));
    }

    #endregion

    #region IAssetSyncService implementation

    public void Load()
    {
      // Both link holders are recreated here, so DataLinks is valid only after Load.
      vehicleStatePublishers = new List<VehicleStatePublisher>();
      vehicleStateSubscriber = new VehicleStateSubscriber(webServiceController);

      foreach (var vehicle in vehicleService.Vehicles)
      {
        HandleVehicleAdded(vehicle);
      }

      vehicleService.CollectionChanged += OnLocalVehicleCollectionChanged;

      // Remote change notices on the vehicle namespace topic are routed to OnRemoteChange.
      this.webServiceController.PubSubClient.Subscribe<Guid>(
        webServiceController.GetNamespace(AssetTypeNamespace), OnRemoteChange);

      // Schedules the first sync with no delay.
      LoadTimer(TimeSpan.Zero);
    }

    public void Unload()
    {
      webServiceController.PubSubClient.Unsubscribe(VehicleTypeId);

      // The collection handler is detached first, so no new links appear while each current
      // vehicle's publisher is cleaned up or its subscription is removed.
      vehicleService.CollectionChanged -= OnLocalVehicleCollectionChanged;

      foreach (var vehicle in vehicleService.Vehicles)
      {
        HandleVehicleRemoved(vehicle);
      }

      webServiceController.PubSubClient.Unsubscribe(
        webServiceController.GetNamespace(AssetTypeNamespace));
    }

    private void DoSync(CancellationToken cancellationToken)
    {
      lastMessage = "Synchronize vehicles.";
      lastUpdateTime = TimeController.SystemNow;
      SharedAssetSync.DoSync(this, webServiceController, cancellationToken);
    }

    // Notifications from the sync framework go here
    public void NotifyItemRemoved(Guid id)
    {
      // Drops the Id, so later ItemsToRemove reads omit it. An Id that is not queued is ignored.
      lock (syncLock) { itemsToRemove.Remove(id); }
    }

    public void NotifyItemUpdating(Guid id)
    {
    }

    public void NotifyItemUpdated(Guid id, string version)
    {
      var vehicle = vehicleService.Vehicles.FirstOrDefault(i => i.Id == id);
      if (vehicle != null)
      {
        // Stores the given version and raises ConfigChanged. OnVehicleConfigChanged then schedules
        // another sync only if IsUpdated is set.
        vehicle.RowVersion = version;
        vehicle.NotifyConfigChanged();
      }
    }

    public bool CanAddItem(Guid id)
    {
      var vehicle = vehicleService.Vehicles.FirstOrDefault(i => i.Id == id);
      // True only for a vehicle present locally as real-time or remote-telemetry. An unknown Id
      // yields null and therefore false.
      return (vehicle is RealTimeVehicle || vehicle is RemoteTelemetryVehicle);
    }

    // use the sync framework to add an item
    public void AddItem(SharedAsset item)
    {
      try
      {
        var localItem = vehicleService.Vehicles.FirstOrDefault(i => i.Id == item.Id);
        if (localItem == null)
        {
          // Only an Id not yet present is created, as a remote vehicle built from the asset XML.
          // Any error is only traced.
          var vehicle =
            RemoteVehicle.CreateFromNetwork(item.Element, vehicleService.FileSyncService);

          vehicle.RowVersion = item.Version;

          vehicleService.LoadAndAdd(vehicle, true);
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine($"Failed to add new vehicle from network: {ex.Message}");
      }
    }

    public bool CanRemoveItem(Guid id)
    {
      var vehicle = vehicleService.Vehicles.FirstOrDefault(i => i.Id == id);
      if (vehicle != null)
      {
        // Real-time and remote-telemetry vehicles are never removed this way. Unknown Ids and all
        // other types report true.
        if (vehicle is RealTimeVehicle || vehicle is RemoteTelemetryVehicle)
          return false;
      }

      return true;
    }

    public void RemoveItem(Guid id)
    {
      var remoteItem = vehicleService.Vehicles.FirstOrDefault(i => i.Id == id);
      if (remoteItem != null)
      {
        vehicleService.Remove(remoteItem, true);
      }
    }

    public void UpdateItem(SharedAsset item)
    {
      try
      {
        var localItem = vehicleService.Vehicles.FirstOrDefault(i => i.Id == item.Id);
        if (localItem != null)
        {
          // A temporary RemoteVehicle parsed from the XML supplies the new values. The local
          // vehicle keeps its identity and takes the incoming version.
          var vehicleService = new RemoteVehicle(item.Element, this.vehicleService.FileSyncService);
          localItem.UpdateFrom(vehicleService);
          localItem.RowVersion = item.Version;
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine($"Failed to update vehicle from network: {ex.Message}");
      }
    }

    public bool UploadsLicensed => true;

    #endregion
  }
}
