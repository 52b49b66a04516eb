using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Common.Coordinates;
using ElleVo.Calculations.ViewModels;
using ElleVo.Framework;


namespace ElleVo.Calculations.Models
{
    /// <summary>
    /// Averages the corrected draft of every valid source on a timer and publishes the result as
    /// one "Average Draft" observation.
    /// </summary>
    class StaticDraftCalculation : Calculation
    {
        private readonly List<ElevationSource> draftSources;
        private readonly ObservationProvider<PitchRollObservation> pitchRollDataProvider;
        private const string AverageDraftDataSourceId = "Average Draft";
        private Timer updateTimer;
        private int hasNewData;
        private int calculationInProgress;
        private DataSource<ElevationObservation> averageDraftDataSource;
        private TimeSpan updateInterval;

        public StaticDraftCalculation(Guid id) : base(id)
        {
            dataSource = DataSourceFactory.Create(this);
            viewModelFactory = new StaticDraftCalcViewModelFactory(this);
            BodyStateObservationProvider = new BodyStateObservationProvider();
            pitchRollDataProvider = new ObservationProvider<PitchRollObservation>(BodyStateObservationProvider);
            BodyStateObservationProvider.PitchRollDataProvider = pitchRollDataProvider;
            draftSources = new List<ElevationSource>();
            updateInterval = TimeSpan.FromSeconds(5);
        }

        /// <summary>
        /// Create a static draft calculation from an XML 
        /// </summary>
        /// <param name="element">The XML element describing the setup of this instance</param>
        public StaticDraftCalculation(XElement element) : this((Guid)element.Attribute("Id"))
        {
            Name = (string)element.Element("Name") ?? "Static Draft";
            pitchRollDataProvider.FromXElement(element.Element("PitchRoll"));
            var draftElements = element.Element("DraftSources");
            if (draftElements != null)
            {
                foreach (var child in draftElements.Elements("DraftSource"))
                {
                    // A draft source that fails to build is dropped silently, so the saved
                    // configuration can lose entries on the next save.
                    try
                    {
                        var item = ElevationSourceFactory.Create(child, pitchRollDataProvider);
                        draftSources.Add(item);
                    }
                    catch
                    {
                        // Move on if an error occurs
                    }
                }
            }
        }


        public override XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XAttribute("Version", 1.00),
                new XAttribute("Type", "StaticDraft"),
                new XAttribute("Id", Id),
                new XElement("Name", Name),
                PitchRollDataProvider.ToXElement("PitchRoll")
                );

