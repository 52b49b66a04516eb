/*
 * A contract for a publish/subscribe client whose messages are addressed either by a string
 * channel or by a Guid topic. Payloads can be strings, byte arrays or typed values, and most
 * publish and subscribe forms come in both a blocking and a Task-returning version. Subscribe
 * callbacks get the channel or id along with the payload, and the Disposable variants return an
 * IDisposable handle for their subscription. Commands work as request and response: a handler
 * registered with SubscribeCommand returns a Response.
 */
using System;
using System.Threading.Tasks;

#pragma warning disable 1591

namespace ElleVo.NetworkService.Models
{
    public interface IPubSubClient
    {
        void Subscribe(string channel, Action<string, string> onMessage);
        void Subscribe(string channel, Action<string, byte[]> onMessage);
        void Subscribe<T>(string channel, Action<string, T> onMessage);
        Task SubscribeAsync<T>(string channel, Action<string, T> onMessage);
        void Subscribe<T>(Guid id, Action<Guid, T> onMessage);
        IDisposable DisposableSubscribe(string channel, Action<string, byte[]> onMessage);
        Task<IDisposable> DisposableSubscribeAsync(string channel, Action<string, byte[]> onMessage);
        void Unsubscribe(string channel);
        void Unsubscribe(Guid id);
        void Publish(Guid id, string value);
        void Publish(string channel, string value);
        void Publish(string channel, byte[] value);
        void Publish<T>(Guid id, T args);
        void Publish<T>(string channel, T args);
        Task PublishAsync(Guid id, string value);
        Task PublishAsync(string channel, string value);
        Task PublishAsync(string channel, byte[] value);
        Task PublishAsync<T>(Guid id, T args);
        Task PublishAsync<T>(string channel, T args);
        /// <summary>
        /// The timeout is given in milliseconds, so the default of 1000 allows one second for a TR
        /// result.
        /// </summary>
        TR SendCommand<T, TR>(Guid topicId, T args, int millisecondsTimeout = 1000);
        void SubscribeCommand<T>(Guid topicId, Func<Guid, T, NetworkServices.DataService.Response> onCommand);
        void UnSubscribeCommand<T>(Guid topicId, Func<Guid, T, NetworkServices.DataService.Response> onCommand);
    }
}
