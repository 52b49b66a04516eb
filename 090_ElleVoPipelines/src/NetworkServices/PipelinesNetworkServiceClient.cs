/*
 * Network service client registered under a fixed id and name for pipelines. LoadAsync creates a
 * PipelineSyncService only when the client is enabled, loads it, and registers it as a data link.
 * UnloadAsync unloads it, unregisters it and drops it. Both methods do their work synchronously
 * and return a completed task.
 */
using System;
using System.Threading.Tasks;
using ElleVo.Common.Helpers;
using ElleVo.NetworkService.Models;

namespace ElleVo.Pipelines.NetworkServices
{
    /// <summary>
    /// A network service for pipelines.
    /// </summary>
    internal class PipelinesNetworkServiceClient : WebNetworkServiceClient
    {
        #region Constants

        private static readonly Guid ServiceId = new Guid( "{2C2F3704-1251-4304-9298-4D65F6A1B47E}" );
        private const string ServiceName = "Pipelines";
        private const string ServiceDescription = "Pipelines network service client";

        #endregion

        #region Fields

        private readonly IPipelineService pipelineService;
        /// <summary>
        /// Stays null while the client is disabled or unloaded; UnloadAsync checks this field.
        /// </summary>
        private PipelineSyncService pipelineSyncService;

        #endregion

        #region Constructors

        public PipelinesNetworkServiceClient( IPipelineService pipelineService, IWebServiceController navViewNetworkDataService ) 
            : base( new UniqueName( ServiceId, ServiceName, ServiceDescription ), navViewNetworkDataService )
        {
            this.pipelineService = pipelineService;
        }

        #endregion

        #region  IContext Members

        public override Task LoadAsync()
        {
            if ( IsEnabled )
            {
                // A new sync service is built on each load, so it also gets a new LocalServiceId.
                pipelineSyncService = new PipelineSyncService( pipelineService, WebServiceController);
                // Load runs before AddDataLink, so the pipeline events and pub/sub are hooked
                // before the link is registered.
                pipelineSyncService.Load();

                AddDataLink( pipelineSyncService );
            }

            return Task.CompletedTask;
        }

        public override Task UnloadAsync()
        {
            // Does nothing if LoadAsync never created a sync service, for example because the
            // client was disabled.
            if ( pipelineSyncService is object )
            {
                pipelineSyncService.Unload();

                RemoveDataLink( pipelineSyncService );
                // The field is cleared so that a second unload does nothing.
                pipelineSyncService = null;
            }

            return Task.CompletedTask;
        }
        #endregion
    }
}