            var draftSourcesElement = new XElement("DraftSources");
            foreach (var item in draftSources)
            {
                draftSourcesElement.Add(item.ToXElement("DraftSource"));
            }
            element.Add(draftSourcesElement);
            return element;
        }

        /// <summary>
        /// List of all Static Draft source data.
        /// </summary>
        public IList<ElevationSource> DraftSources 
        { 
            get
            {
                return draftSources;
            }
        }

        /// <summary>
        /// The provider of pitch and roll observations.
        /// </summary>
        public ObservationProvider<PitchRollObservation> PitchRollDataProvider
        {
            get
            {
                return pitchRollDataProvider;
            }
        }

        /// <summary>
        /// The provider of body state observations.
        /// </summary>
        public BodyStateObservationProvider BodyStateObservationProvider { get; private set; }

        /// <summary>
        /// The background calculation interval.
        /// </summary>
        public TimeSpan UpdateInterval
        {
            get
            {
                return updateInterval;
            }

            set
            {
                // Restarting the timer only on a real change; this also starts it even if the
                // calculation is not yet loaded.
                if (updateInterval != value)
                {
                    StopTimer();
                    updateInterval = value;
                    StartTimer();
                }
            }
        }

        /// <summary>
        /// Raised when the list of sources change.
        /// </summary>
        public event EventHandler<ElevationSource> DraftSourceAdded;

        /// <summary>
        /// Should trigger the event that a data source was added.
        /// </summary>
        /// <param name="item">Should always be the data source added.</param>
        public void NotifyDraftSourceAdded(ElevationSource item)
        {
            DraftSourceAdded?.Invoke(this, item);
        }

        /// <summary>
        /// Raised when a data source is removed.
        /// </summary>
        public event EventHandler<ElevationSource> DraftSourceRemoved;

        /// <summary>
        /// Should trigger the event that a data source was removed.
        /// </summary>
        /// <param name="item">Should always be the data source removed.</param>
        public void NotifyDraftSourceRemoved(ElevationSource item)
        {
            DraftSourceRemoved?.Invoke(this, item);
        }


        /// <summary>
        /// Raised when the list of sources change.
        /// </summary>
        public event EventHandler<PitchRollSource> PitchRollSourceAdded;

        /// <summary>
        /// Should trigger the event that a data source was added.
        /// </summary>
        /// <param name="item">Should always be the data source added.</param>
        public void NotifyPitchRollSourceAdded(PitchRollSource item)
        {
            PitchRollSourceAdded?.Invoke(this, item);
        }

        /// <summary>
        /// Raised when a data source is removed.
        /// </summary>
        public event EventHandler<PitchRollSource> PitchRollSourceRemoved;

        /// <summary>
        /// Should trigger the event that a data source was removed.
        /// </summary>
        /// <param name="item">Should always be the data source removed.</param>
        public void NotifyPitchRollSourceRemoved(PitchRollSource item)
        {
            PitchRollSourceRemoved?.Invoke(this, item);
        }

        /// <summary>
        /// Sets up the average draft data source and loads all sources.
        /// </summary>
        public override void Load()
        {
            // Set up Static Draft data source.
            averageDraftDataSource = DataSource<ElevationObservation>.Create(UniqueName.CreateForNamespace(Id, AverageDraftDataSourceId, AverageDraftDataSourceId));

            // The configuration dialog opened from the published source edits this whole
            // calculation.
            averageDraftDataSource.CreateConfigurationContext =
                () => { return new ConfigureStaticDraftCalculationViewModel(this, DialogButtons.Ok); };
            averageDraftDataSource.DeactivateConfigurationContext = (vm) => { };
            dataSource.AddChild(averageDraftDataSource);

            // Perform loading logic for each source
            pitchRollDataProvider.Load();
            foreach (var item in draftSources)
            {
                item.Load();
            }
        }

        /// <summary>
        /// Called after all the sources have been loaded.
        /// </summary>
        public override void OnLoaded()
        {
            pitchRollDataProvider.OnLoaded();
            // Perform on-loaded logic for each source
            foreach (var item in draftSources)
            {
                item.OnLoaded();
                // Subscribing only after OnLoaded; Unload unsubscribes in the same loop before
                // unloading each source.
                item.NewObservation += OnDraftSourceNewObservation;
            }
            StartTimer();
        }

        /// <summary>
        /// Unloads all of the sources that have been loaded.
        /// </summary>
        public override void Unload()
        {
            // The timer is stopped before the sources unload so a tick does not read sources being
            // torn down.
            StopTimer();
            pitchRollDataProvider.Unload();
            foreach (var item in draftSources)
            {
                item.NewObservation -= OnDraftSourceNewObservation;
                item.Unload();
            }
        }

        /// <summary>
        /// Called after all the sources have been unloaded.
        /// </summary>
        public override void OnUnloaded()
        {
            pitchRollDataProvider.OnUnloaded();
            foreach (var item in draftSources)
            {
                item.OnUnloaded();
            }
        }

        /// <summary>
        /// Adds an instance of a draft source.
        /// </summary>
        /// <param name="item">Draft source item to add.</param>
        public void AddDraftSource(ElevationSource item)
        {
            try
            {
                // The source is added to the list only after Load, OnLoaded and subscription
                // succeed; a failure leaves the list unchanged.
                item.Load();
                item.OnLoaded();

                item.NewObservation += OnDraftSourceNewObservation;

                draftSources.Add(item);
                NotifyDraftSourceAdded(item);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Failed to add draft source: {0}", e.Message));
            }
        }

        /// <summary>
        /// Removes an instance of a draft source.
        /// </summary>
        /// <param name="item">Draft source item to remove.</param>
        public void RemoveDraftSource(ElevationSource item)
        {
            try
            {
                item.Unload();
                item.OnUnloaded();

                item.NewObservation -= OnDraftSourceNewObservation;

                draftSources.Remove(item);
                NotifyDraftSourceRemoved(item);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Failed to add remove draft source: {0}", e.Message));
            }
        }

        /// <summary>
        /// Updates the draft sources with a list of data sources
        /// </summary>
        /// <param name="items">New list of sources</param>
        public void UpdateDraftSources(IEnumerable<ElevationSource> items)
        {
            // Add sources
            foreach (var item in items)
            {
                if (!draftSources.Contains(item))
                {
                    AddDraftSource(item);
                }
            }

            // Remove sources
            foreach (var item in draftSources.ToList())
            {
                // items is enumerated once per existing source, so a lazily evaluated sequence is
                // re-run each time.
                if (!items.Contains(item))
                {
                    RemoveDraftSource(item);
                }
            }
        }

        /// <summary>
        /// Adds an instance of a pitch/roll source.
        /// </summary>
        /// <param name="item">Pitch/roll source item to add.</param>
        public void AddPitchRollSource(PitchRollSource item)
        {
            try
            {
                item.Load();
                item.OnLoaded();

                pitchRollDataProvider.AddObservationSource(item);
                NotifyPitchRollSourceAdded(item);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Failed to add pitch/roll source: {0}", e.Message));
            }
        }

        /// <summary>
        /// Removes an instance of a pitch/roll source.
        /// </summary>
        /// <param name="item">Pitch/roll source item to remove.</param>
        public void RemovePitchRollSource(PitchRollSource item)
        {
            try
            {
                item.Unload();
                item.OnUnloaded();

                pitchRollDataProvider.RemoveObservationSource(item);
                NotifyPitchRollSourceRemoved(item);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Failed to add remove pitch/roll source: {0}", e.Message));
            }
        }

        private void StartTimer()
        {
            // Stopping first keeps at most one live timer when OnLoaded or UpdateInterval starts
            // it again.
            StopTimer();
            updateTimer = new Timer(TimerTick, null, UpdateInterval, UpdateInterval);
        }

        private void StopTimer()
        {
            var timer = updateTimer;
            // Only the caller that swaps the field to null disposes the timer, so concurrent stops
            // never dispose it twice.
            if (timer != null && Interlocked.CompareExchange(ref updateTimer, null, timer) == timer)
                timer.Dispose();
        }

        private void TimerTick(object state)
        {
            // Skip this tick if the previous one is still running; timer callbacks can overlap on
            // thread-pool threads when a calculation takes longer than the interval.
            if (Interlocked.CompareExchange(ref calculationInProgress, 1, 0) == 0)
            {
                try
                {
                    // Clearing the flag before reading means an observation arriving
                    // mid-calculation sets it again and is picked up on the next tick rather than
                    // lost.
                    if (Interlocked.Exchange(ref hasNewData, 0) == 1)
                    {
                        double totalMetres = 0;
                        int itemCounts = 0;
                        double totalSigmaMetresSquared = 0;
                        // The published time is the newest among the contributing observations,
                        // not the tick time.
                        TimeSpan lastObservationTime = TimeSpan.MinValue;

                        foreach (var draftSource in draftSources)
                        {
                            if (draftSource.IsValid)
                            {
                                totalMetres += draftSource.CurrentObservation.Corrected.Elevation.Metres;
                                totalSigmaMetresSquared += Math.Pow(draftSource.CurrentObservation.Corrected.SigmaElevation.Metres, 2);
                                itemCounts++;

                                if (draftSource.CurrentObservation.SystemTime > lastObservationTime)
                                {
                                    lastObservationTime = draftSource.CurrentObservation.SystemTime;
                                }
                            }
                        }

                        // With no valid source nothing is published, so the last published average
                        // remains current downstream.
                        if (itemCounts > 0)
                        {
                            // Example: drafts 4.0 m and 4.2 m with sigmas 0.03 m and 0.04 m give
                            // 4.1 m and sqrt((0.0009 + 0.0016) / 2) ≈ 0.035 m, a root-mean-square
                            // sigma rather than a propagated one.
                            double averageMetres = totalMetres / itemCounts;
                            double averageSigmaMetres = Math.Sqrt(totalSigmaMetresSquared / itemCounts);
                            averageDraftDataSource.PublishObservation(new ElevationObservation(lastObservationTime,
                                Length.FromMetres(averageMetres),
                                Length.FromMetres(averageSigmaMetres)));
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    Interlocked.Exchange(ref calculationInProgress, 0);
                }
            }
        }

        private void OnDraftSourceNewObservation(object sender, EventArgs<CorrectedObservation<ElevationObservation>> e)
        {
            Interlocked.Exchange(ref hasNewData, 1);
        }
    }
}
