using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.NetworkService.Models;
using Newtonsoft.Json;
using StackExchange.Redis;

namespace ElleVo.NetworkService.Chat.Models
{
    /// <summary>
    /// Station to station chat over the project's chat channel on the shared cache. Every
    /// station of the project, this one included, receives each message sent.
    /// </summary>
    [Export]
    internal class ChatService
    {
        private const string ChatNamespace = "chat";

        private RedisChannel? channel;

        /// <summary>
        /// The cache the chat runs on; set before <see cref="Start"/>.
        /// </summary>
        public IRepositoryCache RepositoryCache { get; set; }

        /// <summary>
        /// Raised on a cache thread for every message that arrives on the chat channel.
        /// </summary>
        public event EventHandler<ChatMessage> MessageReceived;

        public async Task Start(CancellationToken cancellationToken)
        {
            if (RepositoryCache == null)
                throw new InvalidOperationException("The chat service has no cache.");
            cancellationToken.ThrowIfCancellationRequested();

            var chatChannel = new RedisChannel(RepositoryCache.GetProjectNamespace(ChatNamespace), RedisChannel.PatternMode.Literal);
            await RepositoryCache.GetSubscriber().SubscribeAsync(chatChannel, OnMessage);
            channel = chatChannel;
        }

        public async Task Stop(CancellationToken cancellationToken)
        {
            if (!channel.HasValue || RepositoryCache == null)
                return;
            cancellationToken.ThrowIfCancellationRequested();

            var chatChannel = channel.Value;
            channel = null;
            await RepositoryCache.GetSubscriber().UnsubscribeAsync(chatChannel, OnMessage);
        }

        /// <summary>
        /// Sends a line to all stations under this station's name.
        /// </summary>
        public async Task SendMessageAsync(string message)
        {
            if (!channel.HasValue)
                throw new InvalidOperationException("The chat service is not started.");
            if (string.IsNullOrWhiteSpace(message))
                return;

            var chatMessage = new ChatMessage
            {
                Sender = Config.StationName,
                TimeStamp = DateTime.Now,
                Message = message
            };
            await RepositoryCache.GetSubscriber().PublishAsync(channel.Value, JsonConvert.SerializeObject(chatMessage));
        }

        private void OnMessage(RedisChannel redisChannel, RedisValue value)
        {
            try
            {
                var chatMessage = JsonConvert.DeserializeObject<ChatMessage>(value);
                if (chatMessage != null)
                    MessageReceived?.Invoke(this, chatMessage);
            }
            catch (Exception e)
            {
                // A malformed message is dropped; the chat goes on.
                Trace.WriteLine("Chat message dropped: " + e.Message);
            }
        }
    }
}
