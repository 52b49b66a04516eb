/*
 * Carries plain messages and request/response commands over Redis pub/sub. The Publish overloads
 * all end in the byte[] variants: strings and serialized objects are compressed first, and Guid
 * ids are encoded into channel names. SendCommand stores a waiter in currentCommands under the
 * request's Seq, publishes on the shared command channel and blocks. On each receiving client,
 * OnCommand runs the local handlers from subscriptionCatalog and publishes any reply on the
 * response channel. There OnCommandResponse matches the reply by Seq and wakes the waiter. The
 * Subscribe overloads undo the compression and deserialization for receivers.
 */
namespace ElleVo.NetworkService.PubSub;

using Newtonsoft.Json;
using StackExchange.Redis;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common.Helpers;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkService.PubSub.Interfaces;
using ElleVo.NetworkService.PubSub.Models;
using ElleVo.NetworkServices.DataService;
using Compression = ElleVo.Common.Helpers.Compression;

internal class RedisPubSubClient : IPubSubClient, IDisposable
{
    /// <summary>
    /// Both channel names are fixed, so every instance connected to the same Redis server sends and
    /// receives command traffic on the same two channels.
    /// </summary>
    private static readonly string CommandChannel = GuidEncoder
        .Encode("D9EFDE61-A01D-4BC1-BEEB-0ABA6E07F76E");

    private static readonly string CommandResponseChannel = GuidEncoder
        .Encode("3C4FAF41-B0F1-4835-A08F-B55CBC1E59B7");

    private readonly ISubscriptionCatalog subscriptionCatalog;
    private readonly IRepositoryCache repositoryCache;
    /// <summary>
    /// Wait handles are pooled and reused across SendCommand calls.
    /// </summary>
    private readonly ConcurrentStack<AutoResetEvent> autoResetEvents;
    /// <summary>
    /// The key is a single byte, so only 256 distinct Seq values exist, and storing an existing key
    /// replaces that pending entry.
    /// </summary>
    private readonly ConcurrentDictionary<byte, CommandResponse> currentCommands;

    public RedisPubSubClient(IRepositoryCache repositoryCache)
    {
        this.repositoryCache = repositoryCache;
        subscriptionCatalog = new SubscriptionCatalog();
        autoResetEvents = new ConcurrentStack<AutoResetEvent>();
        currentCommands = new ConcurrentDictionary<byte, CommandResponse>();
        // Both command channels are subscribed in the constructor, so the instance takes part in
        // command traffic as soon as it is built.
        var subscriber = repositoryCache.GetSubscriber();
        subscriber.Subscribe(CommandChannel, OnCommand,
            repositoryCache.ReadPreference | CommandFlags.FireAndForget);
        subscriber.Subscribe(CommandResponseChannel, OnCommandResponse,
            repositoryCache.ReadPreference | CommandFlags.FireAndForget);
    }

    /// <summary>
    /// Every other publish overload ends here. With no database it returns silently instead of
    /// throwing, and FireAndForget means no receiver count or error comes back.
    /// </summary>
    public void Publish(string channel, byte[] value)
    {
        repositoryCache.ValidateLicense();
        var database = repositoryCache?.GetDatabase();
        if (database is null) return;
        database.Publish(channel, value, CommandFlags.FireAndForget);
    }

    public async Task PublishAsync(string channel, byte[] value)
    {
        repositoryCache.ValidateLicense();
        var database = repositoryCache?.GetDatabase();
        if (database is null) return;
        await database.PublishAsync(channel, value, CommandFlags.FireAndForget);
    }

    /// <summary>
    /// Text is compressed, so receivers must use a Subscribe overload that decompresses, not the
    /// raw byte[] one.
    /// </summary>
    public void Publish(string channel, string value)
    {
        Publish(channel, Compression.CompressString(value));
    }

    public async Task PublishAsync(string channel, string value)
    {
        await PublishAsync(channel, Compression.CompressString(value));
    }

