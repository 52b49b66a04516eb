/*
 * Imports survey records from three formats into a calibration database and registers them as
 * calibration stations. Each importer makes five new data source GUIDs, stores four of them with
 * names on the calibration config, and creates stations through CreateStation, which builds a
 * session and its five data sources through CreateAndAddSessionForStation. Records are split into
 * one group per station wherever two neighbouring timestamps are more than three minutes apart.
 * Each group is then turned into five observation kinds, stored against the database ids of its
 * session's data sources, and the session's start and end times are set. Everything runs through
 * dataService.Context and is saved step by step, so rows exist before later lookups by id.
 */
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Models;
using ElleVo.UsblCal.DataAbstractionLayer;
using ElleVo.UsblCal.Import;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Config = ElleVo.Common.Config;
using Geographic2DObs = ElleVo.DataArchive.DataModels.Geographic2DObs;
using Station = ElleVo.DataArchive.DataModels.Station;
using Strings = ElleVo.UsblCal.LocalizedResources.Strings;

namespace ElleVo.UsblCal.Models
{
    /// <summary>
    /// Static helpers with no state of their own; all persistence goes through the context of the
    /// IQueryableDataService passed in, and all configuration changes go to the UsblCalibration
    /// passed in.
    /// </summary>
    public static class CalDbHelpers
    {
        /// <summary>
        /// Returns null without touching the database if cancellation was already requested. Throws
        /// InvalidOperationException if any of the five ids is Guid.Empty, before anything is
        /// written. Otherwise it makes three saves: the shared navigation station (only if none
        /// exists under Config.StationName), then the session, then five DataSource rows for that
        /// session, one per observation type.
        /// </summary>
        public static async Task<Session> CreateAndAddSessionForStation(StationDataConfig station,
            IQueryableDataService dataService,
            Guid positionId,
            Guid headingId,
            Guid prId,
            Guid elevId,
            Guid usblId,
            IProgress<string> progress,
            CancellationToken cancellation)
        {
            if (cancellation.IsCancellationRequested) return null; //No point in continuing the Task if it's cancelled
            if (positionId == Guid.Empty) throw new InvalidOperationException();
            if (headingId == Guid.Empty) throw new InvalidOperationException();
            if (prId == Guid.Empty) throw new InvalidOperationException();
            if (elevId == Guid.Empty) throw new InvalidOperationException();
            if (usblId == Guid.Empty) throw new InvalidOperationException();
            // The navigation station is looked up by name and reused, so every session created
            // here hangs off the same station row.
            var navStation = await dataService.FindStationAsync(Config.StationName);
            if (navStation == null)
            {
                navStation = new Station { Name = Config.StationName };
                navStation = dataService.Context.Stations.Add(navStation);
                await dataService.Context.SaveChangesAsync(cancellation);
            }
            // The start time is set to the largest and the end time to the smallest database time,
            // an empty range; the importers overwrite both with a group's real earliest and latest
            // times.
            var session = new Session
            {
                StationId = navStation.Id,
                UtcStartTime = DatabaseMappers.MaxDbDateTime,
                UtcEndTime = DatabaseMappers.MinDbDateTime,
                Name = station.Name,
                Description = station.Description
            };
            progress.Report("Adding new session to database");
            // The session is saved before the data sources are built because each DataSource needs
            // session.Id.
            session = dataService.Context.Sessions.Add(session);
            await dataService.Context.SaveChangesAsync(cancellation);
            // Each DataSourceId holds the caller's GUID, not a database key; the importers later
            // map these GUIDs back to each row's database Id through GetDataSourcesAsync.
            var dataSources = new List<DataSource>();
            var gpsDataSource = new DataSource
            {
                SessionId = session.Id,
                DataSourceId = positionId,
                Name = Strings.PositionData,
                Description = "Imported position data",
                Reprocessed = false,
                IsRejected = false,
                Version = 1,
                ObservationTypeId = (int)DbObservationType.Geographic2DObs
            };
            dataSources.Add(gpsDataSource);
            var headingDataSource = new DataSource
            {
                SessionId = session.Id,
                DataSourceId = headingId,
                Name = Strings.HeadingData,
                Description = "Imported heading data",
                Reprocessed = false,
                IsRejected = false,
                Version = 1,
                ObservationTypeId = (int)DbObservationType.HeadingObs
            };
            dataSources.Add(headingDataSource);
            var prDataSource = new DataSource
            {
                SessionId = session.Id,
                DataSourceId = prId,
                Name = Strings.PitchRollData,
                Description = "Imported pitch/roll data",
                Reprocessed = false,
                IsRejected = false,
                Version = 1,
                ObservationTypeId = (int)DbObservationType.PitchRollObs
            };
            dataSources.Add(prDataSource);
            var elevationDataSource = new DataSource
            {
                SessionId = session.Id,
                DataSourceId = elevId,
                Name = Strings.ElevationData,
                Description = "Imported elevation data",
                Reprocessed = false,
                IsRejected = false,
                Version = 1,
                ObservationTypeId = (int)DbObservationType.ElevationObs
            };
            dataSources.Add(elevationDataSource);
            var usblDataSource = new DataSource
            {
                SessionId = session.Id,
                DataSourceId = usblId,
                Name = Strings.UsblData,
                Description = "Imported usbl data",
                Reprocessed = false,
                IsRejected = false,
                Version = 1,
                ObservationTypeId = (int)DbObservationType.UsblObs
            };
            dataSources.Add(usblDataSource);
            progress.Report("Adding new Data sources for session");
            // All five data sources are committed in one save.
            dataService.Context.DataSources.AddRange(dataSources);
            await dataService.Context.SaveChangesAsync(cancellation);
            return session;
        }

