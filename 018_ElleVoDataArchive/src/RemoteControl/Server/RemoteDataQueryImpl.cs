/*
 * Answers remote gRPC queries over the archive databases: it lists the databases with their
 * sessions, lists the sessions of one database, lists the data sources of a session, and returns
 * recorded observations. Each call gets the current list of archive databases from the archive
 * database manager and finds the requested one by Id. It then opens a DataArchiveContext for that
 * database's name through the connection provider, loads the rows into memory and maps them to
 * protobuf DTOs. GetObservationsAsync picks the observation table from a data source's type id,
 * and GetSessionData calls it once for each data source. Failures never reach the client as gRPC
 * faults: each call catches every exception and returns a reply whose Status is Error and whose
 * message holds the exception text.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Interfaces;
using ElleVo.DatabaseConnection.Models;
using ElleVo.RemoteControl.GrpcDataQuery;
using ElleVo.Configuration.License;
using ElleVo.DataArchive.Models;
using ElleVo.NavViewCore.Protobuf.Observations;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Status = ElleVo.RemoteControl.GrpcDataQuery.Status;
using DataSource = ElleVo.DataArchive.DataModels.DataSource;

namespace ElleVo.DataArchive.RemoteControl.Server
{
    /// <summary>
    /// Each override serves one RPC of the generated RemoteDataQuery service. Calls share only the
    /// readonly fields set in the constructor, and each call creates and disposes its own
    /// DataArchiveContext.
    /// </summary>
    class RemoteDataQueryImpl : RemoteDataQuery.RemoteDataQueryBase
    {
        private readonly IArchiveDatabaseService archiveDatabaseService;
        /// <summary>
        /// Passed with a database name to DataArchiveContext.Create, so that each call opens a
        /// context on the archive database it asked for.
        /// </summary>
        private readonly IConnectionProvider connectionProvider;
        private readonly IAppFeatures appFeatures;
        /// <summary>
        /// Every RPC lists the archive databases through this manager.
        /// </summary>
        private readonly ArchiveDatabaseManager archiveDatabaseManager;

        public RemoteDataQueryImpl(IArchiveDatabaseService databaseService, IConnectionProvider connectionProvider, IAppFeatures appFEatures)
        {
            archiveDatabaseService = databaseService;
            appFeatures = appFEatures;
            this.connectionProvider = connectionProvider;
            // The constructor reads databaseService.DatabaseManager at once, so a null
            // databaseService fails here rather than on the first call. This instance keeps the
            // manager it got at that point.
            archiveDatabaseManager = databaseService.DatabaseManager;
        }

        /// <summary>
        /// The request is not read. For every archive database the method opens a context, loads
        /// all of its sessions and adds one DatabaseInfoDto that carries them. The work grows with
        /// the number of databases, because each database costs one context and one query.
        /// </summary>
        public override async Task<GetDatabasesReply> GetDatabases(GenericRequest request, ServerCallContext context)
        {
            try
            {
                // The reply carries Success from the start, but it is returned only if every
                // database is read. Any exception jumps to the catch, which builds a new reply, so
                // databases gathered before the failure are dropped.
                var reply = new GetDatabasesReply
                {
                    Status = new StatusReply { Status = Status.Success, Message = "Success" },
                  
                };
               
                // Each entry supplies the Id reported to the client and the DatabaseName used to
                // open its context.
                var databases =  await archiveDatabaseManager.GetArchiveDatabasesAsync();
                var dto = new List<DatabaseInfoDto>();

                foreach (var archiveDatabase in databases)
                {
                    var sessionInfos = new List<SessionInfoDto>();
                    // The using block disposes this context before the next database is opened, so
                    // only one archive connection is held at a time.
                    using (var archiveContext = DataArchiveContext.Create(connectionProvider, archiveDatabase.DatabaseName))
                    {
                        // Loads the whole Sessions table with no filter or paging. An empty table
                        // still yields a database entry with an empty session list.
                        var Sessions = await archiveContext.Sessions.ToListAsync();

                        foreach (var session in Sessions)
                        {
                            // DatabaseId comes from the archive database record, not from the
                            // session row, so each session is tagged with the database it was read
                            // from.
                            sessionInfos.Add(new SessionInfoDto
                            {
                                DatabaseId = archiveDatabase.Id,

                                Id = session.Id,
                                FirstWriteTime = session.UtcStartTime.ToTimestamp(),
                                LastWriteTime = session.UtcEndTime.ToTimestamp(),
                                Name = session.Name,
                                Description = session.Description
                            });
                        }

                        // A database is added only after all of its sessions are read. A failed
                        // session query for one database therefore fails the whole reply.
                        dto.Add(archiveDatabase.ToDto(sessionInfos));
                    }
                }

                reply.Databases.AddRange(dto);
                return reply;
            }
            catch (Exception ex)
            {
                // The call completes normally at the gRPC level, so the client must check Status
                // rather than expect an RpcException. This reply has no Databases.
                return new GetDatabasesReply
                {
                    Status = new StatusReply { Status = Status.Error, Message = "Error getting config: " + ex.Message }
                };
            }
        }

        /// <summary>
        /// request.Id is an archive database Id. The method returns every session stored in that
        /// database.
        /// </summary>
        public override async Task<SessionsReply> GetSessions(IdRequest request, ServerCallContext context)
        {
            try
            {
                var databases = await archiveDatabaseManager.GetArchiveDatabasesAsync();
                // SingleOrDefault gives null when no database matches. It throws
                // InvalidOperationException when two databases share the Id, and the catch turns
                // that into an error reply.
                var database = databases.SingleOrDefault(s => s.Id == request.Id);
                // An unknown Id is reported as an error that names the Id, before any context is
                // opened.
                if (database == null)
                {
                    return new SessionsReply
                    {
                        Status = new StatusReply { Status = Status.Error, Message = $"Database with Id {request.Id} not found" }
                    };
                }

                var sessionInfos = new List<SessionInfoDto>();

                using (var archiveContext = DataArchiveContext.Create(connectionProvider, database.DatabaseName))
                {
                    // Reads all sessions of the database, as GetDatabases does for each database.
                    var Sessions = await archiveContext.Sessions.ToListAsync();

                    foreach (var session in Sessions)
                    {
                        sessionInfos.Add(new SessionInfoDto
                        {
                            DatabaseId = request.Id,
                            Id = session.Id,
                            FirstWriteTime = session.UtcStartTime.ToTimestamp(),
                            LastWriteTime = session.UtcEndTime.ToTimestamp(),
                            Name = session.Name,
                            Description = session.Description
                        });
                    }
                }

                // Built after the context is disposed. DatabaseId echoes the request so the client
                // can match the reply to its query.
                var reply = new SessionsReply
                {
                    Status = new StatusReply { Status = Status.Success, Message = "Success" },
                    DatabaseId = request.Id
                };

                reply.Sessions.AddRange(sessionInfos);
                return reply;
            }
            catch (Exception ex)
            {
                // The error reply leaves DatabaseId and Sessions unset.
                return new SessionsReply
                {
                    Status = new StatusReply { Status = Status.Error, Message = "Error getting sessions: " + ex.Message }
                };
            }
        }

        /// <summary>
        /// Lists the data sources of one session in one archive database. The database lookup
        /// follows the same rules as GetSessions.
        /// </summary>
        public override async Task<DataSourcesReply> GetDataSources(DataSourcesRequest request, ServerCallContext context)
        {
            try
            {
                var databases = await archiveDatabaseManager.GetArchiveDatabasesAsync();
                var database = databases.SingleOrDefault(s => s.Id == request.DatabaseId);
                if (database == null)
                {
                    return new DataSourcesReply
                    {
                        Status = new StatusReply { Status = Status.Error, Message = $"Database with Id {request.DatabaseId} not found" }
                    };
                }

                var dataSourceInfos = new List<DataSourceInfo>();

                using (var archiveContext = DataArchiveContext.Create(connectionProvider, database.DatabaseName))
                {
                    // The SessionId filter runs in the database. A session id that has no data
                    // sources, or that does not exist, still gives a Success reply with an empty
                    // list.
                    var dataSources = await archiveContext.DataSources.Where(s=>s.SessionId == request.SessionId).ToListAsync();

                    foreach (var dataSource in dataSources)
                    {
                        dataSourceInfos.Add(new DataSourceInfo
                        {
                            Id = dataSource.Id,
                            Name = dataSource.Name,
                            FullName = dataSource.FullName,
                            DataType = dataSource.GetType().AssemblyQualifiedName,
                            DbObservationType = dataSource.ObservationTypeId,
                            ParentId = dataSource.ParentId
                        });
                    }
                }

                var reply = new DataSourcesReply
                {
                    Status = new StatusReply { Status = Status.Success, Message = "Success" },
                };

                reply.DataSources.AddRange(dataSourceInfos);
                return reply;
            }
            catch (Exception ex)
            {
                // The error reply carries no data sources.
                return new DataSourcesReply
                {
                    Status = new StatusReply { Status = Status.Error, Message = "Error getting sessions: " + ex.Message }
                };
            }
        }

        /// <summary>
        /// Loads every observation of one data source from the table that matches its observation
        /// type. Each row is wrapped in an ObservationDto that fills the field of that type and
        /// copies DataSourceId. The rows are read during the await. The Select that follows is
        /// deferred and runs when the caller enumerates the result, which GetSessionData does at
        /// once through AddRange while the context is still open.
        /// </summary>
        private static async Task<IEnumerable<ObservationDto>> GetObservationsAsync(DataArchiveContext context,
            DataSource ds)
        {
            // ObservationTypeId is nullable, so .Value throws InvalidOperationException for a
            // source with no type id. The enum cast does no range check, so a number with no case
            // reaches default. For example, a source whose type id maps to HeadingObs reads the
            // HeadingObs rows whose DataSourceId equals ds.Id.
            switch ((DbObservationType)ds.ObservationTypeId.Value)
            {
                case DbObservationType.Geographic2DObs:
                    // Every case follows the same steps. The Where runs as SQL, ToListAsync
                    // materializes the rows, and only then does Select call ToObs().ToDto() in
                    // memory, because Entity Framework cannot translate such method calls into
                    // SQL.
                    return (await context.Geographic2DObs.Where(s => s.DataSourceId == ds.Id).ToListAsync())
                        .Select(s => new ObservationDto
                        {
                            Geographic2DObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.ElevationObs:
                    return (await context.ElevationObs.Where(s => s.DataSourceId == ds.Id).ToListAsync())
                        .Select(s => new ObservationDto
                        {
                            ElevationObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.HeadingObs:
                    return (await context.HeadingObs.Where(s => s.DataSourceId == ds.Id).ToListAsync())
                        .Select(s => new ObservationDto
                        {
                            HeadingObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.PitchRollObs:
                    return (await context.PitchRollObs.Where(s => s.DataSourceId == ds.Id).ToListAsync())
                        .Select(s => new ObservationDto
                        {
                            PitchRollObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.VelocityHorizontalObs:
                    return (await context.VelocityHorizontalObs.Where(s => s.DataSourceId == ds.Id).ToListAsync())
                        .Select(s => new ObservationDto
                        {
                            VelocityHorizontalObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.VelocityVerticalObs:
                    return (await context.VelocityVerticalObs.Where(s => s.DataSourceId == ds.Id).ToListAsync())
                        .Select(s => new ObservationDto
                        {
                            VelocityVerticalObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.SurgeSwayObs:
                    return (await context.SurgeSwayObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(s =>
                        new ObservationDto
                        {
                            SurgeSwayObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.HeaveObs:
                    return (await context.HeaveObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(s =>
                        new ObservationDto
                        {
                            HeaveObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.ForceObs:
                    return (await context.ForceObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(s =>
                        new ObservationDto
                        {
                            ForceObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.OnePpsObs:
                    return (await context.OnePpsObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(s =>
                        new ObservationDto
                        {
                            OnePpsObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.DistanceObs:
                    return (await context.DistanceObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(s =>
                        new ObservationDto
                        {
                            DistanceObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.AngleObs:
                    return (await context.AngleObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(s =>
                        new ObservationDto
                        {
                            AngleObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.PressureObs:
                    return (await context.PressureObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(s =>
                        new ObservationDto
                        {
                            PressureObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.YawObs:
                    return (await context.YawObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(s =>
                        new ObservationDto
                        {
                            YawObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.TemperatureObs:
                    return (await context.TemperatureObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(s =>
                        new ObservationDto
                        {
                            TemperatureObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.IntegerObs:
                    return (await context.IntegerObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(s =>
                        new ObservationDto
                        {
                            IntegerObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.DoubleObs:
                    return (await context.DoubleObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(s =>
                        new ObservationDto
                        {
                            DoubleObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.UsblObs:
                    return (await context.UsblObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(s =>
                        new ObservationDto
                        {
                            UsblObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.TotalStationObs:
                    return (await context.TotalStationObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(s =>
                        new ObservationDto
                        {
                            TotalStationObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.SpeedObs:
                    return (await context.SpeedObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(s =>
                        new ObservationDto
                        {
                            SpeedObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.ConductivityObs:
                    return (await context.ConductivityObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(s =>
                        new ObservationDto
                        {
                            ConductivityObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.RelativePositionObs:
                    return (await context.RelativePositionObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(
                        s => new ObservationDto
                        {
                            RelativePositionObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.TorqueObs:
                    return (await context.TorqueObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(s =>
                        new ObservationDto
                        {
                            TorqueObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.BooleanObs:
                    return (await context.BooleanObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(s =>
                        new ObservationDto
                        {
                            BooleanObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.LinearVelocityObs:
                    return (await context.LinearVelocityObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(
                        s => new ObservationDto
                        {
                            LinearVelocityObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.LinearAccelerationObs:
                    return (await context.LinearAccelerationObs.Where(s => s.DataSourceId == ds.Id).ToListAsync())
                        .Select(s => new ObservationDto
                        {
                            LinearAccelerationObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.AngularVelocityObs:
                    return (await context.AngularVelocityObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(
                        s => new ObservationDto
                        {
                            AngularVelocityObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.AngularAccelerationObs:
                    return (await context.AngularAccelerationObs.Where(s => s.DataSourceId == ds.Id).ToListAsync())
                        .Select(s => new ObservationDto
                        {
                            AngularAccelerationObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.LeverArmObs:
                    return (await context.LeverArmObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(s =>
                        new ObservationDto
                        {
                            LeverArmObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.DensityObs:
                    return (await context.DensityObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(s =>
                        new ObservationDto
                        {
                            DensityObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.StringObs:
                    return (await context.StringObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(s =>
                        new ObservationDto
                        {
                            StringObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.TimeSpanObs:
                    return (await context.TimeSpanObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(s =>
                        new ObservationDto
                        {
                            TimeSpanObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                case DbObservationType.DistanceAngleObs:
                    return (await context.DistanceAngleObs.Where(s => s.DataSourceId == ds.Id).ToListAsync()).Select(s =>
                        new ObservationDto
                        {
                            DistanceAngleObs = s.ToObs().ToDto(),
                            DataSourceId = s.DataSourceId
                        });

                // Any DbObservationType value without a case throws here. Inside GetSessionData
                // the exception fails the whole request, even if the other sources were read
                // without trouble.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Gathers observations from one archive database into a single SessionData reply. It reads
        /// either the data sources listed in the request or all data sources of request.SessionId.
        /// </summary>
        public override async Task<SessionDataReply> GetSessionData(SessionDataRequest request, ServerCallContext context)
        {
            try
            {
                var databases = await archiveDatabaseManager.GetArchiveDatabasesAsync();
                // Same lookup as the other calls: no match gives an error reply, and duplicate Ids
                // throw into the catch.
                var database = databases.SingleOrDefault(s => s.Id == request.DatabaseId);
                if (database == null)
                {
                    return new SessionDataReply
                    {
                        Status = new StatusReply { Status = Status.Error, Message = $"Database with Id {request.DatabaseId} not found" }
                    };
                }

                // Collects the observations of all sources in one list, grouped by source in the
                // order they are read. Nothing removes duplicates, so an id listed twice in the
                // request returns its observations twice.
                var observations = new List<ObservationDto>();
                using (var archiveContext = DataArchiveContext.Create(connectionProvider, database.DatabaseName))
                {
                    // With data source ids given, only those sources are read, in the order
                    // requested. With none given, every data source of request.SessionId is read.
                    if(request.DataSourceId.Any())
                    {
                        foreach (var dataSourceId in request.DataSourceId)
                        {
                            // The source is looked up by Id alone and is not checked against
                            // request.SessionId, so a source from another session in the same
                            // database is also read.
                            var ds = await archiveContext.DataSources.FirstOrDefaultAsync(s=>s.Id == dataSourceId);
                            if (ds != null)
                            {
                                // Sources are awaited one at a time, which keeps this single
                                // context from running concurrent queries; an Entity Framework 6
                                // DbContext does not support those.
                                observations.AddRange(await GetObservationsAsync(archiveContext, ds));
                            }
                            else
                            {
                                // An unknown Id is only written to the trace. The reply still
                                // reports Success and gives no sign that the Id was skipped.
                                System.Diagnostics.Trace.WriteLine("Requested invalid datasource Id");
                            }
                        }
                        
                    }
                    else
                    {
                        // This branch reads every data source of request.SessionId in the archive
                        // database.
                        var dataSources = await archiveContext.DataSources.Where(s => s.SessionId == request.SessionId).ToListAsync();

                        // Each source is read in turn. A source with a missing or unsupported type
                        // id fails the whole call.
                        foreach (var ds in dataSources)
                        {
                            observations.AddRange(await GetObservationsAsync(archiveContext, ds));
                        }

                    }
                }

                // Built after the context is disposed. SessionId echoes the request even when the
                // listed data source ids belong to other sessions.
                var reply = new SessionDataReply
                {
                   
                    Status = new StatusReply {Status = Status.Success, Message = "Success"},
                    Data = new SessionData
                    {
                        SessionId = request.SessionId,
                    }
                };
                // The whole result goes into one reply message, not a stream, so the message grows
                // with every observation read.
                reply.Data.Observations.AddRange(observations);

                return reply;
            }
            catch (Exception ex)
            {
                // The error reply has no Data, so the client gets neither a SessionId nor any
                // observations.
                return new SessionDataReply
                {
                    Status = new StatusReply { Status = Status.Error, Message = "Error getting data: " + ex.Message }
                };
            }
        }
    }
}