    /// <summary>
    /// Subscribe&lt;T&gt;(Guid, ...) decodes the channel name back into this Guid for its handler.
    /// </summary>
    public void Publish(Guid id, string value)
    {
        Publish(GuidEncoder.Encode(id), value);
    }

    public async Task PublishAsync(Guid id, string value)
    {
        await PublishAsync(GuidEncoder.Encode(id), value);
    }

    /// <summary>
    /// Subscribe&lt;T&gt; reads this back with JsonConvert, so the Serialize output must be JSON
    /// that Json.NET can turn back into T.
    /// </summary>
    public void Publish<T>(string channel, T args)
    {
        Publish(channel, Compression.CompressString(args.Serialize()));
    }

    public async Task PublishAsync<T>(string channel, T args)
    {
        await PublishAsync(channel, Compression.CompressString(args.Serialize()));
    }

    public void Publish<T>(Guid id, T args)
    {
        Publish(GuidEncoder.Encode(id), args);
    }

    public async Task PublishAsync<T>(Guid id, T args)
    {
        await PublishAsync(GuidEncoder.Encode(id), args);
    }

    /// <summary>
    /// Every client receives every command, but only instances holding a subscription for the
    /// decoded topic reply. Any exception is swallowed, so the sender then gets NoResponseException
    /// once its timeout runs out.
    /// </summary>
    void OnCommand(RedisChannel channel, RedisValue arg)
    {
        repositoryCache.ValidateLicense();
        try
        {
            var request = JsonConvert.DeserializeObject<Request>
                (Compression.DecompressString((byte[])arg));
            var topicId = GuidEncoder.Decode(request.Topic);
            if (subscriptionCatalog.Any(topicId))
            {
                // Arg is rebuilt as the runtime type named by TypeName. The dynamic call binds T
                // in OnCommandEx to that type, so only handlers registered for that exact T are
                // found.
                dynamic reqArg = request.Arg.DeSerialize(request.TypeName);
                dynamic resp = OnCommandEx(topicId, reqArg);
                if (resp != null)
                {
                    // Copying Seq lets the sender's OnCommandResponse find the matching waiter.
                    // The dynamic call binds to Publish<T>, so the response is serialized and
                    // compressed.
                    resp.Seq = request.Seq;
                    Publish(CommandResponseChannel, resp);
                }
            }
        }
        catch (Exception)
        {
            // ignored
        }
    }

    /// <summary>
    /// The first non-null response wins and later subscribers are not called. A null result means
    /// no reply is published.
    /// </summary>
    Response OnCommandEx<T>(Guid topicId, T args)
    {
        repositoryCache.ValidateLicense();
        foreach (var subscription in subscriptionCatalog
                     .GetCommandSubscribers<T, Response>(topicId, args))
        {
            var resp = subscription.OnCommand(topicId, args);
            if (resp is not null)
            {
                return resp;
            }
        }

        return null;
    }

    public void SubscribeCommand<T>(Guid topicId,
        Func<Guid, T, Response> onCommand)
    {
        // Registration is local only; commands already arrive through the command channel
        // subscribed in the constructor.
        subscriptionCatalog.Add(topicId, new CommandSubscriptionInfo<T, Response>(onCommand));
    }

    public void UnSubscribeCommand<T>(Guid topicId,
        Func<Guid, T, Response> onCommand)
    {
        subscriptionCatalog.Remove(topicId, new CommandSubscriptionInfo<T, Response>(onCommand));
    }

    /// <summary>
    /// Responses reach every client, and one without this Seq in currentCommands ignores them.
    /// Response is set before Set so the waiting thread can read it once WaitOne returns.
    /// </summary>
    void OnCommandResponse(RedisChannel channel, RedisValue arg)
    {
        repositoryCache.ValidateLicense();
        try
        {
            var response = JsonConvert.DeserializeObject<Response>
                (Compression.DecompressString((byte[])arg));
            if (currentCommands.TryGetValue(response.Seq, out var commandResponse))
            {
                commandResponse.Response = response;
                commandResponse.AutoResetEvent.Set();
            }
        }
        catch (Exception)
        {
            // ignored
        }
    }

