/*
 * A contract for a Redis-backed cache that exposes connection members (IsConnected, GetDatabase,
 * GetSubscriber) together with the project and station identities. It builds project-scoped or
 * station-scoped names from parts, lists the active stations with a change event and an async
 * query, and gives a ReadPreference as Redis command flags.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using StackExchange.Redis;

namespace ElleVo.NetworkService.Models
{
    public interface IRepositoryCache : IDisposable
    {
        // From ConnectionMultiplexer
        bool IsConnected { get; }

        IDatabase GetDatabase(int db = -1, object asyncState = null);
        ISubscriber GetSubscriber(object asyncState = null);

        string ProjectId { get; }
        string StationId { get; }

        string GetProjectNamespace(params string[] values);
        string GetStationNamespace(params string[] values);

        IList<StationInfo> ActiveStations { get; }

        StationInfo ThisStation { get; }

        event EventHandler<EventArgs> ActiveStationsChanged;

        Task<IList<StationInfo>> GetActiveStationInfosAsync();

        CommandFlags ReadPreference { get; }

        void ValidateLicense();
    }
}
