/*
 * Builds an INetworkServiceClient around a given IWebServiceController instance.
 */
using ElleVo.NetworkService.Models;

namespace ElleVo.NetworkService.Models
{
    public interface INetworkServiceClientFactory
    {
        INetworkServiceClient CreateNetworkServiceClient(IWebServiceController networkDataService);
    }
}
