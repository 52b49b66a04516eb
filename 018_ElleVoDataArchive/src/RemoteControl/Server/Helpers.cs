/*
 * Extension methods that convert between the archive's domain objects and the gRPC message types
 * used by remote control. Outgoing conversions turn GUIDs into strings, TimeSpan values into
 * protobuf Durations and DateTimes into Timestamps; incoming ones reverse those steps and build
 * the remote-control client's database and session objects. A database DTO takes its session list
 * from the caller instead of deriving it. Observation messages are routed by their oneof case to a
 * typed conversion for each kind of observation.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Models;
using ElleVo.RemoteControl.GrpcDataArchive;
using ElleVo.RemoteControl.GrpcDataQuery;
using ElleVo.DataArchive.Query.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Protobuf.Observations;
using Google.Protobuf.WellKnownTypes;
using RemoteControlDatabase = ElleVo.DataArchive.RemoteControl.Client.RemoteDatabase;
using RemoteControlSession = ElleVo.DataArchive.RemoteControl.Client.RemoteSession;
using Observation = ElleVo.NavViewCore.Observations.Observation;
using DataSource = ElleVo.NavViewCore.Observations.DataSource;
namespace ElleVo.DataArchive.RemoteControl.Server
{
    /// <summary>
    /// Being a static class of extension methods, its conversions read as instance calls such as
    /// config.ToDto() wherever this namespace is imported.
    /// </summary>
    public static class Helpers
    {
         /// <summary>
         /// Copies each scalar setting across and converts MinSampleInterval into a protobuf
         /// Duration, so the interval survives transport at sub-second precision.
         /// </summary>
         public static DataArchiveConfigDto ToDto(this DataArchiveConfig config)
        {
            var dto = new DataArchiveConfigDto
            {
                BackupLocation = config.BackupLocation,
                LoggingName = config.LoggingName,
                MaxDatabaseSize = config.MaxDatabaseSize,
                MinSampleInterval = TimeExtensions.ToDuration(config.MinSampleInterval),
                NameSession = config.NameSession,
                SessionName = config.SessionName,
                ShouldDownSampleData = config.ShouldDownSampleData,
                StartNewDb = config.StartNewDb,
            };
            // Protobuf repeated fields are read-only properties, so the ids cannot go in the
            // initializer and are appended here instead; each Guid becomes its default hyphenated
            // string form.
            dto.DataSourceIds.AddRange(config.DataSourceIds.Select(s => s.ToString()));
            return dto;
        }

        /// <summary>
        /// Inverse of the config ToDto above. MinSampleInterval must be set on the message, because
        /// an unset message field is null and calling ToTimeSpan on it throws.
        /// </summary>
        public static DataArchiveConfig FromDto(this DataArchiveConfigDto dto)
        {
            return new DataArchiveConfig
            {
                BackupLocation = dto.BackupLocation,
                LoggingName = dto.LoggingName,
                MaxDatabaseSize = dto.MaxDatabaseSize,
                MinSampleInterval = dto.MinSampleInterval.ToTimeSpan(),
                NameSession = dto.NameSession,
                SessionName = dto.SessionName,
                ShouldDownSampleData = dto.ShouldDownSampleData,
                StartNewDb = dto.StartNewDb,
                DataSourceIds = dto.DataSourceIds.Select(s => new System.Guid(s)).ToList()
            };
             
        }

        /// <summary>
        /// Flattens a data source to ids and text, so the DTO carries the parent's id rather than
        /// the parent object.
        /// </summary>
        public static DataSourceDto ToDto(this DataSource ds)
        {
            var dto = new DataSourceDto
            {
                Id = ds.Id.ToString(),
                Name = ds.Name,
                Description = ds.Description,
                ParentId = ds.Parent?.Id.ToString() ?? System.Guid.Empty.ToString()
            };
            return dto;
        }

        /// <summary>
        /// Builds the wire form of a database. Timestamp conversion expects UTC DateTimes, which is
        /// why the Utc-suffixed properties are read.
        /// </summary>
        public static DatabaseInfoDto ToDto(this DataModels.ArchiveDatabase item, List<SessionInfoDto> sessionInfos)
        {
            var dto = new DatabaseInfoDto
            {
                Id = item.Id,
                State = (int)item.State,
                MaxTime = item.MaximumTimeUtc.ToTimestamp(),
                MinTime = TimeExtensions.ToTimestamp(item.MinimumTimeUtc),
                Name = item.Name,
                DatabaseName = item.DatabaseName
            };
            // Only the caller-supplied sessionInfos are attached; the database object's own
            // sessions are not read here.
            dto.Sessions.AddRange(sessionInfos);
            
            return dto;
        }

        /// <summary>
        /// Rebuilds a client-side database from the wire form. The int state is cast back to
        /// ArchiveDatabaseState without a range check, so an unknown number yields an undefined
        /// enum value rather than an exception. Times come back as UTC DateTimes, and each session
        /// goes through the SessionInfoDto overload below into a new list.
        /// </summary>
        public static RemoteControlDatabase FromDto(this DatabaseInfoDto item)
        {
            return new RemoteControlDatabase
            {
                Id = item.Id,
                State = (ArchiveDatabaseState)item.State,
                MaxTime = item.MaxTime.ToDateTime(),
                MinTime = item.MinTime.ToDateTime(),
                Name = item.Name,
                DatabaseName = item.DatabaseName,
                Sessions = item.Sessions.Select(s => FromDto(s)).ToList()
            };
        }

        /// <summary>
        /// Maps session fields one to one. Both write times must be present in the message, since
        /// an unset Timestamp is null and ToDateTime would throw.
        /// </summary>
        public static RemoteControlSession FromDto(this SessionInfoDto item)
        {
            return new RemoteControlSession
            {
                Id = item.Id,
                Description = item.Description,
                DatabaseId = item.DatabaseId,
                FirstWriteTime = item.FirstWriteTime.ToDateTime(),
                LastWriteTime = item.LastWriteTime.ToDateTime(),
                Name = item.Name
            };
        }

        /// <summary>
        /// The child list starts empty, so every converted source is a leaf until something adds
        /// children to it.
        /// </summary>
        public static QueryDataSource FromDto(this DataSourceInfo item)
        {
            return new QueryDataSource(item.Id, item.Name, item.ParentId, (DbObservationType?)item.DbObservationType,
                new List<QueryDataSource>());
        }

        /// <summary>
        /// A protobuf oneof holds at most one payload, and DataCase reports which one, so exactly
        /// one branch reads a populated field and passes it to its type's own FromDto.
        /// </summary>
        public static Observation FromDto(this ObservationDto item)
        {
            switch (item.DataCase)
            {
                case ObservationDto.DataOneofCase.Geographic2DObs:
                    return item.Geographic2DObs.FromDto();
                case ObservationDto.DataOneofCase.ElevationObs:
                    return item.ElevationObs.FromDto();
                case ObservationDto.DataOneofCase.HeadingObs:
                    return item.HeadingObs.FromDto();
                case ObservationDto.DataOneofCase.PitchRollObs:
                    return item.PitchRollObs.FromDto();
                case ObservationDto.DataOneofCase.VelocityHorizontalObs:
                    return item.VelocityHorizontalObs.FromDto();
                case ObservationDto.DataOneofCase.VelocityVerticalObs:
                    return item.VelocityVerticalObs.FromDto();
                case ObservationDto.DataOneofCase.SurgeSwayObs:
                    return item.SurgeSwayObs.FromDto();
                case ObservationDto.DataOneofCase.HeaveObs:
                    return item.HeaveObs.FromDto();
                case ObservationDto.DataOneofCase.ForceObs:
                    return item.ForceObs.FromDto();
                case ObservationDto.DataOneofCase.OnePpsObs:
                    return item.OnePpsObs.FromDto();
                case ObservationDto.DataOneofCase.DistanceObs:
                    return item.DistanceObs.FromDto();
                case ObservationDto.DataOneofCase.AngleObs:
                    return item.AngleObs.FromDto();
                case ObservationDto.DataOneofCase.PressureObs:
                    return item.PressureObs.FromDto();
                case ObservationDto.DataOneofCase.YawObs:
                    return item.YawObs.FromDto();
                case ObservationDto.DataOneofCase.TemperatureObs:
                    return item.TemperatureObs.FromDto();
                case ObservationDto.DataOneofCase.IntegerObs:
                    return item.IntegerObs.FromDto();
                case ObservationDto.DataOneofCase.DoubleObs:
                    return item.DoubleObs.FromDto();
                case ObservationDto.DataOneofCase.UsblObs:
                    return item.UsblObs.FromDto();
                case ObservationDto.DataOneofCase.TotalStationObs:
                    return item.TotalStationObs.FromDto();
                case ObservationDto.DataOneofCase.SpeedObs:
                    return item.SpeedObs.FromDto();
                case ObservationDto.DataOneofCase.ConductivityObs:
                    return item.ConductivityObs.FromDto();
                case ObservationDto.DataOneofCase.RelativePositionObs:
                    return item.RelativePositionObs.FromDto();
                case ObservationDto.DataOneofCase.TorqueObs:
                    return item.TorqueObs.FromDto();
                case ObservationDto.DataOneofCase.BooleanObs:
                    return item.BooleanObs.FromDto();
                case ObservationDto.DataOneofCase.LinearVelocityObs:
                    return item.LinearVelocityObs.FromDto();
                case ObservationDto.DataOneofCase.LinearAccelerationObs:
                    return item.LinearAccelerationObs.FromDto();
                case ObservationDto.DataOneofCase.AngularVelocityObs:
                    return item.AngularVelocityObs.FromDto();
                case ObservationDto.DataOneofCase.AngularAccelerationObs:
                    return item.AngularAccelerationObs.FromDto();
                case ObservationDto.DataOneofCase.LeverArmObs:
                    return item.LeverArmObs.FromDto();
                case ObservationDto.DataOneofCase.DensityObs:
                    return item.DensityObs.FromDto();
                case ObservationDto.DataOneofCase.StringObs:
                    return item.StringObs.FromDto();
                case ObservationDto.DataOneofCase.TimeSpanObs:
                    return item.TimeSpanObs.FromDto();
                case ObservationDto.DataOneofCase.DistanceAngleObs:
                    return item.DistanceAngleObs.FromDto();
                // Reached for DataOneofCase.None, when no payload was set, and for any oneof case
                // that has no branch above; a new observation kind added to the message needs its
                // own case here or it throws.
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}
