/*
 * Exported through MEF, this factory creates a pipelines network client for a given web service
 * controller. Every client it creates shares the one pipeline service injected at composition.
 */
using System.ComponentModel.Composition;
using ElleVo.NetworkService.Models;

namespace ElleVo.Pipelines.NetworkServices
{
    /// <summary>
    /// A MEF network service client factory
    /// </summary>
    [Export( typeof( INetworkServiceClientFactory ) )]
    internal class NetworkServiceClientFactory : INetworkServiceClientFactory
    {
        private IPipelineService pipelineService;

        [ImportingConstructor]
        public NetworkServiceClientFactory( IPipelineService pipelineService )
        {
            this.pipelineService = pipelineService;
        }

        #region INetworkServiceClientFactory Members

        public INetworkServiceClient CreateNetworkServiceClient( IWebServiceController networkDataService )
        {
            // A new client is built on every call; no client is cached or reused.
            return new PipelinesNetworkServiceClient( pipelineService, networkDataService );
        }

        #endregion
    }
}
