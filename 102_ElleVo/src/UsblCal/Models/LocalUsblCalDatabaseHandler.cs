/*
 * Persists a USBL calibration configuration and its edited observations into an on-demand archive
 * database chosen by id. The persistence handler opens a new DataArchiveContext per call, writes
 * or updates the calibration row, then passes the context and that row's Id to the static sync
 * helpers. Those helpers reconcile beacon references, reference systems, stations and sessions
 * against the in-memory config. Each helper pairs database rows with config items through a full
 * outer join, adds, removes or updates per pair, and saves before it returns. Stations must be
 * synced before sessions, because session lookup relies on station Ids written back into the
 * config.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Interfaces;
using ElleVo.DataArchive.Models;
using ElleVo.UsblCal.DataAbstractionLayer;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Documents;

namespace ElleVo.UsblCal.Models
{
    /// <summary>
    /// Extension helpers on DataArchiveContext. Each one loads the child rows of one calibration or
    /// station, diffs them against the config and commits with its own SaveChangesAsync.
    /// </summary>
    internal static class UsblCalDatabaseHelper
    {
        /// <summary>
        /// Pairs rows and config items by Id. A config item with no matching row is inserted with
        /// calId as its parent, a row with no config item is deleted, and a matched pair is updated
        /// in place. An update that throws is traced and skipped, so the remaining pairs still
        /// sync.
        /// </summary>
        public static async Task SyncBeaconReferences(this DataArchiveContext context, UsblCalProcessingConfig config, int calId)
        {
            var foundReferences = await context.CalBeaconReferences.Where(s => s.UsblCalibrationId == calId).ToListAsync();
            var diff = foundReferences.FullOuterJoin(config.BeaconReferences, (i, o) => i.Id == o.Id);
            foreach ((var dbRef, var conf) in diff.ToList())
            {
                if (dbRef == null)
                {
                    context.CalBeaconReferences.Add(conf.ToDb(calId));
                }
                else if (conf == null)
                {
                    context.CalBeaconReferences.Remove(dbRef);
                }
                else
                {
                    try
                    {
                        dbRef.UpdateDb(conf);
                    }
                    catch
                    {
                        Trace.WriteLine("Error updating the beacon reference");
                    }
                }
            }
            // Commits this helper's inserts, deletes and updates together; a failure here
            // propagates to the caller.
            await context.SaveChangesAsync();
        }

        /// <summary>
        /// Same add/remove/update reconciliation as SyncBeaconReferences, applied to the reference
        /// systems of calibration calId.
        /// </summary>
        public static async Task SyncReferenceSystems(this DataArchiveContext context, UsblCalProcessingConfig config, int calId)
        {
            var foundReferences = await context.UsblCalReferenceSystems.Where(s => s.UsblCalibrationId == calId).ToListAsync();
            var diff = foundReferences.FullOuterJoin(config.ReferenceSystems, (i, o) => i.Id == o.Id);
            foreach ((var dbRef, var conf) in diff.ToList())
            {
                if (dbRef == null)
                {
                    context.UsblCalReferenceSystems.Add(conf.ToDb(calId));
                }
                else if (conf == null)
                {
                    context.UsblCalReferenceSystems.Remove(dbRef);
                }
                else
                {
                    try
                    {
                        dbRef.UpdateDb(conf);
                    }
                    catch
                    {
                        Trace.WriteLine("Error updating the beacon reference");
                    }
                }
            }
            await context.SaveChangesAsync();
        }

        /// <summary>
        /// Runs in two phases. Config stations with Id 0 are inserted and saved first so the
        /// database assigns their keys, which are then copied back into the config objects. The
        /// remaining stations with positive Ids are joined against rows loaded before the insert.
        /// Example: with config Ids {0, 3} and rows {3, 4}, the Id-0 station is inserted and gets
        /// its new key, 3 is updated, and row 4 is kept with only a trace line.
        /// </summary>
        public static async Task SyncStations(this DataArchiveContext context, UsblCalProcessingConfig config, int calId)
        {
            // Loaded before any insert, so the stations added below never appear in the join.
            var foundReferences = await context.CalStations.Where(s => s.UsblCalibrationId == calId).ToListAsync();
            var dbRefs = new Dictionary<StationDataConfig, CalStation>();
            foreach (var conf in config.StationDataConfigList.Where(s => s.Id == 0))
            {
                var res = conf.ToDb(calId);
                var newDbStation = context.CalStations.Add(res);
                // Keeps the tracked entity for each config object so its generated Id can be
                // copied back after the save.
                dbRefs.Add(conf, newDbStation);
            }
            await context.SaveChangesAsync();
            // Writes the generated keys into the config. SyncCalSessions filters sessions by
            // config.Id, so without this step new stations would sync their sessions under Id 0.
            foreach (var x in dbRefs.ToArray()) { x.Key.Id = x.Value.Id; }
            // The ContainsKey test excludes stations inserted above; after the copy-back their Ids
            // are positive and they would otherwise be joined and inserted a second time.
            var diff = foundReferences.FullOuterJoin(config.StationDataConfigList.Where(s => s.Id > 0 && !dbRefs.ContainsKey(s)), (i, o) => i.Id == o.Id);
            foreach ((var dbRef, var conf) in diff.ToList())
            {
                if (dbRef == null)
                {
                    context.CalStations.Add(conf.ToDb(calId));
                }
                else if (conf == null)
                {
                    // Rows missing from the config are not deleted here; the station stays in the
                    // database.
                    Trace.WriteLine("Remove cal station");
                }
                else
                {
                    try
                    {
                        dbRef.UpdateDb(conf);
                    }
                    catch
                    {
                        Trace.WriteLine("Error updating the beacon reference");
                    }
                }
            }
            await context.SaveChangesAsync();
        }

        /// <summary>
        /// Reconciles the session links of one station, matching rows on SessionId against the
        /// config's integer session ids. A config id with no row is added through ToSessionIdDb, a
        /// row with no config id is removed, and a match is updated.
        /// </summary>
        public static async Task SyncCalSessions(this DataArchiveContext context, StationDataConfig config)
        {
            // config.Id must already be the stored station key, which is why this runs after
            // SyncStations.
            var foundReferences = await context.CalSessions.Where(s => s.CalStationId == config.Id).ToListAsync();
            var diff = foundReferences.FullOuterJoin(config.SessionId, (i, o) => i.SessionId == o);
            foreach ((var dbRef, var sessId) in diff.ToList())
            {
                if (dbRef == null)
                {
                    context.CalSessions.Add(config.ToSessionIdDb(sessId));
                }
                else if (sessId == 0)
                {
                    // An unmatched row is paired with sessId 0, so a session id of 0 counts as
                    // absent from the config. Example: rows {5, 7} and config {7, 9} give 9 added,
                    // 5 removed and 7 updated.
                    context.CalSessions.Remove(dbRef);
                }
                else
                {
                    try
                    {
                        dbRef.UpdateDb(config, sessId);
                    }
                    catch
                    {
                        Trace.WriteLine("Error updating the calibration sessions");
                    }
                }
            }
            await context.SaveChangesAsync();
        }
    }

    /// <summary>
    /// Implements IUsblCalPersistenceHandler against one on-demand database, identified by
    /// DatabaseId and resolved through the database service on every call.
    /// </summary>
    public class LocalUsblCalPersistenceHandler : IUsblCalPersistenceHandler
    {
        public int DatabaseId { get; }
        private IOnDemandDatabaseService databaseService;

        /// <summary>
        /// Stores per-observation overrides by matching each epoch to an existing modification row
        /// by DbId = UsblObsId. An unmatched epoch creates a new UsblObsEx with sigmas in metres,
        /// Rejected as the inverse of IsUsed, and the current UTC time. A matched row is
        /// overwritten with the same values. Server rows with no matching epoch are left untouched.
        /// Any exception, including a missing service, is traced and swallowed, so the caller gets
        /// no failure signal.
        /// </summary>
        public async Task SaveEpochChangesAsync(List<UsblEpoch> changedItems)
        {
            try
            {
                if (databaseService == null)
                {
                    throw new Exception("Cannot have a null context");
                }
                var dbInfo = await databaseService.GetOnDemandDatabaseAsync(DatabaseId);
                using (var context = DataArchiveContext.Create(databaseService.ConnectionProvider, dbInfo.DatabaseName))
                {
                    // Only modification rows for the changed observation ids are fetched, which
                    // limits the join to the items being saved.
                    var serverRef = await context.GetUsblModifiedObservations(changedItems.Select(s => s.DbId).ToList());
                    var diff = changedItems.FullOuterJoin(serverRef, (a, b) => a.DbId == b.UsblObsId);
                    foreach ((var a, var b) in diff)
                    {
                        if (b == null)
                        {
                            var mod = new UsblObsEx
                            {
                                UsblObsId = a.DbId,
                                SigmaX = a.SigmaObservedX.Metres,
                                SigmaY = a.SigmaObservedY.Metres,
                                SigmaZ = a.SigmaObservedZ.Metres,
                                Rejected = !a.IsUsed,
                                LastModified = TimeController.UtcNow
                            };
                            context.ModifiedUsblObsevations.Add(mod);
                        }
                        else if (a != null)
                        {
                            b.UsblObsId = a.DbId;
                            b.SigmaX = a.SigmaObservedX.Metres;
                            b.SigmaY = a.SigmaObservedY.Metres;
                            b.SigmaZ = a.SigmaObservedZ.Metres;
                            b.Rejected = !a.IsUsed;
                            b.LastModified = TimeController.UtcNow;
                        }
                    }

                    await context.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Failed to save USBL Cal epoch changes: " + ex.Message);
            }
        }

        /// <summary>
        /// Same upsert as the UsblEpoch overload, but values are copied directly from UsblObsEx
        /// items that are already built, with no conversion from epochs.
        /// </summary>
        public async Task SaveEpochChangesAsync(List<UsblObsEx> changedItems)
        {
            try
            {
                if (databaseService == null)
                {
                    throw new Exception("Cannot have a null context");
                }
                var dbInfo = await databaseService.GetOnDemandDatabaseAsync(DatabaseId);
                using (var context = DataArchiveContext.Create(databaseService.ConnectionProvider, dbInfo.DatabaseName))
                {
                    var serverRef = await context.GetUsblModifiedObservations(changedItems.Select(s => s.UsblObsId).ToList());
                    var diff = changedItems.FullOuterJoin(serverRef, (a, b) => a.UsblObsId == b.UsblObsId);
                    foreach ((var a, var b) in diff)
                    {
                        if (b == null)
                        {
                            var mod = new UsblObsEx
                            {
                                UsblObsId = a.UsblObsId,
                                SigmaX = a.SigmaX,
                                SigmaY = a.SigmaY,
                                SigmaZ = a.SigmaZ,
                                Rejected = a.Rejected,
                                LastModified = TimeController.UtcNow
                            };
                            context.ModifiedUsblObsevations.Add(mod);
                        }
                        else if (a != null)
                        {
                            b.UsblObsId = a.UsblObsId;
                            b.SigmaX = a.SigmaX;
                            b.SigmaY = a.SigmaY;
                            b.SigmaZ = a.SigmaZ;
                            b.Rejected = a.Rejected;
                            b.LastModified = TimeController.UtcNow;
                        }
                    }

                    await context.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Failed to save USBL Cal epoch changes: " + ex.Message);
            }
        }

        /// <summary>
        /// A null service is accepted here; the save methods detect it later and log it instead of
        /// throwing.
        /// </summary>
        public LocalUsblCalPersistenceHandler(IOnDemandDatabaseService dataService, int databaseId)
        {
            databaseService = dataService;
            DatabaseId = databaseId;
        }

        /// <summary>
        /// Save the configuration in the database that has been loaded.
        /// </summary>
        /// <returns></returns>
        public async Task SaveChangesAsync(UsblCalProcessingConfig config)
        {
            try
            {
                if (databaseService == null)
                {
                    throw new Exception("Cannot have a null context");
                }
                // Set before the calibration row is built or updated, so the stored row can carry
                // the new time.
                config.ModifiedTime = TimeController.UtcNow;
                var dbInfo = await databaseService.GetOnDemandDatabaseAsync(DatabaseId);
                using (var context = DataArchiveContext.Create(databaseService.ConnectionProvider, dbInfo.DatabaseName))
                {
                    // The first calibration row in the database is taken as the one to update;
                    // when none exists, the config creates it.
                    var dbLookup = await context.UsblCalibrations.FirstOrDefaultAsync();
                    if (dbLookup == null)
                    {
                        dbLookup = config.ToDb();
                        context.UsblCalibrations.Add(dbLookup);
                        // Saved at once so the new row has its generated Id before any children
                        // are linked to it.
                        await context.SaveChangesAsync();
                    }
                    else
                    {
                        dbLookup.UpdateDb(config);
                    }
                    // Order matters: each child sync uses dbLookup.Id, and SyncStations writes
                    // station keys back into the config before the session loop reads them.
                    await context.SyncBeaconReferences(config, dbLookup.Id);
                    await context.SyncReferenceSystems(config, dbLookup.Id);
                    await context.SyncStations(config, dbLookup.Id);
                    foreach (var station in config.StationDataConfigList)
                    {
                        await context.SyncCalSessions(station);
                    }
                    // Each helper has already saved its own work; this final save commits anything
                    // still pending on the context.
                    await context.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                // Because each sync saves separately, a failure partway through leaves the changes
                // of the earlier helpers committed.
                Trace.WriteLine($"Failed to save Usbl Cal {config.Name}: {ex.Message}");
            }
        }

        /// <summary>
        /// Inserts the given stations under calibrationId and returns them converted back from the
        /// saved entities, so the results carry database-generated Ids. Unlike the save methods,
        /// nothing is caught here, so a null service or a failed save propagates to the caller.
        /// </summary>
        public async Task<List<StationDataConfig>> CreateStationsAsync(int calibrationId, IEnumerable<StationDataConfig> items)
        {
            var dbInfo = await databaseService.GetOnDemandDatabaseAsync(DatabaseId);
            var results = new List<CalStation>();
            using (var context = DataArchiveContext.Create(databaseService.ConnectionProvider, dbInfo.DatabaseName))
            {
                foreach (var item in items)
                {
                    var newitem = item.ToDb(calibrationId);
                    // DbSet.Add returns the same tracked entity, so the list holds the objects
                    // whose keys SaveChangesAsync fills in.
                    results.Add(context.CalStations.Add(newitem));
                }
                await context.SaveChangesAsync();
            }

            return results.Select(s => s.FromDb()).ToList();
        }

        /// <summary>
        /// Same insert-and-return pattern as CreateStationsAsync, applied to beacon references.
        /// </summary>
        public async Task<List<BeaconReferenceConfig>> CreateBeaconsAsync(int calibrationId, IEnumerable<BeaconReferenceConfig> items)
        {
            var dbInfo = await databaseService.GetOnDemandDatabaseAsync(DatabaseId);
            var results = new List<CalBeaconReference>();
            using (var context = DataArchiveContext.Create(databaseService.ConnectionProvider, dbInfo.DatabaseName))
            {
                foreach (var item in items)
                {
                    var newitem = item.ToDb(calibrationId);
                    results.Add(context.CalBeaconReferences.Add(newitem));
                }
                await context.SaveChangesAsync();
            }

            return results.Select(s => s.FromDb()).ToList();
        }
    }
}
