/*
 * A MEF-exported factory creates a `WatchGroupNetworkServiceClient` for each web service
 * controller and hands it the services the factory imported. On `LoadAsync`, if the client is
 * enabled, it creates a sync service for watch groups and one for exclusion zones. It loads each
 * one, which hooks events and schedules an immediate first sync, and registers it as a data link.
 * `UnloadAsync` unloads and unregisters both services and clears them. Both async methods finish
 * synchronously.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.WatchRegions.Models;
using ElleVo.Guidance.Models;



namespace ElleVo.WatchRegions.NetworkServices
{
  internal class WatchGroupNetworkServiceClient : WebNetworkServiceClient
  {

    private const string ServiceName = "Watch Regions";
    private const string ServiceDescription = "Watch regions network service client";
    /// <summary>
    /// A fixed id that identifies this client in its `UniqueName`.
    /// </summary>
    private static readonly Guid ServiceId = new Guid("{B50107F0-02E7-47ED-9FC1-65120E2BC33E}");

    private readonly IWatchGroupService watchGroupService;
    private readonly IExclusionZoneService exclusionZoneService;
    private readonly IGuidanceObjectService guidanceObjectService;
    private readonly IGuidanceServiceEx guidanceService;
    /// <summary>
    /// Both sync fields are set together in `LoadAsync` and are null before loading or after
    /// unloading.
    /// </summary>
    private WatchGroupSyncService watchGroupSyncService;
    private ExclusionZoneSyncService exclusionZoneSyncService;

    public WatchGroupNetworkServiceClient(IWatchGroupService watchGroupService, 
      IExclusionZoneService exclusionZoneService, 
      IWebServiceController navViewNetworkDataService,
      IGuidanceObjectService guidanceObjectService,
      IGuidanceServiceEx guidanceService)
      : base(new UniqueName(ServiceId, ServiceName, ServiceDescription), navViewNetworkDataService)
    {
      this.exclusionZoneService = exclusionZoneService;
      this.watchGroupService = watchGroupService;
      this.guidanceObjectService = guidanceObjectService;
      this.guidanceService = guidanceService;
    }

    public override Task LoadAsync()
    {
      // When `IsEnabled` is false nothing is created, and a later `UnloadAsync` does nothing.
      if (IsEnabled)
      {
        watchGroupSyncService = new WatchGroupSyncService(watchGroupService, WebServiceController, guidanceObjectService, guidanceService);
        // `Load` hooks events and schedules the first sync before the service is added as a data
        // link.
        watchGroupSyncService.Load();
        AddDataLink(watchGroupSyncService);

        exclusionZoneSyncService = new ExclusionZoneSyncService(exclusionZoneService , WebServiceController, guidanceObjectService, guidanceService);
        exclusionZoneSyncService.Load();
        AddDataLink(exclusionZoneSyncService);
      }
      return Task.CompletedTask;
    }

    public override Task UnloadAsync()
    {
      // The two services are always created and cleared together, so checking one covers both.
      if (watchGroupSyncService != null)
      { 
        exclusionZoneSyncService.Unload();
        watchGroupSyncService.Unload();
        RemoveDataLink(watchGroupSyncService);
        RemoveDataLink(exclusionZoneSyncService);
        // Clearing the fields makes a repeated unload a no-op and lets a later `LoadAsync` build
        // fresh instances.
        watchGroupSyncService = null;
        exclusionZoneSyncService = null;
      }
      return Task.CompletedTask;
    }
  }

  /// <summary>
  /// The export lets MEF discover this factory as an `INetworkServiceClientFactory`.
  /// </summary>
  [Export(typeof(INetworkServiceClientFactory))]
  internal class NetworkServiceClientFactory : INetworkServiceClientFactory
  {
    private readonly IWatchGroupService watchGroupService;
    private readonly IExclusionZoneService exclusionZoneService;
    private readonly IGuidanceObjectService guidanceObjectService;
    private readonly IGuidanceServiceEx guidanceService;

    /// <summary>
    /// The concrete `UserGuidanceService` is imported and stored through its `IGuidanceServiceEx`
    /// interface.
    /// </summary>
    [ImportingConstructor]
    public NetworkServiceClientFactory(IWatchGroupService watchGroupService, 
      IExclusionZoneService exclusionZoneService, 
      IGuidanceObjectService guidanceObjectService, 
      UserGuidanceService guidanceService)
    {
      this.watchGroupService = watchGroupService;
      this.guidanceObjectService = guidanceObjectService;
      this.guidanceService = guidanceService;
      this.exclusionZoneService = exclusionZoneService;
    }
    /// <summary>
    /// Each call returns a new client, and all clients share the injected services.
    /// </summary>
    public INetworkServiceClient CreateNetworkServiceClient(IWebServiceController webServiceController) => 
      new WatchGroupNetworkServiceClient(watchGroupService, exclusionZoneService, webServiceController,guidanceObjectService, guidanceService);
  }

 

}
