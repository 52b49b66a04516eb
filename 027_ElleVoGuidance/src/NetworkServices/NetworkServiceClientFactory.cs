/*
 * Exported through MEF as an INetworkServiceClientFactory. The importing constructor receives the
 * UserGuidanceService, and each CreateNetworkServiceClient call builds a new guidance client that
 * pairs that service with the given web service controller.
 */
using ElleVo.Guidance.Models;
using ElleVo.NetworkService.Models;
using System.ComponentModel.Composition;

namespace ElleVo.Guidance.NetworkServices
{    
    [Export(typeof(INetworkServiceClientFactory))]
    class NetworkServiceClientFactory : INetworkServiceClientFactory
    {
        readonly UserGuidanceService userGuidanceService;

        #region Constructor
        [ImportingConstructor]
        public NetworkServiceClientFactory(UserGuidanceService userGuidanceService)
        {
            this.userGuidanceService = userGuidanceService;
        }
        #endregion Constructor

        public INetworkServiceClient CreateNetworkServiceClient(IWebServiceController networkDataService)
        {
            return new GuidanceNetworkServiceClient(this.userGuidanceService, networkDataService);
        }
    }
}
