/*
 * Wraps an Entity Framework TideContext to read, create, edit and delete tide stations and their
 * time-stamped tide records. Each operation comes in a blocking form and a Task-returning form
 * built on the same queries. Stations are found either by a Guid Id or by an integer
 * TideStationId, and records belong to a station through TideStationId and are matched by
 * timestamp. The batch record methods sort the incoming items, fetch only the stored records
 * inside the incoming time window, then update, add or remove against that in-memory list before
 * saving. One context is shared by every call and released by Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Data.Entity;
using ElleVo.Surface.Tides.Persistence;
using ElleVo.NavViewCore.Tides;

namespace ElleVo.Surface.Tides.Models
{
    public class TideDataService : ITideDataService, IDisposable
    {
        /// <summary>
        /// All queries and tracked entities go through this one context, so changes left pending by
        /// one method are committed by whichever SaveChanges runs next.
        /// </summary>
        private readonly TideContext context;

        public TideDataService(TideContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Commits any pending tracked changes, for example edits a caller made to entities
        /// returned by the getters.
        /// </summary>
        public void SaveChanges()
        {
            context.SaveChanges();
        }

        #region GetTideStation

        /// <summary>
        /// Looks up by the Guid Id rather than the integer key and returns null when no station
        /// matches.
        /// </summary>
        public TideStation GetTideStation(Guid id)
        {
            return context.TideStations.FirstOrDefault(t => t.Id == id);
        }

        public Task<TideStation> GetTideStationAsync(Guid id)
        {
            return context.TideStations.FirstOrDefaultAsync(t => t.Id == id);
        }

        #endregion GetTideStation

        #region GetTideStation and Records

        public TideStation GetTideStation(int id)
        {
            return context.TideStations.FirstOrDefault(t => t.TideStationId == id);
        }

        /// <summary>
        /// Returns the station with TideRecords filled by a second query on TideStationId, or null
        /// when no station has that id, in which case the record query never runs.
        /// </summary>
        public TideStation GetLoadedTideStation(int id)
        {
            var station = context.TideStations.FirstOrDefault(t => t.TideStationId == id);

            if (station == null)
            {
                return null;
            }

            // Replaces whatever TideRecords held with a fresh list of every stored record for this
            // station.
            station.TideRecords = context.TideRecords.Where(s => s.TideStationId == station.TideStationId).ToList();

            return station;
        }

        public Task<TideStation> GetTideStationAsync(int id)
        {
            return context.TideStations.FirstOrDefaultAsync(t => t.TideStationId == id);
        }

        public async Task<TideStation> GetLoadedTideStationAsync(int id)
        {
            var station = await context.TideStations.FirstOrDefaultAsync(t => t.TideStationId == id);

            if (station == null)
            {
                return null;
            }

            station.TideRecords = await context.TideRecords.Where(s => s.TideStationId == station.TideStationId).ToListAsync();

            return station;
        }

        #endregion GetTideStation and Records

        #region GetTideStations and Records

        public List<TideStation> GetTideStations()
        {
            return context.TideStations.OrderBy(i => i.TideStationId).ToList();
        }

        /// <summary>
        /// Orders stations by TideStationId and attaches each station's records with one extra
        /// query per station, so N stations cost N+1 queries.
        /// </summary>
        public List<TideStation> GetLoadedTideStations()
        {
            var stations = context.TideStations.OrderBy(i => i.TideStationId);

            // Enumerating the query runs it here, and the ToList below runs it again against the
            // same context.
            foreach (var item in stations)
            {
                item.TideRecords = context.TideRecords.Where(s => s.TideStationId == item.TideStationId).ToList();
            }

            return stations.ToList();
        }

        public Task<List<TideStation>> GetTideStationsAsync()
        {
            return context.TideStations.OrderBy(i => i.TideStationId).ToListAsync();
        }

        /// <summary>
        /// Async counterpart of GetLoadedTideStations; the station query is enumerated
        /// synchronously by the foreach, and only the record queries and the final list are
        /// awaited.
        /// </summary>
        public async Task<List<TideStation>> GetLoadedTideStationsAsync()
        {
            var stations = context.TideStations.OrderBy(i => i.TideStationId);

            foreach (var item in stations)
            {
                item.TideRecords = await context.TideRecords.Where(s => s.TideStationId == item.TideStationId).ToListAsync();
            }

            return await stations.ToListAsync();
        }

        #endregion GetTideStations and Records

        #region AddTideStation

        /// <summary>
        /// Commits at once, together with any other changes already pending in the shared context.
        /// </summary>
        public void AddTideStation(TideStation station)
        {
            context.TideStations.Add(station);
            context.SaveChanges();
        }

        public async Task AddTideStationAsync(TideStation station)
        {
            context.TideStations.Add(station);
            await context.SaveChangesAsync();
        }

        #endregion AddTideStation

        #region Remove TideStation

        /// <summary>
        /// First throws InvalidOperationException when no station has the id, so callers must pass
        /// an existing id; only the station itself is marked for deletion here.
        /// </summary>
        public void RemoveTideStation(int id)
        {
            var s = context.TideStations.First(i => i.TideStationId == id);

            context.TideStations.Remove(s);

            context.SaveChanges();
        }

        public void RemoveTideStation(Guid id)
        {
            var s = context.TideStations.First(i => i.Id == id);

            context.TideStations.Remove(s);

            context.SaveChanges();
        }

        #endregion Remove TideStation

        #region Remove Tide Station and Records

        /// <summary>
        /// Builds an unexecuted query for all records of one station, which each caller
        /// materializes itself.
        /// </summary>
        IQueryable<TideRecord> AllTideRecordsForStationQuery(int id)
        {
            return context.TideRecords.Where(i => i.TideStationId == id);
        }

        /// <summary>
        /// Loads the station and all its records, marks the records and then the station for
        /// deletion, and commits both in one SaveChanges before returning the deleted station
        /// object. Throws when no station matches.
        /// </summary>
        public TideStation RemoveTideStationWithRecords(int id)
        {
            var stationFound = context.TideStations.First(i => i.TideStationId == id);

            var list = AllTideRecordsForStationQuery(id).ToList();

            context.TideRecords.RemoveRange(list);
            context.TideStations.Remove(stationFound);

            context.SaveChanges();

            return stationFound;
        }

        public async Task<TideStation> RemoveTideStationWithRecordsAsync(int id)
        {
            var stationFound = await context.TideStations.FirstAsync(i => i.TideStationId == id);

            var list = await AllTideRecordsForStationQuery(id).ToListAsync();

            context.TideRecords.RemoveRange(list);
            context.TideStations.Remove(stationFound);

            await context.SaveChangesAsync();

            return stationFound;
        }

        #endregion Remove Tide Station and Records

        #region Save TideStation

        /// <summary>
        /// Copies only the name, description, position and the two SRID fields from item onto the
        /// stored station found by Guid Id. Other fields of item, including its records, are
        /// ignored, and the method throws when no station has item.Id.
        /// </summary>
        public void SaveTideStation(TideStation item)
        {
            var station = context.TideStations.First(i => i.Id == item.Id);

            station.Name = item.Name;
            station.Description = item.Description;
            station.Latitude = item.Latitude;
            station.Longitude = item.Longitude;
            station.HorzSRID = item.HorzSRID;
            station.VertSRID = item.VertSRID;

            context.SaveChanges();
        }

        public async Task SaveTideStationAsync(TideStation item)
        {
            var station = await context.TideStations.FirstAsync(i => i.Id == item.Id);

            station.Name = item.Name;
            station.Description = item.Description;
            station.Latitude = item.Latitude;
            station.Longitude = item.Longitude;
            station.HorzSRID = item.HorzSRID;
            station.VertSRID = item.VertSRID;

            await context.SaveChangesAsync();
        }

        #endregion Save TideStation

        #region Add or Update TideRecords

        /// <summary>
        /// Merges items into a station's records by timestamp and returns (added, updated) as Item1
        /// and Item2. Example: items at 10:00, 09:00 and 11:00 sort into a 09:00–11:00 window; if
        /// only 10:00 is stored, its TideInMeters is overwritten and the result is (2, 1).
        /// </summary>
        public Tuple<int, int> AddOrUpdateTideRecords(int tideStationId, IEnumerable<TideRecord> items)
        {
            var tideRecordsAdded = 0;
            var tideRecordsUpdated = 0;

            // Empty input returns (0, 0) without touching the database or checking that the
            // station exists.
            if (!items.Any())
            {
                return Tuple.Create(tideRecordsAdded, tideRecordsUpdated);
            }

            // Sorting a copy leaves the caller's collection in its original order.
            var sortedList = items.ToList();

            sortedList.Sort((x, y) => (x.DateTimeUtc.CompareTo(y.DateTimeUtc)));

            // After sorting, the first and last items bound the window, so one ranged query
            // fetches every stored record that could match.
            var startTimeUtc = sortedList[0].DateTimeUtc;
            var endTimeUtc = sortedList[sortedList.Count - 1].DateTimeUtc;

            var station = context.TideStations.First(i => i.TideStationId == tideStationId);

            var existingList = context.TideRecords.Where(i => i.TideStationId == tideStationId && i.DateTime >= startTimeUtc && i.DateTime <= endTimeUtc).ToList();

            foreach (var item in sortedList)
            {
                // A match needs the stored DateTime to equal the incoming DateTimeUtc exactly.
                // Added items never join existingList, so two incoming items with the same new
                // timestamp are both added.
                var source = existingList.FirstOrDefault(i => i.DateTime == item.DateTimeUtc);

                if (source != null)
                {
                    source.TideInMeters = item.TideInMeters;
                    tideRecordsUpdated++;
                }
                else
                {
                    station.TideRecords.Add(item);
                    tideRecordsAdded++;
                }

                // Commits after every item, so an exception partway through leaves the earlier
                // items saved.
                context.SaveChanges();
            }

            return Tuple.Create(tideRecordsAdded, tideRecordsUpdated);
        }

        /// <summary>
        /// Same merge as AddOrUpdateTideRecords, except that all adds and updates are committed by
        /// a single SaveChangesAsync after the loop.
        /// </summary>
        public async Task<Tuple<int, int>> AddOrUpdateTideRecordsAsync(int tideStationId, IEnumerable<TideRecord> items)
        {
            var tideRecordsAdded = 0;
            var tideRecordsUpdated = 0;

            if (!items.Any())
            {
                return Tuple.Create(tideRecordsAdded, tideRecordsUpdated);
            }

            var sortedList = items.ToList();

            sortedList.Sort((x, y) => (x.DateTimeUtc.CompareTo(y.DateTimeUtc)));

            var startTimeUtc = sortedList[0].DateTimeUtc;
            var endTimeUtc = sortedList[sortedList.Count - 1].DateTimeUtc;

            var station = await context.TideStations.FirstAsync(i => i.TideStationId == tideStationId);

            var existingList = context.TideRecords.Where(i => i.TideStationId == tideStationId && i.DateTime >= startTimeUtc && i.DateTime <= endTimeUtc).ToList();

            foreach (var item in sortedList)
            {
                var source = existingList.FirstOrDefault(i => i.DateTime == item.DateTimeUtc);

                if (source != null)
                {
                    source.TideInMeters = item.TideInMeters;
                    tideRecordsUpdated++;
                }
                else
                {
                    station.TideRecords.Add(item);
                    tideRecordsAdded++;
                }
            }

            await context.SaveChangesAsync();

            return Tuple.Create(tideRecordsAdded, tideRecordsUpdated);
        }

        #endregion Add or Update TideRecords

        #region Remove TideRecords

        /// <summary>
        /// Deletes the station's stored records whose timestamps equal those of items, using only
        /// each item's DateTimeUtc, and returns the number removed. It never checks that the
        /// station exists.
        /// </summary>
        public int RemoveTideRecords(int tideStationId, IList<TideRecord> items)
        {
            if (items.Count == 0)
            {
                return 0;
            }

            var sortedList = items.ToList();

            sortedList.Sort((x, y) => (x.DateTimeUtc.CompareTo(y.DateTimeUtc)));

            var startTimeUtc = sortedList[0].DateTimeUtc;
            var endTimeUtc = sortedList[sortedList.Count - 1].DateTimeUtc;

            int count = 0;

            var existingList = context.TideRecords.Where(i => i.TideStationId == tideStationId && i.DateTime >= startTimeUtc && i.DateTime <= endTimeUtc).ToList();

            foreach (var item in sortedList)
            {
                var source = existingList.FirstOrDefault(i => i.DateTime == item.DateTimeUtc);

                // Incoming times with no stored match are skipped and not counted; an incoming
                // timestamp listed twice matches the same stored record and is counted twice.
                if (source != null)
                {
                    context.TideRecords.Remove(source);

                    count++;
                }
            }

            // All removals are committed together in this one SaveChanges.
            context.SaveChanges();

            return count;
        }

        public async Task<int> RemoveTideRecordsAsync(int tideStationId, IList<TideRecord> items)
        {
            if (items.Count == 0)
            {
                return 0;
            }

            var sortedList = items.ToList();

            sortedList.Sort((x, y) => (x.DateTimeUtc.CompareTo(y.DateTimeUtc)));

            var startTimeUtc = sortedList[0].DateTimeUtc;
            var endTimeUtc = sortedList[sortedList.Count - 1].DateTimeUtc;

            int count = 0;

            var existingList = await context.TideRecords.Where(i => i.TideStationId == tideStationId && i.DateTime >= startTimeUtc && i.DateTime <= endTimeUtc).ToListAsync();

            foreach (var item in sortedList)
            {
                var source = existingList.FirstOrDefault(i => i.DateTime == item.DateTimeUtc);

                if (source != null)
                {
                    context.TideRecords.Remove(source);

                    count++;
                }
            }

            await context.SaveChangesAsync();

            return count;
        }

        #endregion Remove TideRecords

        #region TideRecords by TimeSpan

        /// <summary>
        /// Shared range filter for the record getters; both bounds are inclusive and are compared
        /// against the stored DateTime.
        /// </summary>
        private IQueryable<TideRecord> GetTideRecordsQuery(int tideStationId, DateTime startTimeUtc, DateTime endTimeUtc)
        {
            return context.TideRecords.Where(i => i.TideStationId == tideStationId && i.DateTime >= startTimeUtc && i.DateTime <= endTimeUtc);
        }

        public List<TideRecord> GetTideRecords(int tideStationId, DateTime startTimeUtc, DateTime endTimeUtc)
        {
            return GetTideRecordsQuery(tideStationId, startTimeUtc, endTimeUtc).ToList();
        }

        public async Task<List<TideRecord>> GetTideRecordsAsync(int tideStationId, DateTime startTimeUtc, DateTime endTimeUtc)
        {
            return await GetTideRecordsQuery(tideStationId, startTimeUtc, endTimeUtc).ToListAsync();
        }

        #endregion TideRecords by TimeSpan

        /// <summary>
        /// Disposes the injected context, so that context must not be used after this service is
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            context.Dispose();
        }
    }
}
