using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using ElleVo.NavViewCore.Tides;

namespace ElleVo.Surface.Tides.Models
{
    /// <summary>
    /// Data Access layer for a Tide Store
    /// 
    /// Per
    /// https://github.com/PacktPublishing/MVVM-Patterns-Revisited-by-Implementing-Enterprise-Application/blob/master/Chapter04/34108_04_05.cs
    /// </summary>
    public interface ITideDataService : IDisposable
    {
        /// <summary>
        /// Save Changes to the data store
        /// </summary>
        void SaveChanges();
        /// <summary>
        /// Get a Tide Station.  
        /// Note: Don't use this to save the File, as it doesn't have any tidal records,
        /// see GetLoadedTideStation
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        TideStation GetTideStation(Guid id);
        /// <summary>
        /// Get the Tide Station Asynchronously.  Same Warning as above.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<TideStation> GetTideStationAsync(Guid id);
        /// <summary>
        /// Get a Tide Station.  
        /// Note: Don't use this to save the File, as it doesn't have any tidal records,
        /// see GetLoadedTideStation
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        TideStation GetTideStation(int id);
        /// <summary>
        /// Get a Tide Station and load the tidal records
        /// </summary>
        /// <param name="id">Primary Key for the TideStation (TideStationID)</param>
        TideStation GetLoadedTideStation(int id);
        /// <summary>
        /// Get a tide station.
        /// 
        /// Note this is just the meta-data, no tide records.  If you want to Save this, 
        /// you need to use the methods for adding tide records  
        /// </summary>
        /// <param name="id">Primary key for the tide station</param>
        /// <returns> Tide Station or Null if not found</returns>
        Task<TideStation> GetTideStationAsync(int id);
        /// <summary>
        /// Get a tide station.  Note this will Load all of the tide records for the tide station
        /// </summary>
        /// <param name="id">Primary key for the tide station</param>
        /// <returns>Tide Station or Null if not found</returns>
        Task<TideStation> GetLoadedTideStationAsync(int id);
        /// <summary>
        /// Get all the tide stations.
        /// 
        /// Note this does not load the tide records
        /// </summary>
        /// <returns></returns>
        List<TideStation> GetTideStations();

        /// <summary>
        /// Get all of the tide stations and all of the associated records
        /// </summary>
        List<TideStation> GetLoadedTideStations();
        /// <summary>
        /// Get all of the tide stations.  This does not load any tide records
        /// </summary>
        /// <returns></returns>
        Task<List<TideStation>> GetTideStationsAsync();
        /// <summary>
        /// Get all of the tide stations and the associate tidal records
        /// </summary>
        Task<List<TideStation>> GetLoadedTideStationsAsync();
        /// <summary>
        /// Add the tide station to the database.  Does not autosave, call SaveChanges or SaveTideStation if 
        /// you want the save to happen
        /// </summary>
        /// <param name="station">the tide station to create in the database</param>
        void AddTideStation(TideStation station);
        /// <summary>
        /// Asynchronously add a tide station to the database.  Does not autosave, call SaveChanges or SaveTideStation if 
        /// you want the save to happen
        /// </summary>
        /// <param name="station">the tide station to create in the database</param>
        Task AddTideStationAsync(TideStation station);
        /// <summary>
        /// Remove a tide station from the data store, and save the changes
        /// </summary>
        /// <param name="id">TideStationID (primary key) of the station to remove</param>
        void RemoveTideStation(int id);
        /// <summary>
        /// Removes the station found by its Guid rather than its TideStationID.
        /// </summary>
        void RemoveTideStation(Guid id);
        /// <summary>
        /// Returns the removed station, so a caller can still use it or report on it after the
        /// removal.
        /// </summary>
        TideStation RemoveTideStationWithRecords(int id);
        /// <summary>
        /// Async form of RemoveTideStationWithRecords; the removed station is the task result.
        /// </summary>
        Task<TideStation> RemoveTideStationWithRecordsAsync(int id);
        /// <summary>
        /// Save changes to a Tide Station and Save the Data store
        /// </summary>
        /// <param name="item"></param>
        void SaveTideStation(TideStation item);
        /// <summary>
        /// Asynchronously Save changes to a Tide Station and Save the Data store
        /// </summary>
        /// <param name="item"></param>
        Task SaveTideStationAsync(TideStation item);
        /// <summary>
        /// Add or Update records for the specified tide station, return a tuple of the number of records
        /// added and updated in the database.
        /// 
        /// Assumes that the records will be unique.
        /// </summary>
        /// <param name="tideStationId">Primary key (TideStationID) for the tide station</param>
        /// <param name="items">List of unique TideRecords</param>
        /// <returns>Tuple of (added, updated)</returns>
        Tuple<int,int> AddOrUpdateTideRecords(int tideStationId, IEnumerable<TideRecord> items);
        /// <summary>
        /// Execute AddOrUpdateTideRecords in another thread
        /// </summary>
        /// <param name="tideStationId"></param>
        /// <param name="items"></param>
        /// <returns></returns>
        Task<Tuple<int,int>> AddOrUpdateTideRecordsAsync(int tideStationId, IEnumerable<TideRecord> items);
        /// <summary>
        /// Remove a list of tide records from the data store.
        /// 
        /// Note this should be a unique list.  
        /// </summary>
        /// <param name="tideStationId">Primary key of the station (TideStationID)</param>
        /// <param name="items">List of items to remove</param>
        /// <returns>Number of items removed</returns>
        int RemoveTideRecords(int tideStationId, IList<TideRecord> items);
        /// <summary>
        /// Remove a list of tide records from the data store in another thread.
        /// 
        /// Note this should be a unique list.  There is an assumption that these will be unique
        /// </summary>
        /// <param name="tideStationId">Primary key of the station (TideStationID)</param>
        /// <param name="items">List of items to remove</param>
        /// <returns>Number of items removed</returns>
        Task<int> RemoveTideRecordsAsync(int tideStationId, IList<TideRecord> items);
        /// <summary>
        /// Get the list of tide records for the station between a start and end time.
        /// </summary>
        /// <param name="tideStationId">Primary Key (TideStationID) for the tidal station</param>
        /// <param name="startTime">Start Time in UTC</param>
        /// <param name="endTime">End Time in UTC</param>
        /// <returns>Lists of tide records</returns>
        List<TideRecord> GetTideRecords(int tideStationId, DateTime startTime, DateTime endTime);
        /// <summary>
        /// Get the list of tide records for the station between a start and end time in another thread.
        /// </summary>
        /// <param name="tideStationId">Primary Key (TideStationID) for the tidal station</param>
        /// <param name="startTime">Start Time in UTC</param>
        /// <param name="endTime">End Time in UTC</param>
        /// <returns>Lists of tide records</returns>
        Task<List<TideRecord>> GetTideRecordsAsync(int tideStationId, DateTime startTime, DateTime endTime);
    }
}