        /// <summary>
        /// Imports custom epochs. Records whose UtcTime is DateTime.MinValue count as having no
        /// time: the split loop never places them in a group, and they are filtered out again
        /// before conversion. An empty list makes First throw, after the reference system and first
        /// station have already been saved.
        /// </summary>
        public static async Task AddCustomData(List<CustomEpoch> data, CustomSettings settings, IQueryableDataService dataService,
          UsblCalibration cal,
          IProgress<string> progress,
          CancellationToken cancellationToken)
        {
            var config = cal.Config;
            var stations = new List<StationDataConfig>();
            var count = 0;
            // New GUIDs on every import. The position GUID is not stored on the config; it goes to
            // CreateStation and becomes the reference system's DataSourceId.
            var positionSystemDataSourceId = Guid.NewGuid();
            var headingSystemDataSourceId = Guid.NewGuid();
            var pitchRollSystemDataSourceId = Guid.NewGuid();
            var elevationSystemDataSourceId = Guid.NewGuid();
            var usblSystemDataSourceId = Guid.NewGuid();
            config.UsblSystemDataSourceId = usblSystemDataSourceId;
            config.ElevationSystemDataSourceId = elevationSystemDataSourceId;
            config.PitchRollSystemDataSourceId = pitchRollSystemDataSourceId;
            config.HeadingSystemDataSourceId = headingSystemDataSourceId;
            config.UsblSystemDataSourceName = Strings.ImportedUsbl;
            config.ElevationSystemDataSourceName = Strings.ImportedElevation;
            config.PitchRollSystemDataSourceName = Strings.ImportedPitchRoll;
            config.HeadingSystemDataSourceName = Strings.ImportedHeading;
            // Lever arm comes from the settings' transceiver offset.
            config.UsblLeverArm = new Common.Coordinates.Engineering3D(settings.TransceiverOffset);

            // The reference system is tied to calibration id 1 and to the position data source by
            // GUID; offsets are taken in metres.
            var calReferenceSystems = new UsblCalReferenceSystem
            {
                UsblCalibrationId = 1,
                DataSourceId = positionSystemDataSourceId,
                Name = "GPS",
                OffsetX = settings.ReferenceOffset.X.Metres, 
                OffsetY = settings.ReferenceOffset.Y.Metres, 
                OffsetZ = settings.ReferenceOffset.Z.Metres, 
            };

            calReferenceSystems = dataService.Context.UsblCalReferenceSystems.Add(calReferenceSystems);
            await dataService.Context.SaveChangesAsync(cancellationToken);
            // Saved first, then converted with FromDb and added to the config's reference systems.
            config.ReferenceSystems.Add(calReferenceSystems.FromDb());

            var station = await CreateStation(count++, config, positionSystemDataSourceId, dataService, progress, cancellationToken);
            // Gap threshold. Example: 10:00:00, 10:01:00, 10:05:00 gives a four-minute gap before
            // the third record, so it starts Station 2. A gap of exactly three minutes stays in
            // the same station.
            var difference = TimeSpan.FromMinutes(3);
            // Keyed by station config instance. currentData always refers to the list stored under
            // the latest station, so appending to it fills that station's group.
            Dictionary<StationDataConfig, List<CustomEpoch>> separateData = new Dictionary<StationDataConfig, List<CustomEpoch>>();
            var currentData = new List<CustomEpoch>();
            separateData.Add(station, currentData);
            // The first record goes into the first group unconditionally, even if its time is
            // MinValue.
            currentData.Add(data.First());
            for (var i = 1; i < data.Count; i++)
            {
                var thisEpoch = data[i].UtcTime;
                var lastEpoch = data[i - 1].UtcTime;
                // Only neighbours with real times are compared and kept. A record whose time is
                // MinValue is skipped. So is a valid record that directly follows one, because its
                // predecessor's time fails the check.
                if (thisEpoch != DateTime.MinValue && lastEpoch != DateTime.MinValue)
                {
                    if (CheckOutsideTimeLimit(thisEpoch, lastEpoch, difference))
                    {
                        station = await CreateStation(count++, config, positionSystemDataSourceId, dataService, progress, cancellationToken);
                        currentData = new List<CustomEpoch>();
                        separateData.Add(station, currentData);
                    }
                    currentData.Add(data[i]);
                }
            }
            var stationsFromData = separateData.Keys.ToList();
            config.StationDataConfigList.AddRange(stationsFromData);
            // Called only after every station from this import has been appended to the config's
            // list.
            cal.UpdateStationsFromConfig();
            //Save to database
            await dataService.Context.SaveChangesAsync(cancellationToken);
            foreach (var record in separateData)
            {
                // CreateStation puts exactly one session id in each station, so First reads that
                // session. ToDictionary maps each caller GUID to the row's database Id. A GUID
                // missing from the result makes the indexers below throw KeyNotFoundException.
                var ds = await dataService.GetDataSourcesAsync(record.Key.SessionId.First());
                var dss = ds.ToDictionary(s => s.DataSourceId, s => s.Id);
                var geoDataSourrceId = dss[positionSystemDataSourceId];
                var hdgDataSourceId = dss[headingSystemDataSourceId];
                var prDataSourceId = dss[pitchRollSystemDataSourceId];
                var elevDataSourceId = dss[elevationSystemDataSourceId];
                var usblDataSourceId = dss[usblSystemDataSourceId];
                // Lazy query that is re-run by the Select, Min and Max below. It drops the
                // unconditional first record if its time was MinValue. If the first group holds
                // only that record, Min throws on the empty sequence.
                var clean = record.Value.Where(s => s.UtcTime != DateTime.MinValue);
                // Each record becomes one set of five observations, each tagged with the database
                // id of its data source.
                var epochs = clean.Select(s => CustomEpoch.EpochFromCustom(s, geoDataSourrceId, hdgDataSourceId, prDataSourceId, elevDataSourceId, usblDataSourceId)).ToList();
                // The five observation kinds are only added here; they are committed by the save
                // at the end of this loop pass.
                dataService.Context.Geographic2DObs.AddRange(epochs.Select(s => s.Geo));
                dataService.Context.ElevationObs.AddRange(epochs.Select(s => s.Elev));
                dataService.Context.PitchRollObs.AddRange(epochs.Select(s => s.Pr));
                dataService.Context.UsblObs.AddRange(epochs.Select(s => s.Usbl));
                dataService.Context.HeadingObs.AddRange(epochs.Select(s => s.Hdg));
                // The group's real earliest and latest times replace the placeholder range set
                // when the session was created.
                var minTime = clean.Min(s => s.UtcTime);
                var maxTime = clean.Max(s => s.UtcTime);
                var sessionID = record.Key.SessionId.First();
                // Fetches the tracked session so the following save commits its new times together
                // with this group's observations.
                var session = await dataService.Context.Sessions.FindAsync(sessionID);
                session.UtcStartTime = minTime;
                session.UtcEndTime = maxTime;
                await dataService.Context.SaveChangesAsync(cancellationToken);
            }
        }

