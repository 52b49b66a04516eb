/*
 * Exposes the remote workspace feature as an exported network service client. Once loaded, it
 * builds a command handler over the injected repository cache, initializes it and adds it as a
 * data link; unloading cleans that handler up. InjectRepositoryCache must run before LoadAsync,
 * because the handler is built from the cache at load time.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using ElleVo.AppCore.Modules.Shell.Workspaces;
using ElleVo.Common.Helpers;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkService.Properties;

namespace ElleVo.NetworkService.RemoteWorkspace.Models
{
    [Export(typeof(INetworkServiceClient))]
    class NetworkServiceClient : WebNetworkServiceClient, IRedisNetworkServiceClient
    {
        private const string ServiceName = "Remote workspace";
        private const string ServiceDescription = "Remote workspace configuration";
        private readonly IWorkspaceManager workspaceManager;
        private IRepositoryCache repositoryCache;
        private RemoteWorkspaceClient remoteWorkspaceClient;
        /// <summary>
        /// Fixed identity passed to the base class through UniqueName, together with the name and
        /// description above.
        /// </summary>
        private static readonly Guid ServiceId = new Guid("{66798BB0-788E-4010-A039-B8A3FB2DF8D0}");


        public NetworkServiceClient(IWorkspaceManager workspaceManager, IWebServiceController webServiceController)
            : base(new UniqueName(ServiceId, ServiceName, ServiceDescription), webServiceController)
        {
            this.workspaceManager = workspaceManager;
        }

        public void InjectRepositoryCache(IRepositoryCache cache)
        {
            repositoryCache = cache;
        }

        public override async Task LoadAsync()
        {
            // The handler is created here and nowhere else, so UnloadAsync needs LoadAsync to have
            // run first.
            remoteWorkspaceClient = new RemoteWorkspaceClient(workspaceManager, repositoryCache);
            await remoteWorkspaceClient.InitializeAsync();
            // The data link is added only after InitializeAsync has completed the channel
            // subscription.
            AddDataLink(remoteWorkspaceClient);
        }

        public override Task UnloadAsync()
        {
            remoteWorkspaceClient.Cleanup();
            return Task.CompletedTask;
        }
    }
}
