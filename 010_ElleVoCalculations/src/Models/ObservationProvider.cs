using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Calculations.Models
{
    public class ObservationProvider<T> : IUniqueName, IHaveAlarms, IPublishExecute<T> where T : Observation
    {
        const int DefaultCapacity = 60;
        private static TimeSpan DefaultMaxRecentTimeSpan = TimeSpan.FromSeconds(5);
        private static TimeSpan MaxHistoricTimeSpan = TimeSpan.FromSeconds(60);

        private readonly object padLock;
        private readonly List<IObservationSource<T>> sourceItems;
        private readonly DataSource<T> resultDataSource;
        private readonly DataSource statusDataSource;
        private readonly DataSource<IntegerObservation> activeIndexDataSource;
        private readonly DataSource sourceItemsDataSource;
        private int activePriorityIndex;
        private TimeSpan lastProcessedObs;

        public ObservationProvider(IBodyStateObservationProvider bodyStateObservationProvider)
        {
            BodyStateObservationProvider = bodyStateObservationProvider;

            this.Name = typeof(T).Name;
            // The Id is derived from the parent provider's Id and the type name, so the same
            // pairing always gives the same Id.
            this.Id = GuidUtility.Create(bodyStateObservationProvider.Id, this.Name);

            this.DataSource = DataSourceFactory.Create(this);

            resultDataSource = DataSource.AddChild<T>("Result", "Result");
            statusDataSource = DataSource.AddChild("Status", "Status");
            activeIndexDataSource = statusDataSource.AddCacheableChild<IntegerObservation>("ActiveIndex", "Active Index");
            sourceItemsDataSource = DataSource.AddChild("Sources", "Sources");

            padLock = new object();
            sourceItems = new List<IObservationSource<T>>();
            // The backing field starts at 0, so this assignment always differs and publishes an
            // initial active index of 1 on the status data source.
            this.ActivePriorityIndex = 1;
            this.MaxRecentTimeSpan = DefaultMaxRecentTimeSpan;

            RecentData = new ConcurrentQueue<CorrectedObservation<T>>();
        }
        #region Persist/Restore

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name, new XAttribute("Version", 1.0));

            //
            // Serialize the list of sources if there are some configured
            //
            if (sourceItems.Count > 0)
            {
                var sources = new XElement("Sources");
                foreach (var source in sourceItems)
                {
                    // The Sources element is written only when sources exist. ApplyConfig treats a
                    // missing Sources element as "remove every source", so an empty setup
                    // round-trips as empty.
                    sources.Add(source.ToXElement("Source"));
                }
                element.Add(sources);
            }

            return element;
        }

        public void FromXElement(XElement element)
        {
            if (element == null) return;

            try
            {
                var sources = element.Element("Sources");
                if (sources != null)
                {
                    foreach (var sourceNode in sources.Elements("Source"))
                    {
                        try
                        {
                            // Each entry has its own catch, so one bad source element is skipped
                            // without stopping the rest. Sources created here are not loaded; that
                            // is left to Load and OnLoaded.
                            var source = ObservationSourceFactory<T>.Create(sourceNode, BodyStateObservationProvider);
                            AddObservationSource(source);
                        }
                        catch { }
                    }
                }
            }
            catch { }
        }

        public void ApplyConfig(XElement element)
        {
            if (element == null) return;

            try
            {
                var sources = element.Element("Sources");
                if (sources != null)
                {
                    // Get list of new sources
                    var newItems = sources.Elements("Source");
                    // The Id attribute is cast to Guid. An element without a usable Id throws, and
                    // the outer catch ends the whole apply.
                    var newIds = newItems.Select(i => (Guid)i.Attribute("Id"));
                    var currentIds = SourceItems.Select(i => i.Id);

                    // Remove old sources not in the new list
                    var removedSources = SourceItems.Where(i => !newIds.Contains(i.Id)).ToList();

                    // The removal set is materialised with ToList so that removing sources does
                    // not alter the collection being enumerated.
                    foreach (var source in removedSources)
                    {
                        try
                        {
                            // The source is detached from the provider before it is unloaded.
                            RemoveObservationSource(source);
                            source.Unload();
                            source.OnUnloaded();
                        }
                        catch { }
                    }

                    // Add new sources
                    var addedSources = newItems.Where(i => !currentIds.Contains((Guid)i.Attribute("Id")));
                    foreach (var sourceNode in addedSources)
                    {
                        try
                        {
                            var source = ObservationSourceFactory<T>.Create(sourceNode, BodyStateObservationProvider);
                            // The source is added first so its handlers are attached before Load
                            // starts it producing observations.
                            AddObservationSource(source);
                            source.Load();
                            source.OnLoaded();
                        }
                        catch { }
                    }

                    // Update existing sources
                    var existingItems = newItems.Where(i => currentIds.Contains((Guid)i.Attribute("Id")));
                    foreach (var item in existingItems)
                    {
                        var existing = SourceItems.FirstOrDefault(i => i.Id == (Guid)item.Attribute("Id"));
                        if (existing != null)
                        {
                            try
                            {
                                // Matching Ids are updated in place rather than recreated, so
                                // existing subscriptions and data source children stay.
                                existing.FromXElement(item);
                            }
                            catch { }
                        }
                    }
                }
                else
                {
                    // Remove all existing sources
                    foreach (var source in SourceItems.ToList())
                    {
                        try
                        {
                            RemoveObservationSource(source);
                            source.Unload();
                            source.OnUnloaded();
                        }
                        catch { }
                    }
                }

                // Sort channels
                SortSources();
                UpdateBestSource();
                NotifySourcesChanged();
            }
            catch { }
        }

        #endregion Persist/Restore

        #region Public Properties

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsConfigured => sourceItems.Any();

        public bool IsValid
        {
            get
            {
                // Priority indices are treated as 1-based and are expected to match list position
                // plus one after sorting. The int.MaxValue "no active source" value falls outside
                // the range and reads as invalid.
                var index = this.activePriorityIndex - 1;
                if (index < 0 || index >= sourceItems.Count) return false;

                return sourceItems.Any() && sourceItems[index].IsValid;
            }
        }

        public ProviderStatus ProviderStatus { get; private set; }

        public TimeSpan MaxRecentTimeSpan { get; set; }

        public IList<IObservationSource<T>> SourceItems => sourceItems;

        public IBodyStateObservationProvider BodyStateObservationProvider { get; set; }

        public DataSource DataSource { get; }

        public int ActivePriorityIndex
        {
            get => activePriorityIndex;
            private set
            {
                // Publishes only on a real change, so repeated selections of the same source do
                // not flood the status data source.
                if (activePriorityIndex != value)
                {
                    activePriorityIndex = value;
                    activeIndexDataSource.Publish(new IntegerObservation(TimeController.SystemNow, activePriorityIndex));
                }

            }
        }

        public CorrectedObservation<T> CurrentObservation { get; protected set; }
        public ConcurrentQueue<CorrectedObservation<T>> RecentData { get; }

        #endregion Public Properties

        #region Data Source Management

        /// <summary>
        /// Add an observation source to the calculation.  Used for custom, non list based scenarios, though may be
        /// accessed directly when using list based configuration.
        /// </summary>
        /// <param name="item">Source of observations</param>
        public void AddObservationSource(IObservationSource<T> item)
        {
            lock (padLock)
            {
                sourceItems.Add(item);
                sourceItemsDataSource.AddChild(item.DataSource);
                // Sorting again after each add keeps the priority-order assumption used by
                // UpdateBestSource and IsValid.
                sourceItems.Sort(new ObservationElementPrioritySort<T>());
                UpdateBestSource();

                // Handlers are attached after the best source has been chosen, inside the lock.
                item.NewObservation += OnNewObservation;
                item.StatusChanged += SourceStatusChanged;
            }
        }

        /// <summary>
        /// Remove an observation source from the calculation.  Used for custom, non list based scenarios.
        /// </summary>
        /// <param name="item">The source of observations to remove.</param>
        public void RemoveObservationSource(IObservationSource<T> item)
        {
            lock (padLock)
            {
                // Handlers are detached first so the removed source cannot feed OnNewObservation
                // while it is being taken out.
                item.NewObservation -= OnNewObservation;
                item.StatusChanged -= SourceStatusChanged;

                sourceItems.Remove(item);
                sourceItemsDataSource.RemoveChild(item.DataSource);

                UpdateBestSource();
            }
        }

        /// <summary>
        /// Sort the elements of the observation provider by priority index.  This is required when priority index
        /// changes, because they cannot be resorted since the resorted order will be different than the order
        /// the source controls are presented.
        /// </summary>
        public void SortSources()
        {
            lock (padLock)
            {
                sourceItems.Sort(new ObservationElementPrioritySort<T>());
            }
        }

        #endregion Data Source Management

        #region Access to Observation Data

        protected void AddObservation(CorrectedObservation<T> item)
        {
            CurrentObservation = item;
            RecentData.Enqueue(item);
            // Trims from the oldest end by Observed.SystemTime, keeping entries no more than
            // MaxRecentTimeSpan older than the newest. With 5 s and a newest entry at 12 s, an
            // entry at 6.5 s is dropped (5.5 > 5), while one at exactly 7 s is kept.
            while (RecentData.TryPeek(out CorrectedObservation<T> result) && item.Observed.SystemTime - result.Observed.SystemTime > MaxRecentTimeSpan)
            {
                if (!RecentData.TryDequeue(out CorrectedObservation<T> old))
                {
                    // Out of the loop
                    break;
                }
            }
        }

        /// <summary>
        /// Gets the last received observation.  Specific observation result is interpolated based on a history of the
        /// calculation results.
        /// </summary>
        /// <param name="systemTime"></param>
        /// <returns>The observation</returns>
        public T GetObservation(TimeSpan? systemTime = null)
        {
            if (systemTime == null)
            {
                if (CurrentObservation == null) return null;
                return CurrentObservation.Corrected;
            }

            if (RecentData.Count == 0) return null;

            var recentArray = RecentData.ToArray();

            // Look for a past value at the exact time - probably a rare possibility
            var index = recentArray.BinarySearch(systemTime.Value, (ts, co) => TimeSpan.Compare(ts, co.SystemTime));

            if (index >= 0)
            {
                return recentArray[index].Corrected;
            }

            // result not found - get insert position
            index = ~index;

            // There is no inserted result because the time is before the first value
            // Return the first value in the array
            if (index == 0)
            {
                // Requests earlier than the oldest entry get the oldest value unchanged, with no
                // age check.
                return recentArray[index].Corrected;
            }

            // There is no inserted result because the time is after the last value.
            // Return the last value if the time it has been since that last value is not > max age
            if (index == recentArray.Length)
            {
                var recent = recentArray[recentArray.Length - 1];
                // Past the newest entry there is nothing to interpolate toward, so the last value
                // is returned only while it is younger than its MaxAge; otherwise the result is
                // null.
                return recent.Corrected.Age < recent.MaxAge
                    ? recent.Corrected
                    : null;
            }

            // The requested time lies strictly between these two neighbours, so the interpolation
            // ratio falls between 0 and 1.
            return DynamicInterpolate(recentArray[index - 1].Corrected, recentArray[index].Corrected, systemTime.Value);
        }

        // Read only from start to end inclusive

        private static int BinarySearch(CorrectedObservation<T>[] sortedArray, int first, int last, TimeSpan key)
        {
            while (first <= last)
            {
                int mid = (first + last) / 2;

                if (key > sortedArray[mid].Corrected.SystemTime)
                    first = mid + 1;
                else if (key < sortedArray[mid].Corrected.SystemTime)
                    last = mid - 1;
                else
                    return mid;
            }

            // Encodes "not found" as -(insert position + 1), the same value as ~first, so callers
            // can decode it with ~.
            return -(first + 1);
        }

        /// <summary>
        /// Interpolate between two observations at a specific point in time
        /// </summary>
        /// <param name="start">First observation</param>
        /// <param name="end">Second observation</param>
        /// <param name="interpTime">The time to interpolate</param>
        /// <returns>A new observation result</returns>
        public T DynamicInterpolate(T start, T end, TimeSpan interpTime) => Interpolate((dynamic)start, (dynamic)end, interpTime);

        internal static Geographic2DObservation Interpolate(Geographic2DObservation start, Geographic2DObservation end, TimeSpan interpTime)
        {
            // Linear fraction of the way from start to end. For example, start 10 s, end 12 s and
            // request 11.5 s give (1.5 / 2) = 0.75.
            var ratio = (interpTime - start.SystemTime).Ticks / (double)(end.SystemTime - start.SystemTime).Ticks;

            // Interpolate Lat
            var latRange = end.Geographic2D.Lat.Subtract(start.Geographic2D.Lat);
            var interpLat = start.Geographic2D.Lat.Add(latRange.Multiply(ratio));

            // Interpolate Lon
            var lonRange = end.Geographic2D.Lon.Subtract(start.Geographic2D.Lon);
            var interpLon = start.Geographic2D.Lon.Add(lonRange.Multiply(ratio));

            // Need to interpolate sigma and covariance too - for now just use the sigma from the first observation.
            return new Geographic2DObservation(
                interpTime,
                new Geographic2D(interpLat, interpLon, start.CrsCode),
                start.SigmaLatitude,
                start.SigmaLongitude,
                start.CovarianceLatLon);
        }

        internal static HeadingObservation Interpolate(HeadingObservation start, HeadingObservation end, TimeSpan interpTime)
        {
            var ratio = (interpTime - start.SystemTime).Ticks / (double)(end.SystemTime - start.SystemTime).Ticks;

            // Interpolate heading
            var diff = end.Heading.DecimalDegrees - start.Heading.DecimalDegrees;

            // Normalize to shortest path
            if (diff < -180) diff += 360;
            else if (diff > 180) diff -= 360;

            var interpHeading = start.Heading.Add(Angle.FromDegrees(diff * ratio));

            // Need to interpolate sigma and covariance too - for now just use the sigma from the first observation.
            return new HeadingObservation(interpTime, interpHeading, start.SigmaHeading);
        }

        internal static PitchRollObservation Interpolate(PitchRollObservation start, PitchRollObservation end, TimeSpan interpTime)
        {
            var ratio = (interpTime - start.SystemTime).Ticks / (double)(end.SystemTime - start.SystemTime).Ticks;

            // Interpolate Pitch
            var pitchRange = end.Pitch.DecimalDegrees - start.Pitch.DecimalDegrees;
            // Pitch and roll are interpolated as plain differences with no wrap-around handling,
            // unlike heading.
            var interpPitch = start.Pitch.Add(Angle.FromDegrees(pitchRange * ratio));

            // Interpolate Roll
            var rollRange = end.Roll.DecimalDegrees - start.Roll.DecimalDegrees;
            var interpRoll = start.Roll.Add(Angle.FromDegrees(rollRange * ratio));

            // Need to interpolate sigma too - for now just use the sigma from the first observation.
            return new PitchRollObservation(interpTime, interpPitch, interpRoll, start.SigmaPitch, start.SigmaRoll);
        }

        internal static ElevationObservation Interpolate(ElevationObservation start, ElevationObservation end, TimeSpan interpTime)
        {
            var ratio = (interpTime - start.SystemTime).Ticks / (double)(end.SystemTime - start.SystemTime).Ticks;

            // Interpolate elevation
            var elevationRange = end.Elevation.Value - start.Elevation.Value;
            var interpElevation = start.Elevation.Add(elevationRange * ratio);

            // Need to interpolate sigma too - for now just use the sigma from the first observation.
            return new ElevationObservation(interpTime, interpElevation, start.SigmaElevation);
        }

        internal static VelocityHorizontalObservation Interpolate(VelocityHorizontalObservation start, VelocityHorizontalObservation end, TimeSpan interpTime)
        {
            var ratio = (interpTime - start.SystemTime).Ticks / (double)(end.SystemTime - start.SystemTime).Ticks;

            // Interpolate horizontal velocity components - VelocityX and VelocityY
            var velocityXRange = end.VelocityX.Value - start.VelocityX.Value;
            var interpVelocityX = start.VelocityX.Add(velocityXRange * ratio);
            var velocityYRange = end.VelocityY.Value - start.VelocityY.Value;
            var interpVelocityY = start.VelocityY.Add(velocityYRange * ratio);

            // Need to interpolate sigma too - for now just use the sigma from the first observation.
            return new VelocityHorizontalObservation(interpTime, start.ReferenceFrame, interpVelocityX, interpVelocityY, start.SigmaVelocityX, start.SigmaVelocityY);
        }

        #endregion Access to Observation Data

        #region Observation Update Handling

        /// <summary>
        /// Process an observation that comes from a calculation source.
        /// </summary>
        /// <param name="sender">The data source that sent the observation</param>
        /// <param name="e">The event args containing the observation.</param>
        protected virtual void OnNewObservation(object sender, EventArgs<CorrectedObservation<T>> e)
        {
            if (e.Value == null || e.Value.Observed == null || e.Value.Corrected == null) { return; }

            var source = sender as IObservationSource<T>;
            if (source == null) return;

            var publish = false;
            lock (padLock)
            {
                //
                // If the observation is from the active data source, update the best source or add it to the result provider.
                //
                if (this.ActivePriorityIndex == source.PriorityIndex)
                {
                    if (source.IsUsed && source.IsValid && !source.IsStale)
                    {
                        publish = true;
                    }
                    else
                    {
                        // The active source has gone bad, so its observation is dropped and a new
                        // best source is chosen. The trace line reports the index chosen after the
                        // switch.
                        UpdateBestSource();
                        System.Diagnostics.Trace.WriteLine($"Switch active source to: {this.ActivePriorityIndex}-{source.Name} because of invalid data");
                    }
                }

                //
                // else if the observation is from a source with a higher index (lower priority) and
                // the active index is invalid or the incoming observation is valid.
                //
                else if (source.PriorityIndex < this.ActivePriorityIndex && source.IsUsed && source.IsValid && !source.IsStale)
                {
                    UpdateBestSource();
                    publish = true;
                    System.Diagnostics.Trace.WriteLine($"Switch active source to: {this.ActivePriorityIndex}-{source.Name} because received valid observation");
                }
            }

            // Publishing happens outside the lock, so handlers that call back into this provider
            // do not run while padLock is held.
            if (publish)
            {
                resultDataSource.Publish(e.Value.Corrected);

                // Every source, including the one that produced the value, receives the published
                // result as its base observation.
                IObservationSource<T>[] targets;
                lock (padLock)
                {
                    targets = sourceItems.ToArray();
                }
                foreach (var item in targets)
                {
                    item.SetBaseObservation(e.Value.Corrected);
                }

                // Only published observations enter the history, so GetObservation interpolates
                // across the output of whichever source was active at each moment.
                AddObservation(e.Value);

                NotifyUpdated(e.Value);
            }

            // Notify Status update
            NotifyStatusUpdated(GetProviderStatus());
        }

        /// <summary>
        /// Update the active source (observation source that is delivering the result observations)
        /// </summary>
        public void UpdateBestSource()
        {
            if (this.sourceItems.Count > 0)
            {
                // All flags are cleared first so that at most one source ends up with IsActive
                // set.
                for (var i = 0; i < this.sourceItems.Count; i++)
                {
                    this.sourceItems[i].IsActive = false;
                }

                // The list is sorted by priority, so the first used, valid, non-stale entry wins.
                // Lower PriorityIndex means higher priority.
                for (var i = 0; i < this.sourceItems.Count; i++)
                {
                    if (this.sourceItems[i].IsUsed && this.sourceItems[i].IsValid && !this.sourceItems[i].IsStale)
                    {
                        this.sourceItems[i].IsActive = true;
                        this.ActivePriorityIndex = this.sourceItems[i].PriorityIndex;

                        System.Diagnostics.Trace.WriteLine($"{DataSource.FullName}: Switch active source to: {this.sourceItems[i].PriorityIndex}-{this.sourceItems[i].Name}");

                        // Turn any lower priority sources off.
                        for (var j = i + 1; j < sourceItems.Count; j++)
                        {
                            this.sourceItems[j].IsActive = false;
                        }

                        return;
                    }
                }
            }

            // int.MaxValue marks "no active source". Any used, valid, non-stale source then has a
            // lower PriorityIndex, so its next observation takes the switch branch in
            // OnNewObservation.
            this.ActivePriorityIndex = int.MaxValue;

            System.Diagnostics.Trace.WriteLine($"{DataSource.FullName}: No valid observations available");
        }

        public event EventHandler<EventArgs<ProviderStatus>> StatusUpdated;
        private void NotifyStatusUpdated(ProviderStatus providerStatus) =>
            this.StatusUpdated?.Invoke(this, new EventArgs<ProviderStatus>(providerStatus));

        public event EventHandler<EventArgs<CorrectedObservation<T>>> Updated;
        private void NotifyUpdated(CorrectedObservation<T> item) =>
            this.Updated?.Invoke(this, new EventArgs<CorrectedObservation<T>>(item));

        public event EventHandler SourcesChanged;
        /// <summary>
        /// Notify that the sources (channels) in the observation provider have changed.
        /// </summary>
        public void NotifySourcesChanged()
        {
            var handler = SourcesChanged;
            try
            {
                handler?.Invoke(this, EventArgs.Empty);
            }
            catch { }
        }

        #endregion Update Handling

        #region Source Lifetime Management

        /// <summary>
        /// Load all child IObservationSource items
        /// </summary>
        public void Load()
        {
            // In case we need to remove failed sources
            var deadSources = new List<IObservationSource<T>>();

            foreach (var item in sourceItems)
            {
                try
                {
                    item.Load();
                }
                catch
                {
                    // Failed sources are collected and removed after the loop, because removing
                    // from the list inside the foreach would throw.
                    deadSources.Add(item);
                }
            }

            // Remove failed sources (This could leave us with an empty calculation - we may need to remove ourself as well)
            foreach (var item in deadSources)
            {
                Trace.WriteLine($"Failed to load source index {item.PriorityIndex} in {Name} calculation");
                // Removal here works on the list directly. It does not detach event handlers or
                // remove the source's data source child, unlike RemoveObservationSource.
                sourceItems.Remove(item);
            }
        }

        /// <summary>
        /// Load all child IObservationSource items
        /// </summary>
        public void OnLoaded()
        {
            // In case we need to remove failed sources
            var deadSources = new List<IObservationSource<T>>();

            foreach (var item in sourceItems)
            {
                try
                {
                    item.OnLoaded();
                }
                catch
                {
                    deadSources.Add(item);
                }
            }

            // Remove failed sources (This could leave us with an empty calculation - we may need to remove ourself as well)
            foreach (var item in deadSources)
            {
                Trace.WriteLine($"Failed to load source index {item.PriorityIndex} in {Name} calculation");
                sourceItems.Remove(item);
            }
        }

        /// <summary>
        /// Unload all child IObservationSource items
        /// </summary>
        public void Unload()
        {
            foreach (var item in sourceItems)
            {
                try
                {
                    item.Unload();
                }
                catch { }
            }
        }

        /// <summary>
        /// Unload all child IObservationSource items
        /// </summary>
        public void OnUnloaded()
        {
            foreach (var item in sourceItems)
            {
                try
                {
                    item.OnUnloaded();
                }
                catch { }
            }
        }

        #endregion Source Lifetime Management

        /// <summary>
        /// Gets the observation from the observation provider and publishes it on the specified data source if
        /// the published time is different than the last observation (typically at system time zero).  The read observation
        /// may be null, but will be provided to the action.
        /// It's to support publishing on data sources - previous attempt was to format the data handler to run on whatever thread
        /// provides the observation but that caused recursion problems with the response from the publish going back to the result
        /// data source - it was usually ignored it's request when recursing.
        /// Another alternative would be to provide logic for each specific case for when and how to publish.
        /// Another alternative would be to timed loop this data source.
        /// </summary>
        /// <param name="dataSourceToPublish"></param>
        /// <param name="action"></param>
        /// <param name="systemTime"></param>
        public T PublishIfNew(DataSource<T> dataSourceToPublish, Action<T> action, TimeSpan? systemTime)
        {
            var homePosition = GetObservation(systemTime);

            // Publishes only when the value is strictly newer than the last one published. Because
            // lastProcessedObs starts at zero, a value at system time zero is never published.
            if (homePosition != null && homePosition.SystemTime > lastProcessedObs)
            {
                dataSourceToPublish.Publish(homePosition);
                lastProcessedObs = homePosition.SystemTime;
            }

            // The action is always invoked, even when the observation is null or was not
            // republished.
            action(homePosition);

            return homePosition;
        }

        #region IObservationProvider

        /// <summary>
        /// React to source status changed events.  Take note of some of the IsActive flags
        /// of the sources.
        /// </summary>
        /// <param name="sender">a source</param>
        /// <param name="e">EventArgs</param>
        private void SourceStatusChanged(object sender, EventArgs e)
        {
            // Status is computed before UpdateBestSource runs, so it reflects the IsActive flags
            // as they were before the refresh.
            ProviderStatus = GetProviderStatus();
            NotifyStatusUpdated(ProviderStatus);

            // Perform a refresh of the IsActive states
            UpdateBestSource();
        }

        /// <summary>
        /// Get an enumerted representation of the overall provider status
        /// </summary>
        /// <returns>GoodData, NoData, Unknown</returns>
        /// <remarks>
        /// Other ways to return quality are possible.
        /// </remarks>
        private ProviderStatus GetProviderStatus()
        {
            try
            {
                var activeSource = sourceItems.FirstOrDefault(i => i.IsActive);
                if (activeSource != null)
                {
                    if (activeSource.IsValid && !activeSource.IsStale && activeSource.IsUsed)
                        return ProviderStatus.GoodData;
                    else
                        return ProviderStatus.NoData;
                }


                return ProviderStatus.NoData;

            }
            catch (Exception)
            {
            }

            // Unknown is returned only when reading the sources throws; otherwise the result is
            // GoodData or NoData.
            return ProviderStatus.Unknown;
        }


        #endregion IObservationProvider

        #region Time based triggers to cause calculation to publish

        /// <summary>
        /// A time based trigger that clears the current observation if it is past the max age.
        /// </summary>
        public void ClearOldData()
        {
            // A local copy is taken so that the null check and the age check see the same
            // observation even if CurrentObservation is replaced concurrently.
            CorrectedObservation<T> correctedObservation = CurrentObservation;
            var observed = correctedObservation?.Observed;
            // This only clears the current value. RecentData is not touched, so GetObservation
            // with a time can still return history.
            if (observed != null && correctedObservation.Observed.Age > correctedObservation.MaxAge)
            {
                CurrentObservation = null;
            }
        }

        #endregion Time based triggers to cause calculation to publish

        #region IHaveAlarms Support

        /// <summary>
        /// Add embedded alarms for the active source, if it exists, and its validity.
        /// </summary>
        /// <param name="service">The alarm service instance.</param>
        public void AddAlarms(ICommonAlarmService service)
        {
            if (service == null) return;
            foreach (var config in GetAlarmConfigs())
            {
                service.AddEmbedded(config);
            }
        }

        /// <summary>
        /// Remove the active source alarm on the alarm service instance
        /// </summary>
        /// <param name="service">The alarm service instance.</param>
        public void RemoveAlarms(ICommonAlarmService service)
        {
            if (service == null) return;
            foreach (var config in GetAlarmConfigs())
            {
                service.RemoveEmbedded(config.Id);
            }

            // Remove Status Alarms
            service.RemoveEmbedded(DataSource.Id);
        }

        /// <summary>
        /// Get embdedded alarm configs.
        /// </summary>
        /// <returns>Alarm configs</returns>
        private List<EmbeddedAlarmConfig> GetAlarmConfigs()
        {
            return new List<EmbeddedAlarmConfig>
            {
                new EmbeddedAlarmConfig(UniqueName.CreateForNamespace(this.DataSource.Id, "Active Source"), () => IsActiveInvalid(),
                    new EmbeddedAlarmResult(AlarmLevel.Error, "Active Source Invalid"), this.DataSource.Id)
            };
        }

        private bool IsActiveInvalid()
        {
            // True when no source carries the active index, which includes the int.MaxValue "none"
            // state, as well as when the active source is invalid.
            var item = SourceItems.FirstOrDefault(s => s.PriorityIndex == activePriorityIndex);
            if (item == null) return true;

            return !item.IsValid;
        }

        #endregion IHaveAlarms Support
    }
}