    /// <summary>
    /// Pairs a waiter's handle with the slot that OnCommandResponse fills.
    /// </summary>
    private class CommandResponse
    {
        public CommandResponse(AutoResetEvent autoResetEvent)
        {
            AutoResetEvent = autoResetEvent;
        }

        public AutoResetEvent AutoResetEvent { get; }
        public Response Response { get; set; }
    }

    /// <summary>
    /// Throws IOException without a database, and NoResponseException on timeout or a missing
    /// entry. For example, a timeout of 500 with no replying subscriber makes WaitOne return false
    /// after 500 ms, and the call throws.
    /// </summary>
    public TR SendCommand<T, TR>(Guid topicId, T args, int millisecondsTimeout)
    {
        repositoryCache.ValidateLicense();
        if (repositoryCache?.GetDatabase() is null)
        {
            throw new IOException("Redis database not avaiable");
        }

        // A new handle starts non-signalled.
        if (!autoResetEvents.TryPop(out var autoResetEvent))
        {
            autoResetEvent = new AutoResetEvent(false);
        }

        var request = RequestFactory.Create(GuidEncoder.Encode(topicId), args);
        // The entry must exist before publishing, or a fast reply could arrive with no waiter to
        // match.
        currentCommands[request.Seq] = new CommandResponse(autoResetEvent);
        Publish(CommandChannel, request);
        var waitOne = autoResetEvent.WaitOne(millisecondsTimeout);
        // The entry is removed whether or not the wait succeeded, so no Seq entry outlives its
        // call.
        var removed = currentCommands.TryRemove(request.Seq, out var commandResponse);
        // Clears a Set that could land between a timed-out wait and TryRemove.
        autoResetEvent.Reset();
        if (waitOne)
        {
            // Only handles whose wait was signalled go back to the pool.
            autoResetEvents.Push(autoResetEvent);
        }
        if (waitOne && removed)
        {
            return JsonConvert.DeserializeObject<TR>(commandResponse.Response.Arg);
        }

        throw new NoResponseException();
    }

    /// <summary>
    /// Expects compressed text, as sent by Publish(string, string).
    /// </summary>
    public void Subscribe(string channel, Action<string,
        string> onMessage)
    {
        repositoryCache.GetSubscriber().Subscribe(channel, (c, v) =>
        {
            var compressed = (byte[])v;
            onMessage(c, Compression.DecompressString(compressed));
        }, repositoryCache.ReadPreference | CommandFlags.FireAndForget);
    }

    /// <summary>
    /// Bytes are passed through unchanged through RedisValue's implicit conversion to byte[].
    /// </summary>
    public void Subscribe(string channel,
        Action<string, byte[]> onMessage)
    {
        repositoryCache.GetSubscriber().Subscribe(channel, (c, v) =>
        {
            onMessage(c, v);
        }, repositoryCache.ReadPreference | CommandFlags.FireAndForget);
    }

    /// <summary>
    /// Subscription disposable
    /// </summary>
    public IDisposable DisposableSubscribe(string channel,
        Action<string, byte[]> onMessage)
    {
        // Subscribes at once. Disposing removes only this handler, while Unsubscribe(string)
        // removes every handler on the channel.
        return new Subscription(repositoryCache.GetSubscriber(), channel, onMessage);
    }

    class Subscription : IDisposable
    {
        private readonly ISubscriber _subscriber;
        private readonly string _channel;
        private readonly Action<string, byte[]> _onMessage;

        public Subscription(ISubscriber subscriber,
            string channel, Action<string, byte[]> onMessage)
        {
            _subscriber = subscriber;
            _channel = channel;
            _onMessage = onMessage;
            // Unlike the other subscriptions, this one passes FireAndForget without
            // ReadPreference.
            _subscriber.Subscribe(_channel, Handler, CommandFlags.FireAndForget);
        }

        void Handler(RedisChannel redisChannel, RedisValue message)
        {
            _onMessage(redisChannel, message);
        }

