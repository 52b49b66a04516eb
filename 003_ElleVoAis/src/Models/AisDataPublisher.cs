/*
 * Collects AIS sentences from one data source into static and dynamic messages, filters them
 * through the AIS service, and writes them to a Redis database in batches on timers. The message
 * accumulator raises events whose handlers put accepted messages on two concurrent queues. Three
 * background loops, started in the constructor, drain those queues every 3 and 20 seconds and,
 * every 5 minutes, delete targets not heard from in 15 minutes. Dynamic data goes to a hash keyed
 * by MMSI, a geo set and a sorted set of last-seen Unix times that drives the removal. When range
 * restriction has a position source, the latest own position, converted to WGS84, is passed with
 * each dynamic message so the service can limit targets, and Dispose unhooks the events, disposes
 * the observers and cancels the loops.
 */
using System;
using ElleVo.Common.Ais;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.NetworkService.Models;
using Google.Protobuf;
using StackExchange.Redis;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.Ais.Models;

internal class AisDataPublisher : IDisposable
{
    public const string AisNamespace = "ais";
    public const string StaticDataNamespace = "static";
    public const string DynamicDataNamespace = "dynamic";
    /// <summary>
    /// The "sc" and "dc" parts appear only in the pub/sub channel names, not in the data keys built
    /// below.
    /// </summary>
    public const string StaticChannelNamespace = "sc";
    public const string DynamicChannelNamespace = "dc";
    private readonly IRepositoryCache? repositoryCache;
    private readonly MessageAccumulator messageAccumulator;
    private readonly DataSentenceObserver<AisDataSentence> observer;
    private readonly ObservationObserver<Geographic2DObservation>? positionObserver;

    private readonly CancellationTokenSource cancellationTokenSource;
    private readonly IAisService service;

    private readonly ConcurrentQueue<AisMessageStatic> staticMessages;
    private readonly ConcurrentQueue<AisMessageDynamic> dynamicMessages;
    private readonly int maxTargets;
    private readonly bool restrictTargets;

    /// <summary>
    /// Written by the position callback and read by the dynamic message handler; it stays Invalid
    /// until the first valid fix, and until then restricted dynamic messages are dropped.
    /// </summary>
    private Geographic2D latestWgs84;
    /// <summary>
    /// Cached converter from the position source's CRS to WGS84, rebuilt only when an incoming
    /// observation carries a different CRS code.
    /// </summary>
    private IReprojector? reprojector;

    /// <summary>
    /// Data keys are "ais:s" (static hash), "ais:d" (dynamic hash), "ais:geo" (geo set) and "ais:t"
    /// (timing sorted set); the overloads add the MMSI, so GetStaticHashNamespace(123) gives
    /// "ais:s:h:123".
    /// </summary>
    public static string GetStaticNamespace()
    {
        return AisNamespace + ":s";
    }

    public static string GetStaticNamespace(uint mmsi)
    {
        return $"{GetStaticNamespace()}:{mmsi}";
    }

    public static string GetStaticHashNamespace(uint mmsi)
    {
        return $"{GetStaticNamespace()}:h:{mmsi}";
    }

    public static string GetDynamicNamespace()
    {
        return AisNamespace + ":d";
    }

    public static string GetDynamicNamespace(uint mmsi)
    {
        return $"{GetDynamicNamespace()}:{mmsi}";
    }

    public static string GetGeoNamespace()
    {
        return AisNamespace + ":geo";
    }

    public static string GetDynamicTimingNamespace()
    {
        return AisNamespace + ":t";
    }

    /// <summary>
    /// With no MMSI this gives the shared channel "ais:sc"; with MMSI 123 it gives "ais:sc:123".
    /// The dynamic variant follows the same pattern with "dc".
    /// </summary>
    public static string GetAisStaticChannel(uint? mmsi = null)
    {
        return mmsi.HasValue ? $"{AisNamespace}:{StaticChannelNamespace}:{mmsi}" : AisNamespace + ":" + StaticChannelNamespace;
    }

    public static string GetAisDynamicChannel(uint? mmsi = null)
    {
        return mmsi.HasValue ? $"{AisNamespace}:{DynamicChannelNamespace}:{mmsi}" : AisNamespace + ":" + DynamicChannelNamespace;
    }

