/*
 * Groups the four subsea asset sync services (structures, jumpers, cats and pressure caps) under
 * one web network service client. LoadAsync builds them only when the client is enabled, calling
 * Load on each before registering it as a data link. UnloadAsync reverses this for each service
 * that exists, and both methods complete synchronously. The same subsea structures service
 * instance is passed to every sync service as its data source.
 */
using System;
using System.Threading.Tasks;
using ElleVo.Common.Helpers;
using ElleVo.Configuration.License;
using ElleVo.NetworkService.Models;

namespace ElleVo.SubseaStructures.NetworkServices
{
    /// <summary>
    /// Subsea structures network service client class.
    /// </summary>
    internal class SubseaStructuresNetworkServiceClient : WebNetworkServiceClient
    {
        /// <summary>
        /// A fixed id for this client, passed to the base class together with the name and
        /// description.
        /// </summary>
        private static readonly Guid ServiceId = new Guid("{46FEB187-7F37-4BD0-AAD4-1607FF5C1AB7}");

        private const string ServiceName = "Subsea Structures";
        private const string ServiceDescription = "Subsea structures network service client";

        private IAppConfiguration appConfig;

        private ISubseaStructuresService subseaStructuresService;
        private StructureSyncService structureSyncService;
        private JumperSyncService jumperSyncService;
        private CatSyncService  catSyncService;
        private PressureCapSyncService pressureCapSyncService;

        public SubseaStructuresNetworkServiceClient(
            ISubseaStructuresService subseaStructuresService, 
            IWebServiceController navViewNetworkDataService,
            IAppConfiguration appConfig)
            : base(new UniqueName(ServiceId, ServiceName, ServiceDescription), navViewNetworkDataService)
        {
            this.subseaStructuresService = subseaStructuresService;
            this.appConfig = appConfig;
        }

        public override Task LoadAsync()
        {
            if (this.IsEnabled)
            {
                // Each service is built and loaded before AddDataLink, so its event handlers and
                // pub/sub subscription are in place by the time it is registered. All four share
                // the same subsea structures service and controller.
                this.structureSyncService = new StructureSyncService(this.subseaStructuresService, this.WebServiceController, this.appConfig);
                this.structureSyncService.Load();
                this.AddDataLink(this.structureSyncService);

                this.jumperSyncService = new JumperSyncService(this.subseaStructuresService, this.WebServiceController, this.appConfig);
                this.jumperSyncService.Load();
                this.AddDataLink(this.jumperSyncService);

                this.catSyncService = new CatSyncService(this.subseaStructuresService, this.WebServiceController, this.appConfig);
                this.catSyncService.Load();
                this.AddDataLink(this.catSyncService);

                this.pressureCapSyncService = new PressureCapSyncService(this.subseaStructuresService, this.WebServiceController, this.appConfig);
                this.pressureCapSyncService.Load();
                this.AddDataLink(this.pressureCapSyncService);
            }
            // All work is done synchronously, so an already completed task is returned.
            return Task.CompletedTask;
        }

        public override Task UnloadAsync()
        {
            // Each service is checked for null, so unloading is a no-op for a client that was
            // never enabled or has already been unloaded. Unload detaches the service's handlers
            // before its data link is removed and the field is cleared.
            if (this.structureSyncService != null)
            {
                this.structureSyncService.Unload();
                this.RemoveDataLink(this.structureSyncService);
                this.structureSyncService = null;
            }

            if (this.jumperSyncService != null)
            {
                this.jumperSyncService.Unload();
                this.RemoveDataLink(this.jumperSyncService);
                this.jumperSyncService = null;
            }

            if (this.catSyncService != null)
            {
                this.catSyncService.Unload();
                this.RemoveDataLink(this.catSyncService);
                this.catSyncService = null;
            }

            if (this.pressureCapSyncService != null)
            {
                this.pressureCapSyncService.Unload();
                this.RemoveDataLink(this.pressureCapSyncService);
                this.pressureCapSyncService = null;
            }
            return Task.CompletedTask;
        }
    }
}
