/*
 * Attaches the file sync data link to the web network service when the client is enabled.
 * LoadAsync creates a new FileSyncService, loads it so it subscribes and starts its first sync,
 * then registers it as a data link. UnloadAsync unloads it, unregisters it and clears the
 * reference, so the next load builds a fresh one. Both methods finish synchronously.
 */
using System;
using System.Threading.Tasks;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.NetworkService.Models;

namespace ElleVo.Files.NetworkServices
{
    internal class FilesNetworkServiceClient : WebNetworkServiceClient
    {
        private static readonly Guid ServiceId = new Guid("51E08E2B-A213-4CC9-AF5A-3B331FDA3CA8");
        private const string ServiceName = "Files";
        private const string ServiceDescription = "Files network service client";
        private readonly FileLibrary fileService;
        private FileSyncService fileSyncService;

        public FilesNetworkServiceClient(FileLibrary fileService, IWebServiceController navViewNetworkDataService)
            : base(new UniqueName(ServiceId, ServiceName, ServiceDescription), navViewNetworkDataService)
        {
            this.fileService = fileService;
        }

        public override Task LoadAsync()
        {
            // When the client is disabled, no sync service is created, and UnloadAsync then has
            // nothing to undo.
            if (IsEnabled)
            {
                fileSyncService = new FileSyncService(fileService, WebServiceController);
                fileSyncService.Load();
                AddDataLink(fileSyncService);
            }
            return Task.CompletedTask;
        }

        public override Task UnloadAsync()
        {
            if (fileSyncService != null)
            {
                fileSyncService.Unload();
                RemoveDataLink(fileSyncService);
                fileSyncService = null;
            }
            return Task.CompletedTask;
        }
    }
}
