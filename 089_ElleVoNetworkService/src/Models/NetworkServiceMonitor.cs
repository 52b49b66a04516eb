/*
 * Checks the MongoDB and Redis connections on a timed loop that the constructor starts, every ten
 * seconds. Each pass probes MongoDB for a connected writable server, then pings Redis and keeps a
 * moving median of the ping times. The Redis median, or a WAN feature flag, decides
 * IsLicenseValid, which is also copied onto the RedisCache. Each probe replaces its status object
 * with a new one and then raises its changed event, so handlers read the fresh status from the
 * property. Stop ends the loop; the check methods are internal and can also be called directly.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Configuration.License;
using MongoDB.Driver;
using MongoDB.Driver.Core.Clusters.ServerSelectors;
using MongoDB.Driver.Core.Servers;
using StackExchange.Redis;

namespace ElleVo.NetworkService.Models
{
    /// <summary>
    /// Snapshot of one Redis ping. On a failed ping, CurrentLatency is -1 s and LastError holds the
    /// exception message.
    /// </summary>
    internal class RedisConnectionStatus
    {
        public TimeSpan CurrentLatency { get; set; }
        public TimeSpan MedianLatency { get; set; }
        public string LastError { get; set; } = string.Empty;
    }

    /// <summary>
    /// Snapshot of one MongoDB probe. AverageRoundTripTime stays at its -1 ms default whenever no
    /// writable server was found.
    /// </summary>
    internal class MongoDbConnectionStatus
    {
        public string Description { get; set; } = string.Empty;
        public TimeSpan AverageRoundTripTime { get; set; } = TimeSpan.FromMilliseconds(-1);
        public string LastError { get; set; } = string.Empty;
    }

    class NetworkServiceMonitor
    {
        /// <summary>
        /// Starts true, so the license counts as valid until the first Redis check finishes. A
        /// failed ping leaves both license properties unchanged.
        /// </summary>
        public bool IsLicenseValid { get; private set; } = true;
        public string  LicenseStatus { get; private set; } = string.Empty;

        public MongoDbConnectionStatus MongoDbConnectionStatus { get; private set; }
        public RedisConnectionStatus RedisConnectionStatus { get; private set; }

        /// <summary>
        /// Raised after the property has been replaced, on the thread running the check, with
        /// EventArgs.Empty; handlers read MongoDbConnectionStatus or RedisConnectionStatus
        /// themselves.
        /// </summary>
        public event EventHandler<EventArgs> MongoDbConnectionStatusChanged;
        public event EventHandler<EventArgs> RedisConnectionStatusChanged;

        private void UpdateMongoDbConnectionStatus(MongoDbConnectionStatus status)
        {
            MongoDbConnectionStatus = status;
            MongoDbConnectionStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateRedisConnectionStatus(RedisConnectionStatus status)
        {
            RedisConnectionStatus = status;
            RedisConnectionStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        private readonly AsyncProcessingLoop asyncProcessingLoop;
        private readonly RedisCache redisService;
        private readonly IMongoClient mongoClient;

        private readonly IAppConfiguration appConfiguration;
        private readonly MovingMedian<int> movingMedianLatency;
        /// <summary>
        /// Median ping limit for a non-WAN license. A median of 12 ms passes; a median of 30 ms
        /// fails.
        /// </summary>
        private readonly TimeSpan latencyCutoff = TimeSpan.FromMilliseconds(25);

        public NetworkServiceMonitor(RedisCache redisService, IMongoClient mongoClient, IAppConfiguration appConfiguration, CancellationToken? ct = null)
        {
            this.redisService = redisService;
            this.mongoClient = mongoClient;
            this.appConfiguration = appConfiguration;

            var timeSpan = TimeSpan.FromSeconds(10);
            // 10 minutes divided by 10 seconds gives 60, so the median covers the last 60 pings,
            // about ten minutes of history.
            var queueSize = (int)(TimeSpan.FromMinutes(10).Ticks / timeSpan.Ticks);
            // The second argument averages two ints with integer division, for example (12 + 15) /
            // 2 = 13.
            movingMedianLatency = new MovingMedian<int>(queueSize, (t1, t2) => (t1 + t2) / 2);

            asyncProcessingLoop = new AsyncProcessingLoop { Interval = timeSpan };
            // Both statuses are set before the loop starts, so neither property is null when the
            // first check runs or when a caller reads it.
            MongoDbConnectionStatus = new MongoDbConnectionStatus();
            RedisConnectionStatus = new RedisConnectionStatus();
            //  Start the loop
            asyncProcessingLoop.Start(ValidateLicenseAsync, ct ?? CancellationToken.None);
        }

        public void Stop()
        {
            asyncProcessingLoop.Stop();
        }

        #region License Verification 

        /// <summary>
        /// The MongoDB probe runs first and blocks for up to 10 s before the Redis ping starts.
        /// Each probe catches its own errors; anything that still escapes is written to Trace and
        /// not rethrown.
        /// </summary>
        private async Task ValidateLicenseAsync()
        {
            try
            {
                VerifyMongoLicense();
                await VerifyRedisLicenseAsync();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }
        }

        internal async Task VerifyRedisLicenseAsync()
        {
            try
            {
                // DemandMaster sends the ping only to a primary Redis server. The time is
                // truncated to whole milliseconds before it is pushed.
                var currentLatency = await redisService.GetDatabase().PingAsync(CommandFlags.DemandMaster);
                movingMedianLatency.Push((int)currentLatency.TotalMilliseconds);
                var medianLatency = movingMedianLatency.Median();

                // With the WAN feature present, the latency is still measured and reported but
                // does not affect the license.
                if(appConfiguration.AppFeatures.HasWanNetworkServices)
                {
                    redisService.IsLicenseValid = IsLicenseValid = true;
                    LicenseStatus = "WAN License Present";
                }
                else
                {
                    var redisLicenseValid = medianLatency < latencyCutoff.TotalMilliseconds;
                    
                    // The same result is written to the RedisCache and to this monitor, so the two
                    // never disagree after a successful ping.
                    redisService.IsLicenseValid = IsLicenseValid =  redisLicenseValid;
                    LicenseStatus = redisLicenseValid ? "Licensed. WAN Latency OK" : "Unlicensed. WAN latency exceeded";
                }

                UpdateRedisConnectionStatus(new RedisConnectionStatus
                {
                    CurrentLatency = currentLatency,
                    MedianLatency = TimeSpan.FromMilliseconds(medianLatency)
                });
            }
            catch (Exception exception)
            {
                // A failed ping adds no sample. The reported median comes from earlier pings only.
                UpdateRedisConnectionStatus(new RedisConnectionStatus
                {
                    CurrentLatency = TimeSpan.FromSeconds(-1),
                    MedianLatency = TimeSpan.FromMilliseconds(movingMedianLatency.Median()),
                    LastError = exception.Message
                });
            }
        }

        internal void VerifyMongoLicense()
        {
            try
            {
                var cancellationTokenSource = new CancellationTokenSource();
                // Limits the wait for a writable MongoDB server to 10000 ms. When the time runs
                // out, the OperationCanceledException branch records the message.
                cancellationTokenSource.CancelAfter(10000);

                var server = SelectWritableServer(mongoClient, cancellationTokenSource.Token);

                // The endpoint and average round-trip time come from the cluster's own description
                // of that server; no extra command is sent.
                UpdateMongoDbConnectionStatus(new MongoDbConnectionStatus
                {
                    Description = $"{server.Description.EndPoint}",
                    AverageRoundTripTime = server.Description.AverageRoundTripTime
                });
            }
            catch (OperationCanceledException e)
            {
                UpdateMongoDbConnectionStatus(new MongoDbConnectionStatus
                {
                    LastError = $"{e.Message}"
                });
            }
            catch (Exception e)
            {
                UpdateMongoDbConnectionStatus(new MongoDbConnectionStatus
                {
                    LastError = $"{e.Message}"
                });
            }
        }

        /// <summary>
        /// Waits until the cluster knows a connected server that takes writes. MongoDB.Driver 3
        /// keeps ICluster.SelectServer and its selectors internal, so this watches the public
        /// cluster description instead; cancellation throws OperationCanceledException.
        /// </summary>
        private static SelectedServer SelectWritableServer(IMongoClient client, CancellationToken ct)
        {
            while (true)
            {
                ct.ThrowIfCancellationRequested();
                // Reads a fresh cluster description on each pass, so servers that the driver
                // discovers while waiting are picked up.
                var description = client.Cluster.Description.Servers
                    .FirstOrDefault(s => s.State == ServerState.Connected && IsWritable(s.Type));
                if (description != null)
                    return new SelectedServer(description);
                // Pauses up to 100 ms, but returns at once when the token is cancelled, and the
                // next pass then throws.
                ct.WaitHandle.WaitOne(100);
            }
        }

        /// <summary>
        /// Only these four server types count as writable; secondaries, arbiters and every other
        /// type are skipped.
        /// </summary>
        private static bool IsWritable(MongoDB.Driver.Core.Servers.ServerType serverType)
            => serverType == MongoDB.Driver.Core.Servers.ServerType.Standalone
               || serverType == MongoDB.Driver.Core.Servers.ServerType.ReplicaSetPrimary
               || serverType == MongoDB.Driver.Core.Servers.ServerType.ShardRouter
               || serverType == MongoDB.Driver.Core.Servers.ServerType.LoadBalanced;

        /// <summary>
        /// Wraps a server description so VerifyMongoLicense reads it through server.Description.
        /// </summary>
        private sealed class SelectedServer
        {
            public SelectedServer(ServerDescription description)
            {
                Description = description;
            }

            public ServerDescription Description { get; }
        }

        #endregion
    }
}
