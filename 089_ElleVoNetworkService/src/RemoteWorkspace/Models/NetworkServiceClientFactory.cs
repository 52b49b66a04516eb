/*
 * Exported factory that keeps the imported workspace manager and passes it, with the caller's web
 * service controller, into each remote workspace client it creates.
 */
using System.ComponentModel.Composition;
using ElleVo.AppCore.Modules.Shell.Workspaces;
using ElleVo.NetworkService.Models;

namespace ElleVo.NetworkService.RemoteWorkspace.Models
{
    [Export(typeof(INetworkServiceClientFactory))]
    class NetworkServiceClientFactory : INetworkServiceClientFactory
    {
        private readonly IWorkspaceManager workspaceManager;

        [ImportingConstructor]
        public NetworkServiceClientFactory(IWorkspaceManager workspaceManager)
        {
            this.workspaceManager = workspaceManager;
        }

        public INetworkServiceClient CreateNetworkServiceClient(IWebServiceController webServiceController)
        {
            // Each call returns a new client; no instance is cached or shared.
            return new NetworkServiceClient(workspaceManager, webServiceController);
        }
    }
}