        /// <summary>
        /// Same flow as AddCustomData for HiPAP records. The lever arm comes from the TDP
        /// transducer offset, and the reference offsets come from the GPA installed offset in
        /// metres. No timestamp is filtered, so every record is grouped and stored. An empty list
        /// makes First throw after the reference system and first station are saved.
        /// </summary>
        public static async Task AddHipapData(List<HiPapData> data, GPAData gpsOffsetsData, TDPData usblOffsetsData, IQueryableDataService dataService,
            UsblCalibration cal,
            IProgress<string> progress,
            CancellationToken cancellationToken)
        {
            var config = cal.Config;
            var stations = new List<StationDataConfig>();
            var count = 0;
            var positionSystemDataSourceId = Guid.NewGuid();
            var headingSystemDataSourceId = Guid.NewGuid();
            var pitchRollSystemDataSourceId = Guid.NewGuid();
            var elevationSystemDataSourceId = Guid.NewGuid();
            var usblSystemDataSourceId = Guid.NewGuid();
            config.UsblSystemDataSourceId = usblSystemDataSourceId;
            config.ElevationSystemDataSourceId = elevationSystemDataSourceId;
            config.PitchRollSystemDataSourceId = pitchRollSystemDataSourceId;
            config.HeadingSystemDataSourceId = headingSystemDataSourceId;
            config.UsblSystemDataSourceName = Strings.ImportedUsbl;
            config.ElevationSystemDataSourceName = Strings.ImportedElevation;
            config.PitchRollSystemDataSourceName = Strings.ImportedPitchRoll;
            config.HeadingSystemDataSourceName = Strings.ImportedHeading;
            config.UsblLeverArm = new Common.Coordinates.Engineering3D(usblOffsetsData.TransducerOffset);

            var calReferenceSystems = new UsblCalReferenceSystem
            {
                UsblCalibrationId = 1,
                DataSourceId = positionSystemDataSourceId,
                Name = "GPS",
                OffsetX = gpsOffsetsData.InstalledOffset.X.Metres,
                OffsetY = gpsOffsetsData.InstalledOffset.Y.Metres, 
                OffsetZ = gpsOffsetsData.InstalledOffset.Z.Metres, 
            };
            calReferenceSystems = dataService.Context.UsblCalReferenceSystems.Add(calReferenceSystems);
            await dataService.Context.SaveChangesAsync(cancellationToken);
            config.ReferenceSystems.Add(calReferenceSystems.FromDb());
            var station = await CreateStation(count++, config, positionSystemDataSourceId, dataService, progress, cancellationToken);
            var difference = TimeSpan.FromMinutes(3);
            Dictionary<StationDataConfig, List<HiPapData>> separateData = new Dictionary<StationDataConfig, List<HiPapData>>();
            var currentData = new List<HiPapData>();
            separateData.Add(station, currentData);
            currentData.Add(data.First());
            for (var i = 1; i < data.Count; i++)
            {
                var thisEpoch = data[i].UtcTime;
                var lastEpoch = data[i - 1].UtcTime;
                // Every neighbouring pair is compared. A MinValue time next to a real one gives a
                // very large difference, so it starts a new station.
                if (CheckOutsideTimeLimit(thisEpoch, lastEpoch, difference))
                {
                    station = await CreateStation(count++, config, positionSystemDataSourceId, dataService, progress, cancellationToken);
                    currentData = new List<HiPapData>();
                    separateData.Add(station, currentData);
                }
                currentData.Add(data[i]);
            }
            var stationsFromData = separateData.Keys.ToList();
            config.StationDataConfigList.AddRange(stationsFromData);
            cal.UpdateStationsFromConfig();
            //Save to database
            await dataService.Context.SaveChangesAsync(cancellationToken);
            foreach (var record in separateData)
            {
                var ds = await dataService.GetDataSourcesAsync(record.Key.SessionId.First());
                var dss = ds.ToDictionary(s => s.DataSourceId, s => s.Id);
                var geoDataSourrceId = dss[positionSystemDataSourceId];
                var hdgDataSourceId = dss[headingSystemDataSourceId];
                var prDataSourceId = dss[pitchRollSystemDataSourceId];
                var elevDataSourceId = dss[elevationSystemDataSourceId];
                var usblDataSourceId = dss[usblSystemDataSourceId];
                // Each HiPAP record becomes one set of five observations for this group's data
                // sources.
                var epochs = record.Value.Select(s => ImportHipapData.EpochFromHiPapData(s, geoDataSourrceId, hdgDataSourceId, prDataSourceId, elevDataSourceId, usblDataSourceId)).ToList();
                dataService.Context.Geographic2DObs.AddRange(epochs.Select(s => s.Geo));
                dataService.Context.ElevationObs.AddRange(epochs.Select(s => s.Elev));
                dataService.Context.PitchRollObs.AddRange(epochs.Select(s => s.Pr));
                dataService.Context.UsblObs.AddRange(epochs.Select(s => s.Usbl));
                dataService.Context.HeadingObs.AddRange(epochs.Select(s => s.Hdg));
                // Session times span every record in the group.
                var minTime = record.Value.Min(s => s.UtcTime);
                var maxTime = record.Value.Max(s => s.UtcTime);
                var sessionID = record.Key.SessionId.First();
                var session = await dataService.Context.Sessions.FindAsync(sessionID);
                session.UtcStartTime = minTime;
                session.UtcEndTime = maxTime;
                await dataService.Context.SaveChangesAsync(cancellationToken);
            }
        }

