/*
 * Client-side access to a remote data archive over gRPC. RemoteDataArchiveService sends archive
 * commands (config, start, stop, data source and detailed status listings) and polls the logging
 * status every three seconds, pushing each result to its IObserver subscribers.
 * RemoteDataQueryService reads databases, sessions, data sources and stored observations. Both
 * reach the server through stubs held by a shared GrpcRemoteClient and convert replies with
 * FromDto/ToDto extensions. Both turn RpcException and TimeoutException into plain Exceptions with
 * short messages. Polling begins in the service constructor and is cancelled by Dispose.
 * RemoteDataSourceHelpers rebuilds a flat data source list into a tree by parent id.
 */
using ElleVo.Geodetics;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Models;
using ElleVo.DataArchive.RemoteControl.Server;
using ElleVo.RemoteControl.GrpcDataArchive;
using ElleVo.RemoteControl.GrpcDataQuery;
using Grpc.Core;
using Google.Protobuf.WellKnownTypes;
using System;
using System.Collections.Generic;
using ElleVo.DataArchive.Query.Models;
using ElleVo.Common;
using ElleVo.Configuration.License;
using ElleVo.NavViewCore.Observations;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using ElleVo.RemoteControl.Grpc;
using ArchiveGrpc = ElleVo.RemoteControl.GrpcDataArchive;
using QueryGrpc = ElleVo.RemoteControl.GrpcDataQuery;

namespace ElleVo.DataArchive.RemoteControl.Client
{
    /// <summary>
    /// Snapshot of the remote archive's logging state; every field is optional except IsActive,
    /// since the reply may lack disk, size or time figures.
    /// </summary>
    public class LoggingStatus
    {
        public LoggingStatus() { }
        /// <summary>
        /// Copies all seven properties, so a subscriber can keep its own snapshot after later polls
        /// replace the service's LoggingStatus instance.
        /// </summary>
        public LoggingStatus(LoggingStatus other)
        {
            IsActive = other.IsActive;
            LastError = other.LastError;
            LastWriteTime = other.LastWriteTime;
            AvailableDiskSpace = other.AvailableDiskSpace;
            DatabaseName = other.DatabaseName;
            DatabaseSize = other.DatabaseSize;
            SessionName = other.SessionName;
        }

        public bool IsActive { get; set; }
        public DateTime? LastWriteTime { get; set; }
        public string LastError { get; set; }
        public double? AvailableDiskSpace { get; set; }
        public double? DatabaseSize { get; set; }
        public string DatabaseName { get; set; }
        public string SessionName { get; set; }
    }



    static class Helpers
    {
        /// <summary>
        /// Maps a logging status reply field by field; a missing LastWriteTime timestamp stays null
        /// instead of becoming a default date, and a present one is converted by the protobuf
        /// Timestamp conversion, which yields a UTC DateTime.
        /// </summary>
        public static LoggingStatus FromDto(this LoggingStatusReply dto)
        {
            return new LoggingStatus
            {
                IsActive = dto.LoggingStatus, 
                AvailableDiskSpace = dto.AvailableDiskSpace, 
                LastWriteTime = dto.LastWriteTime?.ToDateTime(),                
                DatabaseName = dto.DatabaseName, 
                SessionName = dto.SessionName,
                DatabaseSize = dto.DatabaseSize,
                LastError = dto.LastError
            };
        }


        public static IEnumerable<QueryDataSource> Hierarchize(IEnumerable<QueryDataSource> elements, int parentId) =>
            Query.Models.Helpers.Hierarchize(elements, parentId);

        /// <summary>
        /// The Guid constructor throws if the reply's id is not in a form Guid accepts, and that
        /// exception escapes through the caller's Select, which catches only RpcException and
        /// TimeoutException.
        /// </summary>
        public static DataSourceDetailedStatus FromDto(this DataSourceDetailedStatusDto dto)
        {
            return new DataSourceDetailedStatus
            {
                Id = new Guid(dto.Id),
                Accepted = dto.Accepted,
                Filtered = dto.Filtered,
                Rejected = dto.Rejected,
                Name = dto.Name
            };
        }

    }

