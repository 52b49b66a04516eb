/*
 * Exported through MEF as the INetworkServiceClientFactory for subsea structures. The importing
 * constructor receives the structures service and the app configuration. Each call to
 * CreateNetworkServiceClient builds a new SubseaStructuresNetworkServiceClient that shares those
 * two objects and is bound to the web service controller passed in.
 */
using System.ComponentModel.Composition;

using ElleVo.Configuration.License;
using ElleVo.NetworkService.Models;

namespace ElleVo.SubseaStructures.NetworkServices
{
    /// <summary>
    /// Subsea asset network sync client factory class.
    /// </summary>
    [Export(typeof(INetworkServiceClientFactory))]
    internal class NetworkServiceClientFactory : INetworkServiceClientFactory
    {
        private ISubseaStructuresService subseaStructuresService;
        private IAppConfiguration appConfig;

        [ImportingConstructor]
        public NetworkServiceClientFactory(ISubseaStructuresService subseaStructuresService, IAppConfiguration appConfig)
        {
            this.subseaStructuresService = subseaStructuresService;
            this.appConfig = appConfig;
        }

        public INetworkServiceClient CreateNetworkServiceClient(IWebServiceController webServiceController)
        {
            return new SubseaStructuresNetworkServiceClient(
                this.subseaStructuresService,
                webServiceController,
                this.appConfig);
        }
    }
}
