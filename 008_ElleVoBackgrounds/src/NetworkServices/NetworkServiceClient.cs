#nullable enable

using System;
using ElleVo.Common.Helpers;
using ElleVo.Backgrounds.Models;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using System.Threading.Tasks;

namespace ElleVo.Backgrounds.NetworkServices;

/// <summary>
/// A network service client for map backgrounds
/// </summary>
internal class NetworkServiceClient : WebNetworkServiceClient
{
    /// <summary>
    /// Fixed service identity passed to the base client.
    /// </summary>
    private static readonly Guid ServiceId = new ("B592E372-1297-4C7C-8437-8E064AC2353F");
    private const string ServiceName = "Map Backgrounds";
    private const string ServiceDescription = "Map backgrounds network service client";
    private readonly IMapBackgroundService backgroundService;
    
    // Data links
    private BackgroundSyncService? backgroundSyncService;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="backgroundService"></param>
    /// <param name="navViewNetworkDataService"></param>
    public NetworkServiceClient(IMapBackgroundService backgroundService, IWebServiceController navViewNetworkDataService) 
        : base(new UniqueName(ServiceId, ServiceName, ServiceDescription), navViewNetworkDataService)
    {
        this.backgroundService = backgroundService;
    }

    /// <summary>
    /// Load the network service client
    /// </summary>
    /// <returns></returns>
    public override Task LoadAsync()
    {
        // When disabled no data link is created, and UnloadAsync does nothing.
        if (IsEnabled)
        {
            // Create the data link 
            backgroundSyncService = new BackgroundSyncService(this.backgroundService, WebServiceController);
            // Load hooks the events, subscribes to notifications and schedules an immediate sync
            // before the link is registered.
            backgroundSyncService.Load();
            AddDataLink(backgroundSyncService);
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Unload the network service client 
    /// </summary>
    /// <returns></returns>
    public override Task UnloadAsync()
    {
        if (backgroundSyncService != null)
        {
            // Unhooks events and unsubscribes before removal. Clearing the field makes a second
            // unload do nothing.
            backgroundSyncService.Unload();
            RemoveDataLink(backgroundSyncService);
            backgroundSyncService = null;
        }
        return Task.CompletedTask;
    }
}