    /// <summary>
    /// Per-source counters from the remote logger, counting the records it accepted, filtered and
    /// rejected.
    /// </summary>
    class DataSourceDetailedStatus
    {
        public Guid Id { get; set; }
        public int Accepted { get; set; }
        public int Filtered { get; set; }
        public int Rejected { get; set; }
        public string Name { get; set; }
    }


    /// <summary>
    /// Services one GrpcRemoteClient for archive commands and acts as an observable of logging
    /// status, fed by a background polling loop that lives from construction until Dispose.
    /// </summary>
    class RemoteDataArchiveService : IObservable<LoggingStatus>, IDisposable
    {
        private GrpcRemoteClient client;
        private IAppConfiguration appConfig;

        /// <summary>
        /// Static, so every instance polls at the same three-second spacing; the first request goes
        /// out one interval after construction, not immediately.
        /// </summary>
        private static readonly TimeSpan PollingInterval = TimeSpan.FromSeconds(3);
        private Task periodicStatusTask;
        private CancellationTokenSource cancellationTokenSource;

        public RemoteDataArchiveService(
            GrpcRemoteClient client,
            IAppConfiguration appConfig)
        {
            this.appConfig = appConfig;
            this.client = client;           
            cancellationTokenSource = new CancellationTokenSource();
            // Starting the loop here means no separate start call is needed; the task is kept but
            // never awaited, so exceptions that end it are not seen by callers.
            periodicStatusTask = MonitorStatus(cancellationTokenSource.Token);
        }
        /// <summary>
        /// Read through the client on every use rather than cached, so each call uses whatever stub
        /// the shared client currently exposes.
        /// </summary>
        private RemoteDataArchive.RemoteDataArchiveClient dataClient => client.DataArchiveClient;

        /// <summary>
        /// Null until the first successful poll, and after that replaced by each later successful
        /// poll; IsActive below is therefore null, not false, before any status has arrived.
        /// </summary>
        public LoggingStatus LoggingStatus { get; set; }
        public bool? IsActive => LoggingStatus?.IsActive;

        /// <summary>
        /// Loop order: wait, check for cancellation, skip the call if nobody is subscribed, then
        /// fetch and publish. A failed request is only traced, so the loop keeps polling through
        /// server outages.
        /// </summary>
        private async Task MonitorStatus(CancellationToken token)
        {
            await Init();

            while (true)
            {
                // Wait for the next polling interval, or until cancellation is requested
                await Task.Delay(PollingInterval, token);

                // Task.Delay with the token throws its cancellation exception when cancelled
                // during the wait, and that exception is outside the try below; this check handles
                // a token cancelled just as the delay completes.
                if (token.IsCancellationRequested)
                {
                    return;
                }                
                // The observer check takes the same lock as Subscribe and Publish, so it sees a
                // consistent count even while observers are joining.
                lock (observers)
                {
                    if (!observers.Any())
                    {
                        // With no observers no request is sent and LoggingStatus keeps its last
                        // value, so it can go stale until someone subscribes.
                        continue;
                    }
                }

                try
                {
                    var reply = await dataClient.GetLoggingStatusAsync(new ArchiveGrpc.GenericRequest());
                    LoggingStatus = reply.FromDto();
                    Publish(LoggingStatus);

                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Error monitoring remote archive: " + ex.Message);
                }
            }
        }



        /// <summary>
        /// The only call that takes a cancellation token. A cancelled gRPC call raises RpcException
        /// with status Cancelled, so cancellation reaches the caller as "remote service not
        /// available". Non-success replies throw with the server's message instead of returning an
        /// empty list.
        /// </summary>
        public async Task<List<DataSourceDetailedStatus>> GetDetailedLoggingStatus(CancellationToken cancellationToken)
        {
            try
            {
                var reply = await dataClient.GetDetailedLoggingStatusAsync(new ArchiveGrpc.GenericRequest(), cancellationToken: cancellationToken);
                if(reply.Status.Status == ArchiveGrpc.Status.Success)
                {
                    return reply.LoggingInfo.DataSources.Select(s => s.FromDto()).ToList();
                }
                else
                {
                    throw new Exception("Command failed: " + reply.Status.Message);
                }
            }
            catch (RpcException e)
            {
                Trace.WriteLine("Cannot connect to RPC: " + e.Message);

                // The RpcException is replaced rather than wrapped, so its status code survives
                // only in the trace line above; the same translation is repeated in every remote
                // call of both services.
                throw new Exception("remote service not available");
            }
            catch (TimeoutException)
            {

                throw new Exception("Command timed out");
            }            
        }

