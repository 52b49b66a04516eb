/*
 * A gRPC service that exposes a data archive to remote clients. Through it they can list data
 * sources, read and change the archive config, start and stop a logging session, and read summary
 * or per-collector status. Each call except GetAvailableDataSources goes to the injected
 * IArchiveDatabaseService. GetAvailableDataSources uses the RealTimeObservationService singleton
 * instead. The handlers that catch errors report them as a StatusReply with Status.Generic and the
 * exception message, so the client gets a normal reply rather than a gRPC fault. The service's
 * IsActive flag sets the allowed order: config changes and Start are refused while it is active,
 * and Stop is refused while it is not.
 */
using ElleVo.DataArchive.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.RemoteControl.GrpcDataArchive;
using ElleVo.DataArchive.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Status = ElleVo.RemoteControl.GrpcDataArchive.Status;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.DataArchive.Models;

namespace ElleVo.DataArchive.RemoteControl.Server
{
    /// <summary>
    /// None of the async handlers here awaits anything except Start and Stop, so the rest finish
    /// before returning their task.
    /// </summary>
    internal class RemoteArchiveServerImpl : RemoteDataArchive.RemoteDataArchiveBase
    {
        /// <summary>
        /// Holds the single archive backend passed in at construction; every handler reads or
        /// drives it.
        /// </summary>
        private IArchiveDatabaseService service;

        public RemoteArchiveServerImpl(IArchiveDatabaseService service)
        {
            this.service = service;
        }
        public override async Task<AvailableDataSourcesReply> GetAvailableDataSources(GenericRequest request, ServerCallContext context)
        {
            // Select is lazy, so each source is converted to a DTO only when AddRange below
            // enumerates the sequence.
            var dataSourcesDto = RealTimeObservationService.Instance.AllDataSources.Select(s => s.ToDto());
            // The reply always carries Status.Ok. There is no try/catch here, so an exception
            // thrown while listing or converting sources reaches the gRPC runtime instead of
            // becoming a Generic status.
            var reply = new AvailableDataSourcesReply
            {
                Status = new StatusReply
                {
                    Message = "Data Sources from " + Config.ProjectName + "-" + Config.StationName,
                    Status = Status.Ok,
                },                
            };
            // Protobuf repeated fields are read-only collections, so items are added to the
            // existing list instead of assigning a new one.
            reply.DataSources.AddRange(dataSourcesDto);
            return reply;
        }

        /// <summary>
        /// Returns the backend's current config as a DTO. Any exception, such as a failed
        /// conversion, is turned into a Generic status with no Dto set.
        /// </summary>
        public override async Task<DataArchiveConfigReply> GetConfig(GenericRequest request, ServerCallContext context)
        {
            try
            {
                DataArchiveConfig config = service.ArchiveConfig;
                return new DataArchiveConfigReply
                {
                    Status = new StatusReply
                    {
                        Message = "Data Archive Config from " + Config.ProjectName + "-" + Config.StationName,
                        Status = Status.Ok,
                    },
                    Dto = config.ToDto()
                };
            }
            catch (System.Exception e)
            {
                // Leaves Dto unset, so a client must check Status before reading the config.
                return new DataArchiveConfigReply
                {
                    Status = new StatusReply
                    {
                        Status = Status.Generic,
                        Message = "Error getting config: " + e.Message,
                    }
                };
            }
        }

        public override async Task<DataArchiveConfigReply> SetConfig(DataArchiveConfigDto request, ServerCallContext context)
        {
            try
            {
                // Changing config during an active session is refused, so a running session never
                // has its config swapped underneath it.
                if (service.IsActive)
                {
                    return new DataArchiveConfigReply
                    {
                        Status = new StatusReply
                        {
                            Status = Status.Generic,
                            Message = "Logging service is active. Cannot set config",
                        }
                    };
                }
                var config = request.FromDto();
                // The reply below re-reads ArchiveConfig after this call instead of echoing the
                // request. The client therefore sees whatever the backend actually stored.
                service.UpdateConfig(config);
                return new DataArchiveConfigReply
                {
                    Status = new StatusReply
                    {
                        Status = Status.Ok,
                        Message = "Data Archive Config set on " + Config.ProjectName + "-" + Config.StationName,
                    },
                    Dto = service.ArchiveConfig.ToDto()
                };
            }
            catch (System.Exception e)
            { 
                return new DataArchiveConfigReply
                {
                    Status = new StatusReply
                    {
                        Status = Status.Generic,
                        Message = "Error getting config: " + e.Message,
                    }
                };
            }
        }

        /// <summary>
        /// Walks every tree and every item in its All collection. It keeps each item whose
        /// IsChecked is true or null, so only items explicitly set to false are left out.
        /// </summary>
        private static List<DataSource> SelectedItems(List<DataSourceTreeViewModel> DataSources)
        {
            var selectedItems = new List<DataSource>();
            foreach (var item in DataSources)
            {
                foreach (var dataSource in item.All)
                {
                    if (dataSource.IsChecked != false)
                    {
                        selectedItems.Add(dataSource.DataSource);
                    }
                }                
            }
            return selectedItems;
        }