        /// <summary>
        /// Imports 902 records, whose Time fields are Unix timestamps converted through
        /// ImportWFData. Unlike the other importers, no lever arm is set, and the reference systems
        /// are created after the stations rather than before.
        /// </summary>
        public static async Task AddData(List<WfType902Data> data,
            IQueryableDataService dataService,
            UsblCalibration cal,
            IProgress<string> progress,
            CancellationToken cancellationToken)
        {
            var config = cal.Config;
            var stations = new List<StationDataConfig>();
            var count = 0;
            var positionSystemDataSourceId = Guid.NewGuid();
            var headingSystemDataSourceId = Guid.NewGuid();
            var pitchRollSystemDataSourceId = Guid.NewGuid();
            var elevationSystemDataSourceId = Guid.NewGuid();
            var usblSystemDataSourceId = Guid.NewGuid();
            config.UsblSystemDataSourceId = usblSystemDataSourceId;
            config.ElevationSystemDataSourceId = elevationSystemDataSourceId;
            config.PitchRollSystemDataSourceId = pitchRollSystemDataSourceId;
            config.HeadingSystemDataSourceId = headingSystemDataSourceId;
            config.UsblSystemDataSourceName = Strings.ImportedUsbl;
            config.ElevationSystemDataSourceName = Strings.ImportedElevation;
            config.PitchRollSystemDataSourceName = Strings.ImportedPitchRoll;
            config.HeadingSystemDataSourceName = Strings.ImportedHeading;
            // Station 1 is created and saved before data.First, so an empty list throws only after
            // that.
            var station = await CreateStation(count++, config, positionSystemDataSourceId, dataService, progress, cancellationToken);
            var difference = TimeSpan.FromMinutes(3);
            Dictionary<StationDataConfig, List<WfType902Data>> separateData = new Dictionary<StationDataConfig, List<WfType902Data>>();
            var currentData = new List<WfType902Data>();
            separateData.Add(station, currentData);
            currentData.Add(data.First());
            for (var i = 1; i < data.Count; i++)
            {
                // Both neighbours are converted to DateTime on every pass, then compared with the
                // same three-minute rule.
                var thisEpoch = ImportWFData.ConvertFromUnixTimestamp(data[i].Time);
                var lastEpoch = ImportWFData.ConvertFromUnixTimestamp(data[i - 1].Time);
                if (CheckOutsideTimeLimit(thisEpoch, lastEpoch, difference))
                {
                    station = await CreateStation(count++, config, positionSystemDataSourceId, dataService, progress, cancellationToken);
                    currentData = new List<WfType902Data>();
                    separateData.Add(station, currentData);
                }
                currentData.Add(data[i]);
            }
            var stationsFromData = separateData.Keys.ToList();
            config.StationDataConfigList.AddRange(stationsFromData);
            cal.UpdateStationsFromConfig();
            //To get the correct names and values of systems
            var dataToProcess = data.First();
            // Starts at -1 and is incremented before the USBL check, so it stays the zero-based
            // position in Systems even across skipped entries. Example: with Systems GPS, USBL,
            // DGPS, DGPS gets index 2 and matches the LOP whose SystemNum is 2.
            var indexSys = -1;
            //Create Reference systems for database
            var calReferenceSystems = new List<UsblCalReferenceSystem>();
            foreach (var system in dataToProcess.Systems)
            {
                indexSys++;
                // Systems named exactly "USBL" are not reference systems.
                if (system.Name == "USBL") continue;
                //Extract LOP that corresponds to the system
                var lop = dataToProcess.Lops.FirstOrDefault(s => s.SystemNum == indexSys);
                // A system with no LOP of matching SystemNum gets no reference system.
                if (lop == null) continue;
                //Create the corresponding system
                var cr = new UsblCalReferenceSystem
                {
                    UsblCalibrationId = 1,
                    DataSourceId = positionSystemDataSourceId,
                    Name = lop.Address,
                    OffsetX = system.XOff,
                    OffsetY = system.YOff,
                    OffsetZ = system.ZOff
                };
                cr = dataService.Context.UsblCalReferenceSystems.Add(cr);
                calReferenceSystems.Add(cr);
            }
            // One save commits all reference systems. If none were made, the config's reference
            // list is left unchanged.
            await dataService.Context.SaveChangesAsync(cancellationToken);
            config.ReferenceSystems.AddRange(calReferenceSystems.Select(s => s.FromDb()));
            foreach (var record in separateData)
            {
                var ds = await dataService.GetDataSourcesAsync(record.Key.SessionId.First());
                var dss = ds.ToDictionary(s => s.DataSourceId, s => s.Id);
                var geoDataSourrceId = dss[positionSystemDataSourceId];
                var hdgDataSourceId = dss[headingSystemDataSourceId];
                var prDataSourceId = dss[pitchRollSystemDataSourceId];
                var elevDataSourceId = dss[elevationSystemDataSourceId];
                var usblDataSourceId = dss[usblSystemDataSourceId];
                // Each 902 record becomes one set of five observations for this group's data
                // sources.
                var epochs = record.Value.Select(s => ImportWFData.EpochObservationsFrom902(s, geoDataSourrceId, hdgDataSourceId, prDataSourceId, elevDataSourceId, usblDataSourceId)).ToList();
                dataService.Context.Geographic2DObs.AddRange(epochs.Select(s => s.Geo));
                dataService.Context.ElevationObs.AddRange(epochs.Select(s => s.Elev));
                dataService.Context.PitchRollObs.AddRange(epochs.Select(s => s.Pr));
                dataService.Context.UsblObs.AddRange(epochs.Select(s => s.Usbl));
                dataService.Context.HeadingObs.AddRange(epochs.Select(s => s.Hdg));
                // Min and Max are taken on the raw Unix times and then converted.
                var minTime = ImportWFData.ConvertFromUnixTimestamp(record.Value.Min(s => s.Time));
                var maxTime = ImportWFData.ConvertFromUnixTimestamp(record.Value.Max(s => s.Time));
                var sessionID = record.Key.SessionId.First();
                var session = await dataService.Context.Sessions.FindAsync(sessionID);
                session.UtcStartTime = minTime;
                session.UtcEndTime = maxTime;
                await dataService.Context.SaveChangesAsync(cancellationToken);
            }
        }