        /// <summary>
        /// Empty as written, so MonitorStatus proceeds straight to its first delay.
        /// </summary>
        public async Task Init()
        {
        }


        /// <summary>
        /// A non-success status yields a default DataArchiveConfig rather than an error, so callers
        /// cannot tell a refused request from a genuinely default configuration.
        /// </summary>
        public async Task<DataArchiveConfig> GetConfig()
        {

            try
            {
                var reply = await dataClient.GetConfigAsync(new ArchiveGrpc.GenericRequest());
                if (reply.Status.Status == ArchiveGrpc.Status.Success)
                {
                    return reply.Dto.FromDto();
                }
                else
                {
                    return new DataArchiveConfig();
                }
            }
            catch (RpcException e)
            {
                Trace.WriteLine("Cannot connect to RPC: " + e.Message);

                throw new Exception("remote service not available");
            }
            catch (TimeoutException)
            {

                throw new Exception("Command timed out");
            }            
        }

        /// <summary>
        /// Returns the sources flat, each with an empty Children list and its ParentId set; pass
        /// the result to Hierarchize to obtain the tree. A non-success reply falls through to the
        /// empty list at the end.
        /// </summary>
        public async Task<List<RemoteDataSource>> GetAvailableDataSources()
        {

            try
            {
                var reply = await dataClient.GetAvailableDataSourcesAsync(new ArchiveGrpc.GenericRequest());
                if (reply.Status.Status == ArchiveGrpc.Status.Success)
                {
                    return reply.DataSources.Select(s => new RemoteDataSource(new Guid(s.Id), s.Name, s.Description, new Guid(s.ParentId), new List<RemoteDataSource>())).ToList();
                }
            }
            catch (RpcException e)
            {
                Trace.WriteLine("Cannot connect to RPC: " + e.Message);

                throw new Exception("remote service not available");
            }
            catch (TimeoutException)
            {

                throw new Exception("Command timed out");
            }

            return new List<RemoteDataSource>();
        }
      
        /// <summary>
        /// Sends the caller's config as the start request; false means the server answered with a
        /// non-success status, while transport problems throw.
        /// </summary>
        public async Task<bool> StartAsync(DataArchiveConfig local)
        {
            try
            {
                var reply = await dataClient.StartAsync(local.ToDto());
                if (reply.Status.Status == ArchiveGrpc.Status.Success)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (RpcException e)
            {
                Trace.WriteLine("Cannot connect to RPC: " + e.Message);

                throw new Exception("remote service not available");
            }
            catch (TimeoutException)
            {

                throw new Exception("Command timed out");
            }
        }
        public async Task<bool> StopAsync()
        {
            try
            {
                var reply = await  dataClient.StopAsync(new ArchiveGrpc.GenericRequest());
                // This reply carries the status value directly, unlike the nested Status.Status
                // read by the other calls.
                if (reply.Status == ArchiveGrpc.Status.Success)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (RpcException e)
            {
                Trace.WriteLine("Cannot connect to RPC: " + e.Message);

                throw new Exception("remote service not available");
            }
            catch (TimeoutException)
            {

                throw new Exception("Command timed out");
            }
        }

        /// <summary>
        /// Ignores the reply entirely, so only transport errors are reported; a server-side refusal
        /// goes unnoticed.
        /// </summary>
        public async Task SetConfigAsync(DataArchiveConfig config)
        {
            try
            {
                await dataClient.SetConfigAsync(config.ToDto());
            }
            catch (RpcException e)
            {
                Trace.WriteLine("Cannot connect to RPC: " + e.Message);

                throw new Exception("remote service not available");
            }
            catch (TimeoutException)
            {

                throw new Exception("Command timed out");
            }
        }

        /// <summary>
        /// Shared between the polling loop, Subscribe and Publish, and the list itself is the lock
        /// object for all three.
        /// </summary>
        List<IObserver<LoggingStatus>> observers = new List<IObserver<LoggingStatus>>();
       
        /// <summary>
        /// Adding an observer already present returns null instead of a second subscription, so
        /// callers must handle a null result. Otherwise the returned UnSubscriber receives this
        /// same list and the observer.
        /// </summary>
        public IDisposable Subscribe(IObserver<LoggingStatus> observer)
        {
            lock (observers)
            {
                if (!observers.Contains(observer))
                {
                    observers.Add(observer);
                    return new UnSubscriber<LoggingStatus>(observers, observer);
                }
            }
            return null;
        }

        /// <summary>
        /// OnNext runs while the lock is held, so a slow observer delays both the polling loop and
        /// any concurrent Subscribe.
        /// </summary>
        public void Publish(LoggingStatus isActive)
        {
            lock (observers)
            {
                foreach (var o in observers)
                {
                    o.OnNext(isActive);
                }
            }
        }

        /// <summary>
        /// Cancelling stops the polling loop at its next delay; the GrpcRemoteClient is not
        /// disposed here, as it was passed in by the constructor's caller.
        /// </summary>
        public void Dispose()
        {
            // Cancel monitoring task and dispose of resources
            cancellationTokenSource?.Cancel();
            cancellationTokenSource?.Dispose();
            
            
        }
    }

    /// <summary>
    /// A remote archive database with the time range of its data; Sessions may be null when filled
    /// from a reply that leaves it unset.
    /// </summary>
    public class RemoteDatabase
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public ArchiveDatabaseState State { get; set; }

        public DateTime MaxTime { get; set; }
        public DateTime MinTime { get; set; }

        public string DatabaseName { get; set; }

        public List<RemoteSession> Sessions { get; set; }
    }



