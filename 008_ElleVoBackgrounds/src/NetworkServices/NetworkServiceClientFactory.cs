/*
 * Exported through MEF so the network layer can create a background network client for each web
 * service controller, with every client sharing the one imported background service.
 */
#nullable enable

using ElleVo.Backgrounds.Models;
using ElleVo.NetworkService.Models;
using System.ComponentModel.Composition;

namespace ElleVo.Backgrounds.NetworkServices;

// network service client factory
[Export(typeof(INetworkServiceClientFactory))]
internal class NetworkServiceClientFactory : INetworkServiceClientFactory
{
    private readonly IMapBackgroundService backgroundService;

    [ImportingConstructor]
    public NetworkServiceClientFactory(IMapBackgroundService backgroundService)
    {
        this.backgroundService = backgroundService;
    }

    /// <summary>
    /// Each call returns a new client.
    /// </summary>
    public INetworkServiceClient CreateNetworkServiceClient(IWebServiceController networkDataService)
    {
        return new NetworkServiceClient(backgroundService, networkDataService);
    }
}