        /// <summary>
        /// Builds station number count + 1; for example, count 0 gives "Station 1" and the colour
        /// for index 0. It creates the session and data sources, then adds the calibration station
        /// from ToDb(1) and a CalSession linking it to the session, and saves both together. Only
        /// after that save is the database Id copied back onto the returned config.
        /// </summary>
        private static async Task<StationDataConfig> CreateStation(int count, UsblCalProcessingConfig config, Guid referenceSystemGuid,
            IQueryableDataService dataService,
            IProgress<string> progress,
            CancellationToken cancellationToken)
        {
            var station = new StationDataConfig()
            {
                Color = StationData.GetStationColor(count),
                Name = $"Station {count + 1}",
            };
            var session = await CreateAndAddSessionForStation(station, dataService, referenceSystemGuid, config.HeadingSystemDataSourceId, config.PitchRollSystemDataSourceId, config.ElevationSystemDataSourceId, config.UsblSystemDataSourceId, progress, cancellationToken);
            // The session is saved first so that session.Id is populated here. If cancellation was
            // already requested, CreateAndAddSessionForStation returns null and the import is
            // cancelled here.
            if (session == null) cancellationToken.ThrowIfCancellationRequested();
            // Each station gets exactly one session id here; the importers read it back with
            // First.
            station.SessionId.Add(session.Id);
            //Create the Cal Station
            var updatedStation = dataService.Context.CalStations.Add(station.ToDb(1));
            var caliSession = new CalSession()
            {
                CalStationId = updatedStation.Id,
                SessionId = session.Id
            };
            dataService.Context.CalSessions.Add(caliSession);
            await dataService.Context.SaveChangesAsync(cancellationToken);
            // The Id is read after the save, when the store has assigned it.
            station.Id = updatedStation.Id;
            return station;
        }

        /// <summary>
        /// Uses the absolute tick difference, so the order of the two times does not matter. The
        /// comparison is strict: with a three-minute threshold, 10:00:00 to 10:03:00 gives false
        /// and 10:00:00 to 10:03:01 gives true. DateTime subtraction ignores Kind.
        /// </summary>
        public static bool CheckOutsideTimeLimit(DateTime thisEpoch, DateTime lastEpoch, TimeSpan threshhold)
        {
            return Math.Abs((thisEpoch - lastEpoch).Ticks) > threshhold.Ticks;
        }
    }
}