    private TimeSpan dynamicKeyExpiryTime = TimeSpan.FromMinutes(10);
    private TimeSpan staticKeyExpiryTime = TimeSpan.FromMinutes(60);
    private static readonly TimeSpan MaxAge = TimeSpan.FromMinutes(10);

    public AisDataPublisher(IAisService aisService, IRepositoryCache? repositoryCache, DataSource dataSource, bool restrictTargets, uint maxTargets, Geographic2DDataSource? positionSource)
    {
        this.repositoryCache = repositoryCache;
        service = aisService;
        staticMessages = new ConcurrentQueue<AisMessageStatic>();
        dynamicMessages = new ConcurrentQueue<AisMessageDynamic>();

        messageAccumulator = new MessageAccumulator();
        // Wire the message accumulator 
        messageAccumulator.NewStaticMessage += OnStaticMessage;
        messageAccumulator.NewDynamicMessage += OnDynamicMessage;

        cancellationTokenSource = new CancellationTokenSource();
        // The loops only drain the queues, so they can start before the observer exists; until
        // sentences arrive, each tick finds nothing to write.
        StartPeriodicTasks();

        // create bespoke ais observer for the data source
        observer = new DataSentenceObserver<AisDataSentence>(dataSource, OnNewDataSentence);
        this.maxTargets = (int)maxTargets;
        this.restrictTargets = restrictTargets;
        latestWgs84 = Geographic2D.Invalid;
        // The position observer is created only when restriction is on, the limit is below
        // uint.MaxValue and a position source exists; otherwise positionObserver stays null and
        // every dynamic message takes the unrestricted path.
        if (restrictTargets && maxTargets < uint.MaxValue && positionSource != null)
        {
            positionObserver = new ObservationObserver<Geographic2DObservation>(positionSource, OnNewPosition);
        }
    }