        public void Dispose()
        {
            _subscriber.Unsubscribe(_channel, Handler, CommandFlags.FireAndForget);
        }
    }

    /// <summary>
    /// Asynchronous subscription disposable
    /// </summary>
    public async Task<IDisposable> DisposableSubscribeAsync(string channel, Action<string, byte[]> onMessage)
    {
        var subscriber = repositoryCache.GetSubscriber();
        // The subscription is returned only after the subscribe call completes.
        var subscription = new SubscriptionAsync(subscriber, channel, onMessage);
        await subscription.SubscribeAsync();
        return subscription;
    }

    class SubscriptionAsync : IDisposable
    {
        private readonly ISubscriber _subscriber;
        private readonly string _channel;
        private readonly Action<string, byte[]> _onMessage;

        public SubscriptionAsync(ISubscriber subscriber,
            string channel, Action<string, byte[]> onMessage)
        {
            _subscriber = subscriber;
            _channel = channel;
            _onMessage = onMessage;
        }

        /// <summary>
        /// Must run before the handler receives anything; DisposableSubscribeAsync awaits it.
        /// </summary>
        public Task SubscribeAsync()
        {
            return _subscriber.SubscribeAsync(
                _channel, Handler, CommandFlags.FireAndForget);
        }

        void Handler(RedisChannel redisChannel, RedisValue message)
        {
            _onMessage(redisChannel, message);
        }

        public void Dispose()
        {
            _subscriber.Unsubscribe(_channel, Handler, CommandFlags.FireAndForget);
        }
    }

    /// <summary>
    /// Each message is decompressed, then deserialized by Json.NET into T, pairing with
    /// Publish&lt;T&gt;(string, T).
    /// </summary>
    public void Subscribe<T>(string channel, Action<string, T> onMessage)
    {
        repositoryCache.GetSubscriber().Subscribe(channel, (c, v) =>
        {
            var compressed = (byte[])v;
            onMessage(c, JsonConvert.DeserializeObject<T>
                (Compression.DecompressString(compressed)));
        }, repositoryCache.ReadPreference | CommandFlags.FireAndForget);
    }

    public async Task SubscribeAsync<T>(string channel, Action<string, T> onMessage)
    {
        // Same decoding as Subscribe<T>, but the caller can await until the subscription is in
        // place.
        await repositoryCache.GetSubscriber().SubscribeAsync(channel, (c, v) =>
        {
            var compressed = (byte[])v;
            onMessage(c, JsonConvert.DeserializeObject<T>
                (Compression.DecompressString(compressed)));
        }, repositoryCache.ReadPreference | CommandFlags.FireAndForget);
    }

    /// <summary>
    /// Decodes the channel back into a Guid, pairing with Publish&lt;T&gt;(Guid, T).
    /// </summary>
    public void Subscribe<T>(Guid id, Action<Guid, T> onMessage)
    {
        repositoryCache.GetSubscriber().Subscribe(GuidEncoder.Encode(id), (c, v) =>
        {
            var compressed = (byte[])v;
            onMessage(GuidEncoder.Decode(c),
                JsonConvert.DeserializeObject<T>(Compression
                    .DecompressString(compressed)));
        }, repositoryCache.ReadPreference | CommandFlags.FireAndForget);
    }

    /// <summary>
    /// Drops every handler on the channel, including those added through DisposableSubscribe.
    /// </summary>
    public void Unsubscribe(string channel)
    {
        repositoryCache.GetSubscriber().Unsubscribe(channel);
    }

    public void Unsubscribe(Guid id)
    {
        Unsubscribe(GuidEncoder.Encode(id));
    }

    /// <summary>
    /// Disposes the catalog and the pooled handles; handles held by a SendCommand that is still
    /// running are not in the stack at this point.
    /// </summary>
    public void Dispose()
    {
        subscriptionCatalog?.Dispose();
        foreach (var autoResetEvent in autoResetEvents)
        {
            autoResetEvent.Dispose();
        }
    }
}
