using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.AppCore.License;
using ElleVo.Common;
using ElleVo.Configuration.License;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkService.PubSub;
using StackExchange.Redis;
using Xunit;

namespace ElleVo.NetworkService.Tests
{
    /// <summary>
    /// Stations sharing values through a redis-server on loopback, each with its own connection
    /// (RedisCache) and publish/subscribe client (RedisPubSubClient), as WebServiceController joins
    /// them once the server settings name the server.
    /// </summary>
    public class RedisPubSubTests : IDisposable
    {
        private readonly List<RedisCache> caches = new List<RedisCache>();
        private readonly List<NetworkServiceMonitor> monitors = new List<NetworkServiceMonitor>();

        public RedisPubSubTests()
        {
            // A project of its own for every test, so ids and channels start afresh.
            Config.SetProjectName("NetworkServiceTests-" + Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            foreach (var monitor in monitors)
                monitor.Stop();
            foreach (var cache in caches)
                cache.Dispose();
        }

        /// <summary>
        /// A station's connection as WebServiceController makes it from the Redis settings.
        /// </summary>
        private RedisCache Connect(string stationName)
        {
            Config.SetStationName(stationName);
            var options = ConfigurationOptions.Parse($"127.0.0.1:{RedisFactAttribute.Port}");
            options.AbortOnConnectFail = false;
            var cache = new RedisCache(options);
            caches.Add(cache);
            cache.InitializeService(CancellationToken.None);
            return cache;
        }

        /// <summary>
        /// The licence check that NetworkServiceMonitor runs every 10 s: without the WAN feature the
        /// median ping to the cache must stay under 25 ms, as it does on loopback. There is no
        /// MongoDB server here; its half of the check only reports a status.
        /// </summary>
        private async Task PassLatencyCheckAsync(RedisCache cache)
        {
            var monitor = new NetworkServiceMonitor(cache, null, new UnlicensedAppConfiguration());
            monitors.Add(monitor);
            monitor.Stop();
            await monitor.VerifyRedisLicenseAsync();
            Assert.True(monitor.IsLicenseValid, monitor.LicenseStatus);
        }

        private static async Task<T> WithinSeconds<T>(Task<T> task, int seconds)
        {
            var finished = await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(seconds)));
            Assert.True(finished == task, "nothing arrived within " + seconds + " s");
            return await task;
        }

        [RedisFact]
        public async Task ValuePublishedByOneStationReachesTheSubscriberOfAnother()
        {
            var bridge = Connect("Bridge");
            var survey = Connect("Survey");
            await PassLatencyCheckAsync(bridge);

            var received = new TaskCompletionSource<VesselState>(TaskCreationOptions.RunContinuationsAsynchronously);
            var subscriber = new RedisPubSubClient(survey);
            string channel = bridge.GetProjectNamespace("vesselState");
            await subscriber.SubscribeAsync<VesselState>(channel, (c, state) => received.TrySetResult(state));
            // The subscription is sent fire-and-forget; a ping on the subscription connection
            // returns once the server has handled it.
            await survey.GetSubscriber().PingAsync();

            var publisher = new RedisPubSubClient(bridge);
            await publisher.PublishAsync(channel, new VesselState { Name = "Polar Explorer", Heading = 271.5, Depth = -12.25 });

            var state = await WithinSeconds(received.Task, 5);
            Assert.Equal("Polar Explorer", state.Name);
            Assert.Equal(271.5, state.Heading);
            Assert.Equal(-12.25, state.Depth);
        }

        [RedisFact]
        public void PublishingIsRefusedUntilTheLatencyCheckHasPassed()
        {
            var bridge = Connect("Bridge");
            var publisher = new RedisPubSubClient(bridge);

            var error = Assert.Throws<InvalidOperationException>(() => publisher.Publish(bridge.GetProjectNamespace("vesselState"), "refused"));
            Assert.Equal("WAN license is not present", error.Message);
        }

        [RedisFact]
        public async Task CommandIsAnsweredByTheStationThatSubscribedToItsTopic()
        {
            var bridge = Connect("Bridge");
            var survey = Connect("Survey");
            await PassLatencyCheckAsync(bridge);
            await PassLatencyCheckAsync(survey);

            var topic = Guid.NewGuid();
            var responder = new RedisPubSubClient(survey);
            responder.SubscribeCommand<VesselState>(topic, (id, state) => ResponseFactory.Create(state.Name + " at " + state.Depth + " m"));
            var requester = new RedisPubSubClient(bridge);
            await survey.GetSubscriber().PingAsync();
            await bridge.GetSubscriber().PingAsync();

            string answer = await Task.Run(() => requester.SendCommand<VesselState, string>(topic, new VesselState { Name = "ROV 2", Depth = -850 }, 5000));

            Assert.Equal("ROV 2 at -850 m", answer);
        }

        [RedisFact]
        public async Task CommandWithoutSubscriberEndsInNoResponseAfterTheTimeout()
        {
            var bridge = Connect("Bridge");
            await PassLatencyCheckAsync(bridge);
            var requester = new RedisPubSubClient(bridge);

            await Assert.ThrowsAsync<NoResponseException>(() => Task.Run(() => requester.SendCommand<VesselState, string>(Guid.NewGuid(), new VesselState { Name = "Nobody" }, 300)));
        }

        [RedisFact]
        public async Task StationsGetIdsOfTheirOwnAndAreListedAsActive()
        {
            var bridge = Connect("Bridge");
            var survey = Connect("Survey");
            var bridgeAgain = Connect("Bridge");
            await bridge.SendStationKeepAliveAsync(TimeSpan.FromMinutes(3));
            await survey.SendStationKeepAliveAsync(TimeSpan.FromMinutes(3));

            Assert.NotEqual(bridge.StationId, survey.StationId);
            // A station that registers again under its name gets its first id back.
            Assert.Equal(bridge.StationId, bridgeAgain.StationId);
            Assert.Equal(bridge.ProjectId, survey.ProjectId);

            var active = await survey.GetActiveStationInfosAsync();
            Assert.Equal(2, active.Count);
            Assert.Contains(new StationInfo("Bridge", bridge.StationId), active);
            Assert.Contains(new StationInfo("Survey", survey.StationId), active);
        }

        public class VesselState
        {
            public string Name { get; set; }
            public double Heading { get; set; }
            public double Depth { get; set; }
        }

        /// <summary>
        /// The application configuration as it stands without a licence: no feature, the WAN
        /// network services feature included, is on.
        /// </summary>
        private sealed class UnlicensedAppConfiguration : AppConfiguration
        {
            public override ProductType ProductType => ProductType.Nav;
        }
    }
}
