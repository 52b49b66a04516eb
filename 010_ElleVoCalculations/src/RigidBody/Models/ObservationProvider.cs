/*
 * Selects one of several prioritized observation sources and republishes its corrected
 * observations to ResultDataSource. UpdateSensorConfig builds the source list, numbers each source
 * by its position in the config list and sorts the list. UpdateBestSource then marks the first
 * used, valid and non-stale source active. StartAsync starts the sources and keeps the token, so
 * sources added later are started at once. OnNewObservation accepts data only from the active
 * source or from a better one that just became good, and feeds each accepted value back to every
 * source as its base. Status events from the sources trigger a new selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;
using Microsoft.Extensions.Logging;

namespace ElleVo.Calculations.RigidBody.Models;

/// <summary>
/// Provides observations using the best of several prioritized sources.
/// The valid source with the highest priority is the active one; its observations are published.
/// </summary>
public abstract class ObservationProvider<T, TU, TV> : IUniqueName
    where T : ObservationSource<TU, TV>
    where TU : Observation, ILerp<TU>
    where TV : SensorConfig
{
    /// <summary>
    /// Guards _sourceItems and the choice of active source in AddObservationSource,
    /// RemoveObservationSource, SortSources and OnNewObservation.
    /// </summary>
    private readonly object _syncLock;
    private readonly List<T> _sourceItems;
    /// <summary>
    /// Holds a source PriorityIndex, not a list position. The value is -1 before any selection and
    /// int.MaxValue - 1 when no source qualifies. UpdateSensorConfig numbers the sources 0..n-1 and
    /// SortSources orders them by that number, so the value also matches the list position that
    /// IsValid indexes.
    /// </summary>
    private int _activePriorityIndex;

    private readonly Channel<TU> _observationChannel;
    private readonly DataSource<IntegerObservation> _activeIndexDataSource;
    private readonly DataSource _sourceItemsDataSource;
    /// <summary>
    /// Null until StartAsync runs. Once it is set, added sources are started and removed ones are
    /// stopped.
    /// </summary>
    private CancellationToken? _cancellationToken;

    public Guid Id { get; set; }
    public string Description { get; set; }

    public abstract string Name { get; }

    protected ILogger Logger => RigidBodyCalculation.Logger;

    protected ObservationProvider(RigidBodyCalculation rigidBodyCalculation, ArchiveDataSource<TU> resultDataSource)
    {
        RigidBodyCalculation = rigidBodyCalculation;
        ResultDataSource = resultDataSource;

        // Name is abstract and read during base construction, so an override must not depend on
        // fields the derived constructor sets.
        Id = GuidUtility.Create(rigidBodyCalculation.Id, Name);

        DataSource = new DataSource(this);
        var statusDataSource = DataSource.AddChild("Status", "Status");
        _activeIndexDataSource = statusDataSource.AddCacheableChild<IntegerObservation>("ActiveIndex",
            "Active Index");
        _sourceItemsDataSource = DataSource.AddChild("Sources", "Sources");
        _syncLock = new object();
        _sourceItems = new List<T>();
        _observationChannel = Channel.CreateBounded<TU>(new BoundedChannelOptions(100)
        {
            SingleReader = true,
            SingleWriter = false,
            FullMode = BoundedChannelFullMode.DropOldest
        });

        // -1 means nothing has been selected yet, so IsValid returns false.
        _activePriorityIndex = -1;
    }

    public bool IsConfigured => _sourceItems.Any();

    public bool IsValid
    {
        get
        {
            // The field is copied once, so the bounds check and the lookup use the same value even
            // if another thread reselects in between.
            var index = _activePriorityIndex;
            if (index < 0 || index >= _sourceItems.Count) 
                return false;
            
            return _sourceItems.Any() && _sourceItems[index].IsValid;
        }
    }

    public ProviderStatus ProviderStatus { get; private set; }

    public IReadOnlyList<T> SourceItems => _sourceItems;

    public RigidBodyCalculation RigidBodyCalculation { get; set; }

    public DataSource DataSource { get; }

    public int ActivePriorityIndex
    {
        get => _activePriorityIndex;
        private set
        {
            if (_activePriorityIndex == value) return;
            _activePriorityIndex = value;
            // The published value is one-based, so the first source shows as 1 and the no-source
            // value int.MaxValue - 1 shows as int.MaxValue.
            _activeIndexDataSource.Publish(new IntegerObservation(TimeController.SystemNow, _activePriorityIndex + 1));
            // This check skips the log line for the no-source value, which is past the end of the
            // list.
            if (_activePriorityIndex < _sourceItems.Count)
            {
                Logger.LogInformation("{0}: Switch active source to: ({1}) - {2}", DataSource.FullName,
                    _sourceItems[_activePriorityIndex].PriorityIndex + 1, _sourceItems[_activePriorityIndex].Name);
            }
        }
    }

    public TU CurrentObservation
    {
        get
        {
            // Returns null until something has been accepted and archived.
            if (ResultDataSource.ArchiveData.Count <= 0) return null;
            return ResultDataSource.ArchiveData.PeekLast();
        }
    }

    public ArchiveDataSource<TU> ResultDataSource { get; }

    protected void UpdateSensorConfig(IList<TV> sensorConfigs, Func<TV, T> factory)
    {
        // DistinctBy keeps the first config for each DataSourceId. The join pairs existing sources
        // with configs: a config with no source creates one, a source with no config is removed,
        // and a matched pair is updated in place.
        var sources = sensorConfigs.DistinctBy(i => i.DataSourceId).ToList();
        // The join is materialized first because Add and Remove change _sourceItems while the loop
        // runs.
        foreach (var item in SourceItems
                     .FullOuterJoin(sources, (i, c) => i.Config.DataSourceId == c.DataSourceId)
                     .ToList())
        {
            var (src, cfg) = item;
            if (src == null)
            {
                var ns = factory(cfg);
                AddObservationSource(ns);
                continue;
            }

            if (cfg == null)
            {
                RemoveObservationSource(src);
                continue;
            }

            src.UpdateConfig(cfg);
        }

        var idx = 0;
        // Priority follows the order of sensorConfigs. For configs [A, B, C], A gets 0, B gets 1
        // and C gets 2, and lower means preferred.
        while (idx < sensorConfigs.Count)
        {
            SourceItems.FirstOrDefault(i => i.Config.DataSourceId == sensorConfigs[idx].DataSourceId)!.PriorityIndex = idx;
            idx++;
        }

        // update buffer size
        if (sensorConfigs.Any())
        {
            // The archive capacity becomes the largest BufferSize among the configs. For buffer
            // sizes 50 and 200, it is resized to 200.
            var bufferSize = sensorConfigs.Max(i => i.BufferSize);
            if (bufferSize != ResultDataSource.ArchiveData.Capacity)
                ResultDataSource.ResizeArchiveData(bufferSize);
        }

        // Sorting runs last, so the new priorities decide the order before the active source is
        // chosen again.
        SortSources();
    }

    protected void AddObservationSource(T item)
    {
        lock (_syncLock)
        {
            _sourceItems.Add(item);
            _sourceItemsDataSource.AddChild(item.DataSource);

            item.NewObservation += OnNewObservation;
            item.StatusChanged += SourceStatusChanged;

            // When the provider is already running, the source is started without being awaited,
            // so the lock is not held across its startup.
            if (_cancellationToken != null) Task.Run(() => item.StartAsync(_cancellationToken.Value));
        }
    }

    protected void RemoveObservationSource(T item)
    {
        lock (_syncLock)
        {
            item.NewObservation -= OnNewObservation;
            item.StatusChanged -= SourceStatusChanged;
            _sourceItems.Remove(item);

            // Stopping is started but not awaited.
            if (_cancellationToken != null) item.StopAsync(CancellationToken.None);
            _sourceItemsDataSource.RemoveChild(item.DataSource);
            // The removed item may have been the active source, so a new one is chosen.
            UpdateBestSource();
        }
    }


    protected void SortSources()
    {
        lock (_syncLock)
        {
            _sourceItems.Sort(new ObservationElementPrioritySort<T, TU, TV>());
            UpdateBestSource();
        }
    }

    public TU GetObservation(TimeSpan? systemTime = null,
        TimeSpan? maxAge = null)
    {
        return ResultDataSource.GetObservation(systemTime, maxAge);
    }

    protected virtual void OnNewObservation(object sender, Common.Events.EventArgs<CorrectedObservation<TU>> e)
    {
        // Incomplete events are ignored before any lock is taken.
        if (e.Value == null || e.Value.Observed == null || e.Value.Corrected == null)
        {
            return;
        }

        var src = sender as T;
        if (src == null) return;

        var accept = false;
        lock (_syncLock)
        {
            // An observation from the active source is accepted if that source is still used,
            // valid and fresh. Otherwise a new source is chosen and the observation is dropped.
            // Observations from lower-priority sources are never accepted.
            if (ActivePriorityIndex == src.PriorityIndex)
            {
                if (src.IsUsed && src.IsValid && !src.IsStale)
                {
                    accept = true;
                }
                else
                {
                    UpdateBestSource();
                    Logger.LogInformation("Switch active source to: {Index}-{Name} because invalid data", ActivePriorityIndex, src.Name);
                }
            }
            else if (src.PriorityIndex < ActivePriorityIndex && src.IsUsed && src.IsValid && !src.IsStale)
            {
                // we have better data
                UpdateBestSource();
                // A higher-priority source that delivers good data takes over. UpdateBestSource
                // picks the first qualifying source in sorted order, which is this one or an even
                // better one.
                accept = true;
                Logger.LogInformation("Switch active source to: {Index}-{Name} because received valid observation", 
                    ActivePriorityIndex, src.Name);
            }
        }
        
        if (accept) // accept the observation
        {
            // Publishing and the feedback to the sources happen outside the lock.
            ResultDataSource.Publish(e.Value.Corrected);
            OnObservationAccepted(e.Value);
            T[] sources;
            // The array is copied under the lock so that sources added or removed during the loop
            // do not affect it. Every source, including the sender, gets the accepted corrected
            // value as its base.
            lock (_syncLock) sources = _sourceItems.ToArray();
            foreach (var source in sources)
            {
                source.SetBaseObservation(e.Value.Corrected);
            }
        }

        // The status event fires for every complete observation, accepted or not. The
        // ProviderStatus property itself is only assigned in SourceStatusChanged.
        NotifyStatusUpdated(GetProviderStatus());
    }

    protected virtual void OnObservationAccepted(CorrectedObservation<TU> observation) { }

    /// <summary>
    /// Walks the list in priority order. Unusable sources before the winner are marked inactive,
    /// the first used, valid and non-stale source becomes active, and every later one is marked
    /// inactive. For example, [0 stale, 1 good, 2 good] makes 1 active and the rest inactive.
    /// </summary>
    public void UpdateBestSource()
    {
        if (_sourceItems.Count > 0)
        {
            for (var i = 0; i < _sourceItems.Count; i++)
            {
                if (! _sourceItems[i].IsUsed || !_sourceItems[i].IsValid || _sourceItems[i].IsStale)
                {
                    _sourceItems[i].IsActive = false;
                    continue;
                }

                _sourceItems[i].IsActive = true;
                ActivePriorityIndex = _sourceItems[i].PriorityIndex;
                for (var j = i+1; j < _sourceItems.Count; j++)
                {
                    _sourceItems[j].IsActive = false;
                }

                return;
            }
        }

        // This value is above any real priority, so in OnNewObservation any good source satisfies
        // src.PriorityIndex < ActivePriorityIndex and can take over at once.
        ActivePriorityIndex = int.MaxValue - 1;
        Logger.LogInformation("{Name}: No valid observations available", DataSource.FullName);
    }
    
    public event EventHandler<Common.Events.EventArgs<ProviderStatus>> StatusUpdated;
    private void NotifyStatusUpdated(ProviderStatus providerStatus)
    {
        StatusUpdated?.Invoke(this, new Common.Events.EventArgs<ProviderStatus>(providerStatus));
    }

    public event EventHandler SourcesChanged;
    public void NotifySourcesChanged()
    {
        try
        {
            // A throwing handler is swallowed. It also stops any handlers after it in the
            // invocation list from running.
            SourcesChanged?.Invoke(this, EventArgs.Empty);
        }
        catch
        {
            // consume
        }
    }

    public virtual async Task StartAsync(CancellationToken cancellationToken)
    {
        // The token is stored before the sources are started, and they are then awaited one after
        // another in list order.
        _cancellationToken = cancellationToken;

        foreach (var item in _sourceItems)
        {
            await item.StartAsync(cancellationToken);
        }
    }

    public virtual async Task StopAsync(CancellationToken cancellationToken)
    {
        foreach (var item in _sourceItems)
        {
            await item.StopAsync(cancellationToken);
        }
    }

    private void SourceStatusChanged(object sender, EventArgs e)
    {
        // Status is computed and raised before UpdateBestSource, so it reflects the active flags
        // as they were before the new selection.
        ProviderStatus = GetProviderStatus();
        NotifyStatusUpdated(ProviderStatus);
        UpdateBestSource();
    }

    private ProviderStatus GetProviderStatus()
    {
        try
        {
            // UpdateBestSource leaves at most one source active. If none is active, the result is
            // NoData.
            var src = _sourceItems.FirstOrDefault(i => i.IsActive);
            if (src != null)
            {
                if (src.IsValid && !src.IsStale && src.IsUsed) return ProviderStatus.GoodData;
                return ProviderStatus.NoData;
            }
            return ProviderStatus.NoData;
        }
        catch (Exception ex)
        {
            // Any exception during the scan yields Unknown instead of propagating to the event
            // caller.
            return ProviderStatus.Unknown;
        }
    }
}