    /// <summary>
    /// One logging session inside a database, tied to it by DatabaseId.
    /// </summary>
    public class RemoteSession
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int DatabaseId { get; set; }

        public DateTime FirstWriteTime { get; set; }
        public DateTime LastWriteTime { get; set; }
        public string Description { get; set; }
    }

   


    /// <summary>
    /// Read-only queries against the archive's stored data, addressed by database id and session id
    /// as returned by GetDatabases and GetSessions; it holds no state besides the shared client.
    /// </summary>
    class RemoteDataQueryService
    {
        private GrpcRemoteClient client;
        private IAppConfiguration appConfig;

        public RemoteDataQueryService(
                GrpcRemoteClient client,
                IAppConfiguration appConfig)
        {
            this.appConfig = appConfig;
            this.client = client;
        }
        private RemoteDataQuery.RemoteDataQueryClient queryClient => client.DataQueryClient;

        public async Task Init()
        {
        }


        public async Task<List<RemoteDatabase>> GetDatabases()
        {

            try
            {
                var reply = await queryClient.GetDatabasesAsync(new QueryGrpc.GenericRequest());
                if (reply.Status.Status == QueryGrpc.Status.Success)
                {
                    return reply.Databases.Select(s => s.FromDto()).ToList();
                }
                else
                {
                    return new List<RemoteDatabase>();
                }
            }
            catch (RpcException e)
            {
                Trace.WriteLine("Cannot connect to RPC: " + e.Message);

                throw new Exception("remote service not available");
            }
            catch (TimeoutException)
            {

                throw new Exception("Command timed out");
            }
        }

        /// <summary>
        /// Any non-success status gives an empty list, which looks the same as a database without
        /// sessions.
        /// </summary>
        public async Task<List<RemoteSession>> GetSessions(int databaseId)
        {
            try
            {
                var reply = await queryClient.GetSessionsAsync(new IdRequest()
                {
                    Id = databaseId
                });
                if (reply.Status.Status == QueryGrpc.Status.Success)
                {
                    return reply.Sessions.Select(s => s.FromDto()).ToList();
                }
                else
                {
                    return new List<RemoteSession>();
                }
            }
            catch (RpcException e)
            {
                Trace.WriteLine("Cannot connect to RPC: " + e.Message);
                throw new Exception("remote service not available");
            }
            catch (TimeoutException)
            {
                throw new Exception("Command timed out");
            }
        }

