/*
 * MEF-exported factory that keeps the imported vehicle service and pairs it with each controller
 * passed in, returning a new NetworkServiceClient on every call.
 */
using System.ComponentModel.Composition;
using ElleVo.NetworkService.Models;

namespace ElleVo.Vehicles.NetworkServices
{
  [Export(typeof(INetworkServiceClientFactory))]
  class NetworkServiceClientFactory : INetworkServiceClientFactory
  {
    private IVehicleService vehicleService;

    [ImportingConstructor]
    public NetworkServiceClientFactory(IVehicleService vehicleService)
    {
      this.vehicleService = vehicleService;
    }

    public INetworkServiceClient CreateNetworkServiceClient(IWebServiceController networkDataService)
    {
      return new NetworkServiceClient(vehicleService, networkDataService);
    }
  }
}
