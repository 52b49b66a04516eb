/*
 * Connects to Redis and keeps this station registered within a project. InitializeService gives
 * the project and the station numeric ids, using Redis sorted sets as name-to-id maps and counters
 * to issue new ids, then starts a one-minute keep-alive loop. Each round writes this station's
 * expiry time into the project's active sorted set, prunes entries whose expiry has passed,
 * reloads the active stations and raises ActiveStationsChanged when the set differs. ProjectId and
 * StationId are only set by InitializeService, so the namespace helpers and keep-alive calls need
 * it to run first. Connection events are traced and counted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using StackExchange.Redis;


namespace ElleVo.NetworkService.Models
{
    /// <summary>
    /// Provides a connection to a redis server
    /// </summary>
    public class RedisCache : IRepositoryCache, IDisposable
    {
        /// <summary>
        /// Passed as the command flags for the active-station reads.
        /// </summary>
        public CommandFlags ReadPreference { get; set; }

        static readonly TimeSpan KeepAliveInterval = TimeSpan.FromMinutes(1);

        public RedisCache(string connectionString)
            : this(ConnectionMultiplexer.Connect(connectionString))
        {
        }

        public RedisCache(ConfigurationOptions configOptions)
            : this(ConnectionMultiplexer.Connect(configOptions))
        {
        }

        /// <summary>
        /// The other two constructors connect first and then land here, where handlers are attached
        /// before anything else uses the multiplexer.
        /// </summary>
        public RedisCache(ConnectionMultiplexer cm)
        {
            cm.ConnectionFailed += OnConnectionFailed;
            cm.ConnectionRestored += OnConnectionRestored;
            cm.ErrorMessage += OnErrorMessage;
            cm.InternalError += OnInternalError;
            ConnectionMultiplexer = cm;
            ConnectionMultiplexer.SetFeatureFlag("preventthreadtheft", true);
            // Starts empty, so the first keep-alive round raises ActiveStationsChanged as soon as
            // any station is active.
            ActiveStations = new List<StationInfo>().AsReadOnly();
            keepAlive = new AsyncProcessingLoop();
        }

        ConnectionMultiplexer ConnectionMultiplexer { get; }

        public IList<StationInfo> ActiveStations { get; private set; }

        public StationInfo ThisStation => new StationInfo(Config.StationName, StationId);

        public event EventHandler<EventArgs> ActiveStationsChanged;

        readonly AsyncProcessingLoop keepAlive;

        int failCount;

        public IDatabase GetDatabase(int db = -1, object asyncState = null)
            => ConnectionMultiplexer?.GetDatabase(db, asyncState);

        public ISubscriber GetSubscriber(object asyncState = null)
            => ConnectionMultiplexer?.GetSubscriber(asyncState);

        bool isLicenseValid;

        /// <summary>
        /// The setter traces only real changes; ValidateLicense throws while this is false.
        /// </summary>
        internal bool IsLicenseValid
        {
            get => isLicenseValid;
            set
            {
                if (value == isLicenseValid)
                    return;
                isLicenseValid = value;
                Trace.WriteLine("WAN Network service license is " + (isLicenseValid ? "Valid" : "Invalid"));
            }
        }

        public void ValidateLicense()
        {
            if(!IsLicenseValid)
                throw new InvalidOperationException("WAN license is not present");
        }

        public static string BuildNamespace(IEnumerable<string> values)
            => string.Join(":", values);


        public static string BuildNamespace(params string[] values)
            => string.Join(":", values);


        /// <summary>
        /// With ProjectId "3", GetProjectNamespace("active") gives "3:active" and
        /// GetStationNamespace("x") with StationId "7" gives "3:7:x".
        /// </summary>
        public string GetProjectNamespace(params string[] values)
            => BuildNamespace(new[] {ProjectId}.Concat(values));


        public string GetStationNamespace(params string[] values)
            => BuildNamespace(new[] {ProjectId, StationId}.Concat(values));

        /// <summary>
        /// Reads members with score at or above the numeric id, lowest first, so a registered id
        /// yields its own station name.
        /// </summary>
        public async Task<string> GetStationNameAsync(string stationId)
        {
            var db = GetDatabase();
            var stations = GetProjectNamespace("stations");
            return (string) (await db.SortedSetRangeByScoreAsync(stations, long.Parse(stationId))).FirstOrDefault();
        }

        public string ProjectId { get; private set; }
        public string StationId { get; private set; }
        public bool IsConnected => ConnectionMultiplexer.IsConnected;

        void OnErrorMessage(object sender, RedisErrorEventArgs e)
        {
            Interlocked.Increment(ref failCount);
            Trace.WriteLine("Redis error message: " + e.Message + " " + EndPointCollection.ToString(e.EndPoint));
        }

        void OnInternalError(object sender, InternalErrorEventArgs e)
        {
            Interlocked.Increment(ref failCount);
            Trace.WriteLine("Redis internal error: " + e.Origin + " " + e.Exception + " " + EndPointCollection.ToString(e.EndPoint) + " | " + e.ConnectionType);
        }

        void OnConnectionFailed(object sender, ConnectionFailedEventArgs e)
        {
            Interlocked.Increment(ref failCount);
            Trace.WriteLine("Redis connection failed: " + EndPointCollection.ToString(e.EndPoint) + " | " + e.ConnectionType);
        }

        void OnConnectionRestored(object sender, ConnectionFailedEventArgs e)
        {
            Trace.WriteLine("Redis connection restored: " + EndPointCollection.ToString(e.EndPoint) + " | " + e.ConnectionType);
        }

        /// <summary>
        /// The ids must exist before the loop starts, because every keep-alive round writes under
        /// ProjectId and StationId.
        /// </summary>
        public void InitializeService(CancellationToken ct)
        {
            var db = GetDatabase();
            ProjectId = GetProjectId(db);
            StationId = GetStationId(ProjectId, db);
            keepAlive.Interval = KeepAliveInterval;
            keepAlive.Start(RunStationKeepAliveAsync, ct);
        }

        /// <summary>
        /// Looks the project name up in "projects"; if it is absent, a new id is drawn from the
        /// counter and added only if the name is still absent. When another process adds the name
        /// first, the add returns false and its score is re-read, so both processes settle on the
        /// same id.
        /// </summary>
        static string GetProjectId(IDatabase db)
        {
            var id = db.SortedSetScore("projects", Config.ProjectName);
            if (id.HasValue)
                return id.ToString();

            var projectId = db.StringIncrement("projectId");
            if (db.SortedSetAdd("projects", Config.ProjectName, projectId, When.NotExists))
                return projectId.ToString();

            id = db.SortedSetScore("projects", Config.ProjectName);
            if (id.HasValue)
                return id.ToString();

            throw new InvalidOperationException();
        }

        static string GetStationsKey(string project)
            => project + ":stations";

        static string GetStationIdKey(string project)
            => project + ":stationId";

        /// <summary>
        /// Same register-or-read pattern as GetProjectId, using the per-project keys, for example
        /// "3:stations" and counter "3:stationId"; these match GetProjectNamespace("stations").
        /// </summary>
        static string GetStationId(string projectId, IDatabase db)
        {
            var stationsKey = GetStationsKey(projectId);
            var stationIdKey = GetStationIdKey(projectId);

            var id = db.SortedSetScore(GetStationsKey(projectId), Config.StationName);
            if (id.HasValue)
                return id.ToString();

            var newId = db.StringIncrement(stationIdKey);
            if (db.SortedSetAdd(stationsKey, Config.StationName, newId, When.NotExists))
                return newId.ToString();

            id = db.SortedSetScore(stationsKey, Config.StationName);
            if (id.HasValue)
                return id.ToString();

            throw new InvalidOperationException();
        }

        /// <summary>
        /// The score is the Unix time at which this entry expires: with now at 1000 s and a
        /// duration of 3 minutes, StationId is stored with score 1180.
        /// </summary>
        public Task SendStationKeepAliveAsync(TimeSpan duration)
        {
            var timestamp = (long)TimeController.UtcNow.Add(duration).ToUnixTime().TotalSeconds;
            return GetDatabase().SortedSetAddAsync(GetProjectNamespace("active"), StationId, timestamp);
        }

        /// <summary>
        /// Removes every station whose expiry score lies between 0 and now minus age; the
        /// keep-alive passes zero, which drops all entries already expired.
        /// </summary>
        public Task ExpireStationsAsync(TimeSpan age)
        {
            var oldTicks = (long)TimeController.UtcNow.Subtract(age).ToUnixTime().TotalSeconds;
            return GetDatabase().SortedSetRemoveRangeByScoreAsync(GetProjectNamespace("active"), 0, oldTicks);
        }

        /// <summary>
        /// Active stations are those whose expiry score is at or after now.
        /// </summary>
        public string[] GetActiveStations()
        {
            var db = GetDatabase();
            var now = (long)TimeController.UtcNow.ToUnixTime().TotalSeconds;
            return db.SortedSetRangeByScore(GetProjectNamespace("active"), now, double.PositiveInfinity, flags: ReadPreference).ToStringArray();
        }

        public async Task<string[]> GetActiveStationsAsync()
        {
            var db = GetDatabase();
            var now = (long)TimeController.UtcNow.ToUnixTime().TotalSeconds;
            var values = await db.SortedSetRangeByScoreAsync(GetProjectNamespace("active"), now, double.PositiveInfinity, flags: ReadPreference);
            return values.ToStringArray();
        }

        /// <summary>
        /// Ids that no longer resolve to a name in the project's stations set are left out.
        /// </summary>
        public async Task<IList<StationInfo>> GetActiveStationInfosAsync()
        {
            var db = GetDatabase();
            var stations = await GetActiveStationsAsync();

            var stationInfos = new List<StationInfo>(stations.Length);
            foreach (var stationId in stations)
            {
                var stationsKey = GetProjectNamespace("stations");
                var stationName = (await  db.SortedSetRangeByScoreAsync(stationsKey, long.Parse(stationId), flags: ReadPreference)).FirstOrDefault();
                if (!stationName.IsNullOrEmpty)
                    stationInfos.Add(new StationInfo(stationName, stationId));
            }

            return stationInfos;
        }

        /// <summary>
        /// The expiry is three intervals, so a station stays active through two missed rounds.
        /// Exceptions are traced and go no further than this method.
        /// </summary>
        async Task RunStationKeepAliveAsync()
        {
            try
            {
                var expireTime = TimeSpan.FromTicks(KeepAliveInterval.Ticks * 3);
                await SendStationKeepAliveAsync(expireTime);
                await ExpireStationsAsync(TimeSpan.Zero);
                await UpdateActiveStationsAsync();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// The list is replaced and the event raised only when the count differs or either list has
        /// an element the other lacks, as judged by StationInfo equality.
        /// </summary>
        async Task UpdateActiveStationsAsync()
        {
            var active = await GetActiveStationInfosAsync();
            if (active.Count != ActiveStations.Count ||
                active.Except(ActiveStations).Any() ||
                ActiveStations.Except(active).Any())
            {
                ActiveStations = active;
                ActiveStationsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Stops the loop before disposing the connection; any exception from either step is
        /// ignored.
        /// </summary>
        public void Dispose()
        {
            try
            {
                keepAlive.Stop();
                ConnectionMultiplexer?.Dispose();
            }
            catch
            {
                // ignore
            }
        }
    }
}
