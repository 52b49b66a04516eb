/*
 * Fits a body frame to geographic space and publishes the body origin's position, elevation and
 * heading once a second. Each reference point reports a body-frame position paired with a
 * geographic position. UpdateConfig keeps the reference list in step with the config and
 * subscribes each added point's Updated event, which fills a per-reference cache. OnLoaded applies
 * the config before starting the timer, and Unload stops the timer and cleans up the references. A
 * tick fits only when the cache holds at least one entry per reference; it then consumes the cache
 * and builds a RigidTransformLocalState.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.BigTextView.Models;
using ElleVo.Calculations.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.MathEx;
using ElleVo.RelativePosition.ViewModels;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.RelativePosition.Models
{
    internal class RigidTransformLocal : ICalculation, IUniqueName, ILoadable
    {
        internal static readonly string CalculationType = "RigidTransformLocal";
        internal static readonly string CalculationTypeDisplayName = "Rigid Transform (Local)";
        internal static readonly string CalculationDescription = "Calculates a geographic position and azimuth using by rigidly transforming a local coordinate system (body) to an geographic system";
        /// <summary>
        /// Current reference points; its count gates each tick, and Add/RemoveReferencePoint change
        /// it under a lock on the list itself.
        /// </summary>
        private readonly List<RigidTransformLocalReference> referencePoints;
        private readonly DataSource referencePointsDataSource;
        private Timer updateTimer;
        /// <summary>
        /// 0 when idle and 1 while a tick runs; Interlocked sets it so overlapping timer callbacks
        /// skip instead of fitting twice at once.
        /// </summary>
        private int calculationInProgress;
        private readonly DataSource<Geographic2DObservation> geographic2DataSource;
        private readonly DataSource<ElevationObservation> elevationDataSource;
        private readonly DataSource<HeadingObservation> headingDataSource;
        /// <summary>
        /// Latest observation per reference, keyed by the reference so a newer report replaces an
        /// older one. OnReferenceUpdated fills it and each fitting tick empties it, so every fit
        /// waits for fresh reports.
        /// </summary>
        private readonly ConcurrentDictionary<RigidTransformLocalReference,ReferencePointLocalEventArgs> referenceObsCache = new ConcurrentDictionary<RigidTransformLocalReference, ReferencePointLocalEventArgs>();

        public RigidTransformLocal(Guid id)
        {
            Id = id;
            Name = CalculationTypeDisplayName;
            Config = new RigidTransformLocalConfig();
            DataSource = DataSourceFactory.Create(this);
            // Results node with origin position, origin elevation and heading children that
            // TimerTick publishes to; reference data sources are attached under the separate
            // reference points node.
            DataSource resultsDataSource = DataSource.AddChild("ResultsBodyToReference", "Results (Body to Reference)", null);
            geographic2DataSource = resultsDataSource.AddChild<Geographic2DObservation>("Geographic2DObservationOrigin", "Geographic2D (Origin)", null);
            elevationDataSource =resultsDataSource.AddChild<ElevationObservation>("ElevationObservationOrigin", "Elevation (Origin)", null);
            headingDataSource = resultsDataSource.AddChild<HeadingObservation>("HeadingObservation", "Heading", null);
            referencePointsDataSource = DataSource.AddChild("ReferencePoints", "Reference Points", null);
            referencePoints = new List<RigidTransformLocalReference>();
            ViewModelFactory = new RigidTransformLocalViewModelFactory(this);
        }
        
        /// <summary>
        /// The Id comes from the Id attribute that ToXElement writes, and the Guid cast throws if
        /// it is missing. References are not built here; OnLoaded builds them from Config through
        /// UpdateConfig.
        /// </summary>
        public RigidTransformLocal(XElement element)
            : this((Guid)element.Attribute("Id"))
        {
            Config.FromXElement(element);
        }
        
        /// <summary>
        /// Appends straight to the list and returns this, so it can follow an object initializer as
        /// the factory does.
        /// </summary>
        public RigidTransformLocal WithReferences(params RigidTransformLocalReference[] values)
        {
            referencePoints.AddRange(values);
            return this;
        }

        #region IXmlConfiguration

        public XElement ToXElement(XName name)
        {
            // Config writes its own content; Type lets the factory choose this class and Id lets
            // the XElement constructor restore the same identity.
            XElement element = Config.ToXElement(name);
            element.Add(new XAttribute("Version", 1.0));
            element.Add(new XAttribute("Type", CalculationType));
            element.Add(new XAttribute("Id", Id));
            return element;
        }

        public void ApplyConfig(XElement element)
        {
            // Config is changed in place and then passed to UpdateConfig, which renames the
            // calculation and adds, removes or updates references to match it.
            Config.FromXElement(element);
            UpdateConfig(Config);
        }

        #endregion IXmlConfiguration

        #region IUniqueName

        public Guid Id { get; private set; }
        public string Name { get; set; }

        #endregion IUniqueName

        #region IDescription

        public string? Description { get; set; }

        #endregion IDescription
        
        #region IColorable

        public Color Color { get; set; }

        #endregion IColorable

        #region IDataSource

        public DataSource DataSource { get; private set; }

        #endregion IDataSource

        #region ITextSource

        public TextItem TextItem { get; private set; }
        
        #endregion

        #region ICalculation

        public RigidTransformLocalConfig Config { get; private set; }

        public ICalculationViewModelFactory ViewModelFactory { get; private set; }

        public IReadOnlyList<RigidTransformLocalReference> ReferencePoints => referencePoints;
        
        public RigidTransformLocalState RigidTransformLocalState { get; private set; }
        
        public event EventHandler ConfigChanged;

        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnReferenceUpdated(object sender, ReferencePointLocalEventArgs e)
        {
            // Reports from senders that are not reference points are dropped; this runs for each
            // reference that AddReferencePoint subscribed.
            if (sender is RigidTransformLocalReference referencePoint)
            {
                referenceObsCache[referencePoint] = e;
            }
        }

        #endregion ICalculation
        
        #region Load/Unload

        public void Load()
        {
            // NOP
        }

        public void OnLoaded()
        {
            // The config is applied before the timer starts, so the references exist and are
            // subscribed before the first tick checks the cache.
            UpdateConfig(Config);
            StartTimer();
        }

        public void Unload()
        {
            StopTimer();
            foreach (var referencePoint in referencePoints)
            {
                referencePoint.Cleanup();
            }
        }

        public void OnUnloaded()
        {
        }

        #endregion Load/Unload

        #region Timer Loop

        private void StartTimer()
        {
            // Stopping first keeps at most one timer; the first tick comes one second after start
            // and then every second.
            var updateInterval = TimeSpan.FromSeconds(1);
            StopTimer();
            updateTimer = new Timer(TimerTick, null, updateInterval, updateInterval);
        }

        private void StopTimer()
        {
            var localUpdate = updateTimer;
            if (localUpdate != null)
            {
                // Only the caller that swaps the field from this timer to null disposes it, so
                // racing stops dispose it once.
                if (Interlocked.CompareExchange(ref updateTimer, null, localUpdate) == localUpdate)
                {
                    localUpdate.Dispose();
                }
            }
        }

        private void TimerTick(object state)
        {
            // A tick that finds the flag at 1 returns at once instead of waiting.
            if (Interlocked.CompareExchange(ref calculationInProgress, 1, 0) == 0)
            {
                try
                {
                    // Fits only once the cache has at least one entry per reference; otherwise the
                    // cache is kept for the next tick.
                    if (referenceObsCache.Count < referencePoints.Count)
                    {
                        return;
                    }
                    
                    // Snapshot then clear, so the next fit needs new reports from all references.
                    // With no references, the empty snapshot reaches the state constructor, which
                    // throws for fewer than two items, and the catch below discards it.
                    var observations = referenceObsCache.ToArray();
                    referenceObsCache.Clear();

                    RigidTransformLocalState = new RigidTransformLocalState(observations, Config.Solve3D);
                    // The heading is the geodesic bearing from the transformed Engineering3D.Zero
                    // to a point 10 m along the body's +Y axis.
                    var origin = RigidTransformLocalState.Transform(Engineering3D.Zero);
                    var origin2D = new Geographic2D(origin.Lat, origin.Lon, Geodesy.Instance.Working.Geog2DCrsCode);
                    var headingRef = RigidTransformLocalState.Transform(new Engineering3D(Length.FromMetres(0), Length.FromMetres(10), Length.FromMetres(0)));

                    // Transform returns Geographic3D.Invalid when it has no fit or its conversion
                    // throws, which stops publishing here.
                    if (origin2D.IsValid && headingRef.IsValid)
                    {
                        // All three outputs share one timestamp taken after the fit.
                        var observationTime = TimeController.SystemNow;
                        geographic2DataSource.Publish(new Geographic2DObservation(observationTime, origin2D));
                        
                        if (origin.Elevation.IsValid)
                        {
                            elevationDataSource.Publish(new ElevationObservation(observationTime, origin.Elevation));
                        }

                        var rangeBearing = Geodesy.Instance.Working.Inverse(origin2D, headingRef);
                        if (rangeBearing.Bearing.IsValid)
                        {
                            headingDataSource.Publish(new HeadingObservation(observationTime, rangeBearing.Bearing));
                        }
                    }
                }
                catch (Exception)
                {
                    // NOP
                }
                finally
                {
                    // Reset in finally, so a fit that throws does not block later ticks.
                    Interlocked.Exchange(ref calculationInProgress, 0);
                }
            }
        }

        #endregion Timer Loop
        
        #region Fixit

        internal void UpdateConfig(RigidTransformLocalConfig config)
        {
            Name = config.Name;
            UpdateReferencePoints(config);
            // Assigned last, after the reference list has been matched to the new config.
            Config = config;
        }

        private void UpdateReferencePoints(RigidTransformLocalConfig config)
        {
            // References are matched by Id across the current list and the config's list. A null
            // valueConfig builds and adds a reference from valueModel, and a null valueModel
            // removes valueConfig. Otherwise valueModel is applied to valueConfig.
            var pairs = referencePoints.FullOuterJoin(config.ReferencePoints, (i, o) => i.Id == o.Id).ToList();
            foreach (var (valueConfig, valueModel) in pairs)
            {
                if (valueConfig == null)
                {
                    AddReferencePoint(new RigidTransformLocalReference(valueModel));
                }
                else if (valueModel == null)
                {
                    RemoveReferencePoint(valueConfig);
                }
                else
                {
                    valueConfig.ApplyConfig(valueModel);
                }
            }
        }

        private void AddReferencePoint(RigidTransformLocalReference value)
        {
            // Duplicates are ignored and only the list change is locked. The reference's reports
            // are then routed to the cache, and its data source appears under the reference points
            // node.
            if (referencePoints.Contains(value))
            {
                return;
            }

            lock (referencePoints)
            {
                referencePoints.Add(value);
            }

            value.Updated += OnReferenceUpdated;
            referencePointsDataSource.AddChild(value.DataSource);
        }
        
        private void RemoveReferencePoint(RigidTransformLocalReference value)
        {
            // Unknown references are ignored; removal also detaches the handler and the data
            // source.
            if (!referencePoints.Contains(value))
            {
                return;
            }

            lock (referencePoints)
            {
                referencePoints.Remove(value);
            }

            value.Updated -= OnReferenceUpdated;
            referencePointsDataSource.RemoveChild(value.DataSource);
        }

        #endregion Fixit
    }
}