    private void StartPeriodicTasks()
    {
        // Start dynamic update task
        Task.Run(() => DynamicPeriodicAsync(TimeSpan.FromSeconds(3), cancellationTokenSource.Token))
            .ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    Trace.WriteLine($"Error in AIS dynamic task:{t.Exception}");
                }
            });

        // Start static update task
        Task.Run(() => StaticPeriodicAsync(TimeSpan.FromSeconds(20), cancellationTokenSource.Token))
            .ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    Trace.WriteLine($"Error in AIS static task:{t.Exception}");
                }
            });

        // Start removal task
        Task.Run(() => PeriodicRemovalAsync(TimeSpan.FromMinutes(5), cancellationTokenSource.Token))
            .ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    Trace.WriteLine($"Error in AIS removal task:{t.Exception}");
                }
            });
    }

    private void OnNewPosition(object? arg1, Geographic2DObservation arg2)
    {
        if (arg2.Geographic2D.IsValid)
        {
            if (arg2.CrsCode == 4326) // WGS84 <- NB no dependency on Geodetics
            {
                latestWgs84 = arg2.Geographic2D;
            }
            else if (arg2.CrsCode == Geodesy.Instance.Working.Geog2DCrsCode) // Working
            {
                latestWgs84 = Geodesy.Instance.WGS84.FromWorking(arg2.Geographic2D);
            }
            else
            {
                // Looking up the CRS list and building a reprojector is done only when no
                // reprojector exists or the source CRS code has changed; otherwise the cached one
                // is reused.
                if (reprojector == null || reprojector.SourceCrsId != arg2.CrsCode)
                {
                    var horizontalCrs = Geodesy.Instance.AllAvailableHorizontalCrs.FirstOrDefault(s => s.CrsCode == arg2.CrsCode);
                    if (horizontalCrs != null)
                    {
                        reprojector = ReprojectorFactory.CreateFromCrs(horizontalCrs, Geodesy.Instance.WGS84, Geodesy.Instance);
                    }
                }

                // If no reprojector could be built, the fix is ignored and the previous
                // latestWgs84 stays in use.
                if (reprojector == null)
                {
                    Trace.WriteLine($"Missing CRS for {arg2.CrsCode}");
                    return;
                }

                latestWgs84 = (Geographic2D)reprojector.Reproject(arg2.Geographic2D);
            }
        }
    }

    private void OnNewDataSentence(object? arg1, AisDataSentence arg2)
    {
        // Sentences are not published directly; the accumulator turns them into complete static or
        // dynamic messages and raises the events handled below.
        messageAccumulator.Add(arg2);
    }

    /// <summary>
    ///  accumulated new message after a timeout
    /// </summary>
    private void OnDynamicMessage(object? sender, EventArgs<AisMessageDynamic> e)
    {
        // While restricted with a position source and no valid fix has arrived yet, every dynamic
        // message is dropped. The service decides whether a target is within the maxTargets nearest.
        if (positionObserver != null && latestWgs84.IsValid)
        {
            var target = service.AddOrUpdate(e.Value, latestWgs84, maxTargets);
            if (target != null)
            {
                // The service's StaticHash is copied onto the message before queueing so the
                // stored dynamic record carries it.
                e.Value.StaticHash = target.StaticHash;
                dynamicMessages.Enqueue(e.Value);
            }
        }
        else if (positionObserver == null)
        {
            // Without a position observer there is no nearest-target limit; a null result from the
            // service still drops the message.
            var target = service.AddOrUpdate(e.Value);
            if (target != null)
            {
                e.Value.StaticHash = target.StaticHash;
                dynamicMessages.Enqueue(e.Value);
            }
        }
    }

    /// <summary>
    ///  if there is a new static message, queue it for publishing
    /// </summary>
    private void OnStaticMessage(object? sender, EventArgs<AisMessageStatic> e)
    {
        // Only messages the service accepts (non-null result) are queued for the next static
        // write.
        if (service.AddOrUpdate(e.Value) != null)
        {
            staticMessages.Enqueue(e.Value);
        }
    }

    /// <summary>
    /// Drains everything queued so far into one batch, so one Redis round of writes covers all
    /// messages since the last tick; nothing is written when the queue is empty.
    /// </summary>
    public async Task UpdateDynamicAsync()
    {
        var messages = new List<AisMessageDynamic>();
        while (!dynamicMessages.IsEmpty)
        {
            AisMessageDynamic? message = null;
            dynamicMessages.TryDequeue(out message);
            // TryDequeue can fail if another thread emptied the queue between the IsEmpty check
            // and the call, leaving message null.
            if (message != null)
            {
                messages.Add(message);
            }
        }
        if (messages.Any())
        {
            await UpdateDynamicAsync(messages);
        }
    }

    public async Task UpdateStaticAsync()
    {
        var messages = new List<AisMessageStatic>();
        while (!staticMessages.IsEmpty)
        {
            AisMessageStatic? message = null;
            staticMessages.TryDequeue(out message);
            if (message != null)
            {
                messages.Add(message);
            }
        }
        if (messages.Any())
        {
            await UpdateStaticAsync(messages);
        }
    }

    /// <summary>
    /// Write dynamic messages to the repository cache.
    /// </summary>
    public async Task UpdateDynamicAsync(IEnumerable<AisMessageDynamic> messages)
    {
        // With no cache or no database the batch is dropped, because the messages have already
        // been taken off the queue.
        var db = repositoryCache?.GetDatabase();

        if (db != null)
        {
            var geoEntries = new List<GeoEntry>();
            var geoRankEntries = new List<SortedSetEntry>();
            var hashSetEntries = new List<HashEntry>();
            foreach (var message in messages)
            {
                var redisValue = message.ToRedisValue();
                var hashSetEntry = new HashEntry(message.Mmsi, redisValue);
                hashSetEntries.Add(hashSetEntry);
                // The score is the message time in Unix seconds; the removal pass uses this score
                // to find targets older than its cutoff.
                geoRankEntries.Add(new SortedSetEntry(message.Mmsi, new DateTimeOffset(message.UtcTime).ToUnixTimeSeconds()));
                geoEntries.Add(new GeoEntry(message.Longitude,message.Latitude, message.Mmsi));
            }
            db.HashSet(GetDynamicNamespace(), hashSetEntries.ToArray(), CommandFlags.None);
            db.GeoAdd(GetGeoNamespace(), geoEntries.ToArray(), CommandFlags.FireAndForget);
            // SortedSetWhen.Always overwrites an existing score, so each MMSI keeps only its
            // latest time.
            db.SortedSetAdd(GetDynamicTimingNamespace(),geoRankEntries.ToArray(),SortedSetWhen.Always,CommandFlags.None);
        }
    }

    /// <summary>
    /// Write static messages to the repository cache.
    /// </summary>
    public async Task UpdateStaticAsync(IEnumerable<AisMessageStatic> messages)
    {
        var db = repositoryCache?.GetDatabase();

        if (db != null)
        {
            var hashSetEntries = new List<HashEntry>();
            foreach (var message in messages)
            {
                var redisValue = message.ToRedisValue();
                var hashSetEntry = new HashEntry(message.Mmsi, redisValue);
                hashSetEntries.Add(hashSetEntry);
            }
            db.HashSet(GetStaticNamespace(), hashSetEntries.ToArray(), CommandFlags.None);
        }
    }

    /// <summary>
    /// Removes every target whose last dynamic time is 15 minutes or more in the past. For example,
    /// at Unix time 1,000,000 the cutoff is 999,100, and each MMSI scored at or below it is deleted
    /// from the dynamic and static hashes, the timing set and the geo set.
    /// </summary>
    private async Task RemoveFromHasSetAsync()
    {
        var db = repositoryCache?.GetDatabase();
        if (db == null)
        {
            return;
        }
        var keySelector = TimeSpan.FromMinutes(15);
        var keys = await db.SortedSetRangeByScoreAsync(GetDynamicTimingNamespace(), double.NegativeInfinity, (DateTimeOffset.UtcNow - keySelector).ToUnixTimeSeconds());
        if (!keys.Any())
        {
                return;
        }
        // The timing set entries are removed only after both hash deletes, so if an earlier call
        // throws, the loop's catch swallows it and the same keys are found again on the next pass.
        db.HashDelete(GetDynamicNamespace(), keys, CommandFlags.None);
        db.HashDelete(GetStaticNamespace(), keys, CommandFlags.None);
        db.SortedSetRemove(GetDynamicTimingNamespace(), keys, CommandFlags.None);
        // A Redis geo set is stored as a sorted set, so SortedSetRemove deletes the MMSI members
        // from it.
        db.SortedSetRemove(GetGeoNamespace(), keys, CommandFlags.None);
    }

    /// <summary>
    /// Each pass waits first, then writes. Cancelling during the delay throws TaskCanceledException
    /// and ends the loop. Any other error doubles the interval while it is under 30 seconds: 3, 6,
    /// 12, 24, then 48 seconds, where it stays.
    /// </summary>
    public async Task DynamicPeriodicAsync(TimeSpan interval, CancellationToken cancellationToken)
    {
        while (true)
        {
            try
            {
                await Task.Delay(interval, cancellationToken);
                await UpdateDynamicAsync();
            }
            catch (TaskCanceledException)
            {
                break;
            }
            catch (Exception)
            {
                // Handle other exceptions
                if (interval < TimeSpan.FromSeconds(30))
                {
                    interval = TimeSpan.FromSeconds(interval.TotalSeconds * 2);
                }
            }
        }
    }

    /// <summary>
    /// Same loop as the dynamic one with a 20 second start, so after an error the interval goes to
    /// 40 seconds and then stops growing.
    /// </summary>
    public async Task StaticPeriodicAsync(TimeSpan interval, CancellationToken cancellationToken)
    {
        while (true)
        {
            try
            {
                await Task.Delay(interval, cancellationToken);
                await UpdateStaticAsync();
            }
            catch (TaskCanceledException)
            {
                break;
            }
            catch (Exception)
            {
                // Handle other exceptions
                if (interval < TimeSpan.FromSeconds(30))
                {
                    interval = TimeSpan.FromSeconds(interval.TotalSeconds * 2);
                }
            }
        }
    }

    /// <summary>
    /// Errors here are swallowed without changing the interval, so removal keeps running every 5
    /// minutes.
    /// </summary>
    public async Task PeriodicRemovalAsync(TimeSpan interval, CancellationToken cancellationToken)
    {
        while (true)
        {
            try
            {
                await Task.Delay(interval, cancellationToken);
                await RemoveFromHasSetAsync();
            }
            catch (TaskCanceledException)
            {
                break;
            }
            catch (Exception)
            {
                // Handle other exceptions
            }
        }
    }

    public void Dispose()
    {
        messageAccumulator.NewStaticMessage -= OnStaticMessage;
        messageAccumulator.NewDynamicMessage -= OnDynamicMessage;
        observer.Dispose();
        positionObserver?.Dispose();
        // Cancelling makes each loop's pending Task.Delay throw, ending all three loops.
        cancellationTokenSource.Cancel();
    }
}
