/*
 * Exposes the chat service as a network service client. The constructor registers a fixed identity
 * with the web service controller. A repository cache can be handed through to the chat service,
 * and loading or unloading starts or stops that service only while the client is enabled.
 */
using ElleVo.Common.Helpers;
using ElleVo.NetworkService.Models;
using System;
using System.Threading.Tasks;

namespace ElleVo.NetworkService.Chat.Models
{
    internal class NetworkServiceClient : WebNetworkServiceClient, IRedisNetworkServiceClient
    {
        /// <summary>
        /// Fixed identity, passed to the base class as a UniqueName together with the name and
        /// description below.
        /// </summary>
        private static readonly Guid ServiceId = new Guid("{4CDAC600-6AA5-45FC-84E8-F94A5B71B7DE}");
        private const string ServiceName = "Chat Service";
        private const string ServiceDescription = "Station to station chat.";

        private readonly ChatService chatService;

        public NetworkServiceClient(ChatService chatService, IWebServiceController webServiceController)
            : base(new UniqueName(ServiceId, ServiceName, ServiceDescription), webServiceController)
        {
            this.chatService = chatService;
        }


        public void InjectRepositoryCache(IRepositoryCache cache)
        {
            // The cache is stored on the chat service itself, so every holder of this ChatService
            // instance sees it.
            this.chatService.RepositoryCache = cache;
        }

        public override Task LoadAsync()
        {
            // A disabled client returns an already completed task, so the chat service is never
            // started.
            if(!IsEnabled)
            {
                return Task.CompletedTask;

            }
            return this.chatService.Start(System.Threading.CancellationToken.None);
        }

        public override Task UnloadAsync()
        {
            if (!IsEnabled)
            {
                return Task.CompletedTask;
            }
            // Stopping passes no cancellation token, so this call cannot cancel the stop.
            return this.chatService.Stop(System.Threading.CancellationToken.None);

        }
    }
}