        public override async Task<StartReply> Start(DataArchiveConfigDto request, ServerCallContext context)
        {
            try
            {
                // A second Start while a session runs is turned away here instead of reaching
                // StartDataArchiveServiceAsync.
                if (service.IsActive)
                {
                    return new StartReply
                    {
                        Status = new StatusReply
                        {
                            Status = Status.Generic,
                            Message = "Logging service is already active. Cannot " + "start",
                        }
                    };
                }
                var config = request.FromDto();
                // The config is applied before starting, so the start call runs with the requested
                // settings. If starting then throws, the new config stays in place.
                service.UpdateConfig(config);
                var startInfo = await service.StartDataArchiveServiceAsync();
                // The message says "Started" even when startInfo is null. In that case only Status
                // (Generic) shows the failure, and DatabaseName and SessionName are left as null.
                return new StartReply
                {
                    Status = new StatusReply
                    {
                        Message = "Data Archive Service Started On " + Config.ProjectName + "-" + Config.StationName,
                        Status = startInfo != null ? Status.Ok : Status.Generic
                    },
                    Config = config.ToDto(),                    
                    DatabaseName = startInfo?.DatabaseName,
                    SessionName = startInfo?.SessionName
                };
            }
            catch (System.Exception e)
            {
                return new StartReply
                {
                    Status = new StatusReply
                    {
                        Status = Status.Generic,
                        Message = "Error starting logging session: " + e.Message,
                    }
                };
            }
        }

        public override async Task<StatusReply> Stop(GenericRequest request, ServerCallContext context)
        {
            try
            {
                // Stop is only passed on to the backend while logging is active; otherwise a
                // Generic status is returned without calling the backend.
                if (!service.IsActive)
                {
                    return new StatusReply
                    {
                        Status = Status.Generic,
                        Message = "Logging service is not active. Cannot stop"
                    };
                }
                await service.StopServiceAsync(true);
                return new StatusReply
                {                
                    Message = "Data Archive Service Stopped On " + Config.ProjectName + "-" + Config.StationName,
                    Status = Status.Ok
                };
            }
            catch (System.Exception e)
            {
                return new StatusReply
                {
                    Status = Status.Generic,
                    Message = "Error stopping logging session: " + e.Message,
                };
            }
        }

        public override async Task<LoggingStatusReply> GetLoggingStatus(GenericRequest request, ServerCallContext context)
        {
            try
            {
                // LoggingStatus carries the real on/off state. The Status set further down is Ok
                // whenever the query itself succeeded, even when not logging.
                var loggingStatus =  new LoggingStatusReply
                {
                    LoggingStatus = service.IsActive,
                };
                // Each field is read through null-conditionals, so with no DataArchiveService or
                // no CurrentSession the field is given null instead of throwing.
                loggingStatus.DatabaseName = service.DataArchiveService?.CurrentSession?.DatabaseName;
                loggingStatus.SessionName = service.DataArchiveService?.CurrentSession?.SessionName;
                loggingStatus.AvailableDiskSpace = service.DataArchiveService?.AvailableDiskSpace;
                loggingStatus.LastError = service.DataArchiveService?.CurrentSession?.LastError;
                loggingStatus.DatabaseSize = service.DataArchiveService?.DatabaseSize;
                // The ?. on CurrentSession short-circuits the rest of the chain. With no session,
                // neither Session nor ToTimestamp is touched and the result is null. Session
                // itself is not null-checked once a session exists.
                loggingStatus.LastWriteTime = service.DataArchiveService?.CurrentSession?.Session.UtcEndTime.ToTimestamp();
                loggingStatus.Status = new StatusReply
                {
                    Message = service.IsActive ? "Logging Active" : "Not Logging",
                    Status = Status.Ok,
                };
                return loggingStatus;
            }
            catch (System.Exception e)
            {
                // The exception path cannot know the state, so it reports false together with an
                // "unknown" message.
                return new LoggingStatusReply
                {
                    LoggingStatus = false,
                    Status = new StatusReply
                    {
                        Message = "Error - unknown logging state: " + e.Message,
                        Status = Status.Generic,
                    },                    
                };
            }
        }

        /// <summary>
        /// Copies one collector's Accepted, Filtered and Rejected counters into a DTO, with its Id
        /// turned into a string.
        /// </summary>
        private static DataSourceDetailedStatusDto GetStatus(IObservationCollector obsCollector)
        {
            return new DataSourceDetailedStatusDto
            {
                Id = obsCollector.Id.ToString(),
                Name = obsCollector.Name,
                Accepted = obsCollector.Accepted,
                Filtered = obsCollector.Filtered,
                Rejected = obsCollector.Rejected,
            };
        }

        public override async Task<LoggingDetailedStatusReply> GetDetailedLoggingStatus(GenericRequest request, ServerCallContext context)
        {
            try
            {
                // Checks whether the backend object exists rather than IsActive, because
                // per-collector counters need the archive service instance.
                if (service.DataArchiveService == null)
                {
                    return new LoggingDetailedStatusReply
                    {
                        Status = new StatusReply
                        {
                            Message = "Cannot get detailed status - logging is not running",
                            Status = Status.Generic
                        }
                    };
                }

                var loggingStatus = new LoggingDetailedStatusReply
                {
                    LoggingInfo = new LoggingDetailedStatus()
                };
                // Adds one status entry per observation collector, in the order the service lists
                // them.
                loggingStatus.LoggingInfo.DataSources.AddRange(service.DataArchiveService.ObservationCollectors.Select(s => GetStatus(s)));
                loggingStatus.Status = new StatusReply
                {
                    Message = "Success",
                    Status = Status.Ok,
                };
                return loggingStatus;
            }
            catch (System.Exception e)
            {
                return new LoggingDetailedStatusReply
                {
                    Status = new StatusReply
                    {
                        Message = "Error - unknown logging state: " + e.Message,
                        Status = Status.Generic,
                    },
                };
            }
        }
    }
}
