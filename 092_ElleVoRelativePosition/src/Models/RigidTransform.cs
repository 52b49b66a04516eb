/*
 * Produces a transformed body state: position, heading, elevation and pitch/roll from a configured
 * body-state source collect in a snapshot, while each reference point's readings in both
 * geographic systems collect in a cache keyed by reference. Every half second, once two or more
 * references have reported and the snapshot has a valid position and heading, the timer fits a
 * RigidTransformState around the body position and publishes the transformed body on its own
 * source. OnLoaded applies the config before starting the timer, and Unload stops the timer and
 * releases the observer and references.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Calculations.Models;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.RelativePosition.ViewModels;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;
using System.Threading;
using ElleVo.Common.Units;

namespace ElleVo.RelativePosition.Models
{
    class RigidTransform : ICalculation
    {
        internal static readonly string CalculationType = "RigidTransform";
        internal static readonly string CalculationTypeDisplayName = "Rigid Transform (Geographic)";
        internal static readonly string CalculationDescription = "Transforms a dynamic body using a rigid transformation from one geographic system to another";

        #region BodyStateSnapShot Class

        /// <summary>
        /// Latest body observations gathered by the observer callbacks between timer ticks; each
        /// successful tick replaces the instance, so a snapshot feeds at most one calculation.
        /// </summary>
        class BodyStateSnapShot
        {
            public Geographic2DObservation Geographic2DObservation { get; set; }
            public ElevationObservation ElevationObservation { get; set; }
            public HeadingObservation HeadingObservation { get; set; }
            public PitchRollObservation PitchRollObservation { get; set; }
            /// <summary>
            /// Only position and heading are required; elevation and pitch/roll are optional and
            /// may be null.
            /// </summary>
            public bool IsValid()
            {
                if ((Geographic2DObservation == null) || !Geographic2DObservation.Geographic2D.IsValid)
                {
                    return false;
                }
                if ((HeadingObservation == null) || !HeadingObservation.Heading.IsValid)
                {
                    return false;
                }
                return true;
            }
            /// <summary>
            /// Transforms position then heading and returns early if either check or transform
            /// fails, so nothing is published unless both transformed values are valid.
            /// </summary>
            public void PublishBodyState(BodyStateDataSource bodyStateDataSource, RigidTransformState rigidTransformState)
            {
                if ((Geographic2DObservation == null) || Geographic2DObservation.Geographic2D.IsInvalid)
                {
                    return;
                }
                if ((HeadingObservation == null) || HeadingObservation.Heading.IsInvalid)
                {
                    return;
                }

                var observation = new BodyState();

                // Geographic2D.Invalid comes back if the state has no fit or the projection fails.
                var geographic2D = rigidTransformState.Transform(Geographic2DObservation.Geographic2D);

                if (!geographic2D.IsValid)
                {
                    return;
                }

                // Keeps the original SystemTime so the transformed position is stamped with its
                // measurement time.
                var geographic2DObservation = new Geographic2DObservation(Geographic2DObservation.SystemTime, geographic2D);
                observation.SetGeographic2DObservation(geographic2DObservation);

                // Adds the fitted z-axis rotation, e.g. a heading of 10° with a 2° rotation
                // becomes 12°.
                var azimuth = rigidTransformState.TransformHeading(HeadingObservation.Heading);

                if (!azimuth.IsValid)
                {
                    return;
                }

                var azimuthObservation = new HeadingObservation(HeadingObservation.SystemTime, azimuth);
                observation.SetHeadingObservation(azimuthObservation);

                //Forward Observations                
                bodyStateDataSource.PublishObservation(azimuthObservation);
                // Pitch/roll and elevation are forwarded as received, with no rotation applied.
                if (PitchRollObservation != null)
                {
                    observation.SetPitchRollObservation(PitchRollObservation);
                    bodyStateDataSource.PublishObservation(PitchRollObservation);
                }
                if (ElevationObservation != null)
                {
                    observation.SetElevationObservation(ElevationObservation);
                    bodyStateDataSource.PublishObservation(ElevationObservation);
                }
                bodyStateDataSource.PublishObservation(geographic2DObservation);
            }
        }

        #endregion

        /// <summary>
        /// Routes body observations from the source chosen by UpdateConfig into the snapshot; set
        /// to null by Unload.
        /// </summary>
        BodyForwardingObserver bodyStateObserver;
        readonly List<RigidTransformReference> referencePoints;
        readonly DataSource referencePointsDataSource;
        Timer updateTimer;
        /// <summary>
        /// 0 when idle, 1 while a tick is computing; swapped atomically in TimerTick.
        /// </summary>
        int calculationInProgress = 0;
        BodyStateSnapShot bodyStateSnapShot = new BodyStateSnapShot();
        /// <summary>
        /// Latest event per reference; repeated updates from one reference overwrite its entry, and
        /// a successful tick clears all entries, so each calculation needs two references that
        /// reported since the previous one.
        /// </summary>
        readonly ConcurrentDictionary<RigidTransformReference, ReferencePointEventArgs> referenceObsCache = new ConcurrentDictionary<RigidTransformReference, ReferencePointEventArgs>();

        readonly BodyStateDataSource bodyStateDataSource;

        public RigidTransform(Guid id)
        {
            Id = id;
            Name = CalculationTypeDisplayName;

            Config = new RigidTransformConfig();

            DataSource = DataSourceFactory.Create(this);

            bodyStateDataSource = DataSourceFactory.CreateBodyStateSource(UniqueName.CreateForNamespace(Id, "BodyState", "BodyState (Transformed)"), 30);
            DataSource.AddChild(bodyStateDataSource);
            referencePointsDataSource = DataSource.AddChild("ReferencePoints", "Reference Points", null);

            // Each callback only stores the observation in the current snapshot; the work is
            // deferred to the timer.
            bodyStateObserver = new BodyForwardingObserver
            {
                Geographic2DObservationNotification = OnBodyGeographic2DObservation,
                ElevationObservationNotifcation = OnBodyElevationObservation,
                HeadingObservationNotification = OnBodyHeading2DObservation,
                PitchRollObservationNotification = OnBodyPitchRollObservation

            };

            referencePoints = new List<RigidTransformReference>();

            ViewModelFactory = new RigidTransformViewModelFactory(this);

        }

        /// <summary>
        /// Reads the Id attribute as a Guid, which throws if the attribute is missing; the config
        /// is parsed but not applied until OnLoaded or ApplyConfig.
        /// </summary>
        public RigidTransform(XElement element) : this((Guid)element.Attribute("Id"))
        {
            Config.FromXElement(element);
        }

        /// <summary>
        /// Appends to the list only; unlike AddReferencePoint it neither subscribes to Updated nor
        /// attaches the reference's DataSource.
        /// </summary>
        public RigidTransform WithReferences(params RigidTransformReference[] values)
        {
            referencePoints.AddRange(values);
            return this;
        }

        public XElement ToXElement(XName name)
        {
            var element = Config.ToXElement(name);
            element.Add(
                new XAttribute("Version", 1.0),
                new XAttribute("Type", CalculationType),
                new XAttribute("Id", Id)
                );
            return element;
        }

        /// <summary>
        /// Parses into the current Config and then rewires the body source and the reference
        /// points.
        /// </summary>
        public void ApplyConfig(XElement element)
        {
            Config.FromXElement(element);
            UpdateConfig(Config);
        }

        #region ICalculation Interface

        public Guid Id { get; private set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Color Color { get; set; }
        public DataSource DataSource { get; private set; }
        public TextItem TextItem { get; private set; }
        public RigidTransformConfig Config { get; private set; }
        public ICalculationViewModelFactory ViewModelFactory { get; private set; }

        #endregion

        /// <summary>
        /// Returns the live list, not a copy; AddReferencePoint and RemoveReferencePoint change it
        /// under a lock.
        /// </summary>
        public IReadOnlyList<RigidTransformReference> ReferencePoints { get { return referencePoints; } }

        #region Internals

        public RigidTransformState RigidTransformState { get; private set; }

        public event EventHandler ConfigChanged;

        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        void OnBodyGeographic2DObservation(Geographic2DObservation observation)
        {
            bodyStateSnapShot.Geographic2DObservation = observation;
        }

        void OnBodyElevationObservation(ElevationObservation observation)
        {
            bodyStateSnapShot.ElevationObservation = observation;
        }

        void OnBodyHeading2DObservation(HeadingObservation observation)
        {
            bodyStateSnapShot.HeadingObservation = observation;
        }

        void OnBodyPitchRollObservation(PitchRollObservation observation)
        {
            bodyStateSnapShot.PitchRollObservation = observation;
        }

        /// <summary>
        /// Senders other than RigidTransformReference are ignored; the indexer inserts or
        /// overwrites, so only the newest reading per reference is kept.
        /// </summary>
        void OnReferenceUpdated(object sender, ReferencePointEventArgs e)
        {
            var reference = sender as RigidTransformReference;
            if (reference == null)
            {
                return;
            }

            referenceObsCache[reference] = e;
        }

        #endregion

        #region IDeviceConnection Interface

        public void Load()
        {
        }

        /// <summary>
        /// Config is applied first so the observer and references are wired before ticks begin.
        /// </summary>
        public void OnLoaded()
        {
            UpdateConfig(Config);
            StartTimer();
        }

        /// <summary>
        /// The observer is nulled after disposal, so a repeated Unload skips it.
        /// </summary>
        public void Unload()
        {
            StopTimer();

            if (bodyStateObserver != null)
            {
                bodyStateObserver.Dispose();
                bodyStateObserver = null;
            }

            foreach (var referencePoint in referencePoints)
            {
                referencePoint.Cleanup();
            }
        }

        public void OnUnloaded()
        {
        }

        #endregion

        // Obseration Update Processor
        void StartTimer()
        {
            var ts = TimeSpan.FromSeconds(.5);
            StopTimer();   // ensure single timer
            updateTimer = new Timer(TimerTick, null, ts, ts);
        }

        /// <summary>
        /// CompareExchange lets only the caller that actually clears the field dispose that timer,
        /// so concurrent stops don't dispose it twice.
        /// </summary>
        void StopTimer()
        {
            var timer = updateTimer;
            if (timer != null)
            {
                if (Interlocked.CompareExchange(ref updateTimer, null, timer) == timer)
                {
                    timer.Dispose();
                }
            }
        }

        void TimerTick(object state)
        {
            // CompareExchange returns the old value; a tick runs only when it was 0, so a tick
            // that fires while another is computing is skipped.
            if (1 != Interlocked.CompareExchange(ref calculationInProgress, 1, 0))
            {
                try
                {
                    // RigidTransformState throws with fewer than two reference entries, and the
                    // body must have both position and heading.
                    if ((referenceObsCache.Count < 2) || !bodyStateSnapShot.IsValid())
                    {
                        return;
                    }

                    // Swapping in a fresh snapshot lets callbacks arriving during the calculation
                    // fill the next one.
                    var currentSnapShot = bodyStateSnapShot;
                    bodyStateSnapShot = new BodyStateSnapShot();

                    // Copied before clearing so the state fits a fixed list of reference readings.
                    var refObs = referenceObsCache.ToArray();

                    referenceObsCache.Clear();
                    // The local frame is centred on the body's current position.
                    RigidTransformState = new RigidTransformState(
                        currentSnapShot.Geographic2DObservation.Geographic2D,
                        refObs);

                    currentSnapShot.PublishBodyState(bodyStateDataSource, RigidTransformState);
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Runs on every path, including the early return, so later ticks aren't
                    // blocked.
                    Interlocked.Exchange(ref calculationInProgress, 0);
                }
            }
        }

        /// <summary>
        /// Name and the body source come from the new config; the source is found by id, which is
        /// Guid.Empty on a fresh config.
        /// </summary>
        internal void UpdateConfig(RigidTransformConfig config)
        {
            Name = config.Name;

            bodyStateObserver.DataSource = RealTimeObservationService.FindBodyStateDataSource(config.ReferenceBodyStateDataSourceId);

            UpdateReferencePoints(config);

            Config = config;
        }

        /// <summary>
        /// Full outer join by Id against the current list: e.g. current {A,B} and config {B,C} give
        /// (A,null) removed, (B,B) updated and (null,C) added. ToList fixes the pairs before the
        /// loop changes referencePoints.
        /// </summary>
        void UpdateReferencePoints(RigidTransformConfig config)
        {
            var joinedCollection = referencePoints.FullOuterJoin(config.ReferencePoints,
                (i, o) => i.Id == o.Id).ToList();

            foreach (var joinedItem in joinedCollection)
            {
                if (joinedItem.Item1 == null)
                {
                    AddReferencePoint(new RigidTransformReference(joinedItem.Item2));
                }
                else if (joinedItem.Item2 == null)
                {
                    RemoveReferencePoint(joinedItem.Item1);
                }
                else
                {
                    // Update input peers
                    joinedItem.Item1.ApplyConfig(joinedItem.Item2);
                }
            }
        }

        /// <summary>
        /// Duplicates are ignored; a new reference is subscribed to Updated so its readings reach
        /// the cache, and its DataSource is attached under the reference points node.
        /// </summary>
        void AddReferencePoint(RigidTransformReference value)
        {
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

        /// <summary>
        /// Unsubscribes so further updates from the removed reference no longer reach the cache.
        /// </summary>
        void RemoveReferencePoint(RigidTransformReference value)
        {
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
    }
}
