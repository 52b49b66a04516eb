using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using ElleVo.NetworkService.Models;
using StackExchange.Redis;

namespace ElleVo.Ais.Models;

/// <summary>
/// Reads the AIS targets that a publisher (<see cref="AisDataPublisher"/>) keeps in the repository
/// cache and hands them to the AIS service. Positions are read on a timer; a vessel's static data
/// is read when the vessel is new or the static hash sent with its position differs from the one
/// held. With range restriction on and a position source, only the vessels within the maximum
/// range of the own-ship position are read, nearest first and at most the maximum number of
/// targets; until a valid position is known nothing is read.
/// </summary>
internal class AisDataSubscriber : IDisposable
{
    private readonly IAisService service;
    private readonly IRepositoryCache repositoryCache;
    private readonly bool restrictRange;
    private readonly uint maxTargets;
    private readonly Length maxRange;
    private readonly ObservationObserver<Geographic2DObservation> positionObserver;
    private readonly CancellationTokenSource cancellationTokenSource;

    private Geographic2D latestWgs84;
    private IReprojector reprojector;

    public AisDataSubscriber(IAisService aisService, IRepositoryCache repositoryCache, bool restrictRange, uint maxTargets, Length maxRange, Geographic2DDataSource positionSource)
    {
        service = aisService;
        this.repositoryCache = repositoryCache;
        this.restrictRange = restrictRange;
        this.maxTargets = maxTargets;
        this.maxRange = maxRange;
        latestWgs84 = Geographic2D.Invalid;

        if (restrictRange && positionSource != null)
        {
            positionObserver = new ObservationObserver<Geographic2DObservation>(positionSource, OnNewPosition);
        }

        cancellationTokenSource = new CancellationTokenSource();
        // Same period as the publisher's writes of positions.
        Task.Run(() => DynamicPeriodicAsync(TimeSpan.FromSeconds(3), cancellationTokenSource.Token))
            .ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    Trace.WriteLine($"Error in AIS subscriber task:{t.Exception}");
                }
            });
    }

    private void OnNewPosition(object sender, Geographic2DObservation observation)
    {
        if (!observation.Geographic2D.IsValid)
        {
            return;
        }

        if (observation.CrsCode == GeodeticConstants.WGS84Geo2DCrsCode)
        {
            latestWgs84 = observation.Geographic2D;
        }
        else if (observation.CrsCode == Geodesy.Instance.Working.Geog2DCrsCode)
        {
            latestWgs84 = Geodesy.Instance.WGS84.FromWorking(observation.Geographic2D);
        }
        else
        {
            // As the publisher: the reprojector is rebuilt only when the source CRS changes.
            if (reprojector == null || reprojector.SourceCrsId != observation.CrsCode)
            {
                var horizontalCrs = Geodesy.Instance.AllAvailableHorizontalCrs.FirstOrDefault(s => s.CrsCode == observation.CrsCode);
                if (horizontalCrs != null)
                {
                    reprojector = ReprojectorFactory.CreateFromCrs(horizontalCrs, Geodesy.Instance.WGS84, Geodesy.Instance);
                }
            }

            if (reprojector == null)
            {
                Trace.WriteLine($"Missing CRS for {observation.CrsCode}");
                return;
            }

            latestWgs84 = (Geographic2D)reprojector.Reproject(observation.Geographic2D);
        }
    }

    /// <summary>
    /// Reads the positions once and applies them to the service.
    /// </summary>
    public async Task UpdateAsync()
    {
        var db = repositoryCache?.GetDatabase();
        if (db == null)
        {
            return;
        }

        RedisValue[] values;
        if (positionObserver != null)
        {
            var position = latestWgs84;
            if (!position.IsValid)
            {
                return;
            }

            var nearest = await db.GeoRadiusAsync(AisDataPublisher.GetGeoNamespace(),
                position.Lon.DecimalDegrees, position.Lat.DecimalDegrees,
                maxRange.Metres, GeoUnit.Meters,
                maxTargets >= int.MaxValue ? -1 : (int)maxTargets, Order.Ascending,
                GeoRadiusOptions.None, repositoryCache.ReadPreference);
            if (nearest.Length == 0)
            {
                return;
            }

            values = await db.HashGetAsync(AisDataPublisher.GetDynamicNamespace(), nearest.Select(i => i.Member).ToArray(), repositoryCache.ReadPreference);
        }
        else
        {
            var entries = await db.HashGetAllAsync(AisDataPublisher.GetDynamicNamespace(), repositoryCache.ReadPreference);
            values = entries.Select(i => i.Value).ToArray();
        }

        var staticNeeded = new List<RedisValue>();
        foreach (var value in values.Where(i => i.HasValue))
        {
            var message = value.DynamicFromRedis();
            if (service.AddOrUpdateFromSubscriber(message))
            {
                staticNeeded.Add(message.Mmsi);
            }
        }

        if (staticNeeded.Count == 0)
        {
            return;
        }

        var statics = await db.HashGetAsync(AisDataPublisher.GetStaticNamespace(), staticNeeded.ToArray(), repositoryCache.ReadPreference);
        foreach (var value in statics.Where(i => i.HasValue))
        {
            service.AddOrUpdate(value.StaticFromRedis());
        }
    }

    /// <summary>
    /// Runs every interval until cancelled, with the publisher's back-off: after a failure the
    /// interval doubles while below 30 s.
    /// </summary>
    public async Task DynamicPeriodicAsync(TimeSpan interval, CancellationToken cancellationToken)
    {
        while (true)
        {
            try
            {
                await Task.Delay(interval, cancellationToken);
                await UpdateAsync();
            }
            catch (TaskCanceledException)
            {
                break;
            }
            catch (Exception e)
            {
                Trace.WriteLine($"AIS subscriber: {e.Message}");
                if (interval < TimeSpan.FromSeconds(30))
                {
                    interval = TimeSpan.FromSeconds(interval.TotalSeconds * 2);
                }
            }
        }
    }

    public void Dispose()
    {
        positionObserver?.Dispose();
        cancellationTokenSource.Cancel();
    }
}