        public async Task<List<QueryDataSource>> GetDataSources(int databaseId, int sessionId)
        {
            try
            {
                var r = new DataSourcesRequest { DatabaseId = databaseId, SessionId = sessionId };

                var reply = await queryClient.GetDataSourcesAsync(r);
                if (reply.Status.Status == QueryGrpc.Status.Success)
                {
                    return reply.DataSources.Select(s => s.FromDto()).ToList();
                }
                else
                {
                    return new List<QueryDataSource>();
                }
            }
            catch (RpcException e)
            {
                Trace.WriteLine("Cannot connect to RPC: " + e.Message);

                throw new Exception("remote service not available");
            }
            catch (TimeoutException)
            {

                throw new Exception("Command timed out");
            }
        }


        /// <summary>
        /// Groups observations by the requested sources. Example: sources with ids 3 and 7, reply
        /// holding observations for 7 only → {3: [], 7: [its observations in reply order]}.
        /// Duplicate ids in dataSources make ToDictionary throw; an observation whose id was not
        /// requested makes the li lookup throw, and neither error is translated.
        /// </summary>
        public async Task<Dictionary<QueryDataSource, List<Observation> >> QueryData(int databaseId, int sessionId, params QueryDataSource[] dataSources)
        {
            try
            {
                var r = new SessionDataRequest { DatabaseId = databaseId, SessionId = sessionId };
                r.DataSourceId.AddRange(dataSources.Select(s => s.Id));
             
                var reply = await queryClient.GetSessionDataAsync(r);
                if (reply.Status.Status == QueryGrpc.Status.Success)
                {
                    // Two maps: li finds the QueryDataSource object for an id in the reply, and
                    // di, keyed by those objects, starts every requested source with an empty
                    // list.
                    var li = dataSources.ToDictionary(s => s.Id, s => s);
                    var di = dataSources.ToDictionary(s => s, x=> new List<Observation>());

                    // Scans the reply once per distinct source id, so the work grows with sources
                    // times observations.
                    foreach (int dataSourceId in reply.Data.Observations.Select(s=> s.DataSourceId).Distinct())
                    {                       
                        di[li[dataSourceId]]
                            .AddRange(reply.Data.Observations.Where(s=> s.DataSourceId == dataSourceId).Select(s => s.FromDto()));
                    }                    
                    return di;
                }
                else
                {
                    // Unlike the success path, this dictionary has no entries at all, not empty
                    // lists for each source.
                    return new Dictionary<QueryDataSource, List< Observation >>();
                }
            }
            catch (RpcException e)
            {
                Trace.WriteLine("Cannot connect to RPC: " + e.Message);
                throw new Exception("remote service not available");
            }
            catch (TimeoutException)
            {
                throw new Exception("Command timed out");
            }


        }

    }

    /// <summary>
    /// A data source node; Children is copied into a new list at construction.
    /// </summary>
    class RemoteDataSource
    {
        public RemoteDataSource(Guid id, string name, string description, Guid parentId,
            IEnumerable<RemoteDataSource> children)
        {
            Id = id;
            Name = name;
            Description = description;
            ParentId = parentId;
            Children = children.ToList();
        }

        public Guid Id { set; get; }
        public string Name { set; get; }
        public string Description { set; get; }
        public Guid ParentId { set; get; }
        public List<RemoteDataSource> Children { set; get; }
    }

    static class RemoteDataSourceHelpers
    {
        /// <summary>
        /// Groups all elements by ParentId and, starting at topMostKey, rebuilds each node with its
        /// children fetched recursively; the lambda is declared null first so it can refer to
        /// itself. Example: A(parent K), B(parent A), C(parent K) with key K → A[B], C. Copies are
        /// new objects, and a missing key yields an empty sequence.
        /// </summary>
        public static IEnumerable< RemoteDataSource> Hierarchize(this IEnumerable<RemoteDataSource> elements, Guid topMostKey)
        {
            var families = elements.ToLookup(s => s.ParentId);
            Func<Guid, IEnumerable<RemoteDataSource>> childrenFetcher = null;
            childrenFetcher = parentId => families[parentId].Select(x => new RemoteDataSource(x.Id, x.Name, x.Description, x.ParentId, childrenFetcher(x.Id)));
            // The top level is a lazy Select, so enumerating the result again builds a fresh copy
            // of the whole tree; each node's subtree is built eagerly by the ToList in its
            // constructor.
            return childrenFetcher(topMostKey);
        }
    }
}
