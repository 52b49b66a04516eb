/*
 * Runs a Kalman filter on a timer. It fuses horizontal position and velocity observations into a
 * body state, then republishes that state together with elevation, heading, pitch/roll and derived
 * vertical speed to child data sources. The constructors set defaults and read saved settings.
 * Load builds the data source tree, and OnLoaded starts the timer. Each tick, DoUpdate propagates
 * the filter, applies any newer position and then any newer in-bounds velocity, and hands the
 * result to PublishBodyState. StartTimer is the only place where settings are copied into the
 * filter, which is why changing a filter property stops and restarts the timer. When the filter is
 * disabled, raw observations are copied straight into the body state instead of being filtered.
 */
using ElleVo.Calculations.ViewModels;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Filters;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Xml.Linq;
using System.Threading;
using ElleVo.Common.Charts;

namespace ElleVo.Calculations.Models
{
    /// <summary>
    /// Exposes the body state through the provider interfaces, and the vertical speed smoothing
    /// through IHaveVerticalSpeedFilter.
    /// </summary>
    public class HorizontalKalmanFilterCalculationAdapter : Calculation, IBodyStateObservationProvider, IUniqueName, IHorizontalKalmanFilterObservationProvider, IHaveVerticalSpeedFilter
    {
        /// <summary>
        /// Serves both as the default Name and as the Type attribute written by ToXElement.
        /// </summary>
        private const string DefaultName = "Kalman";
        /// <summary>
        /// Applied to MaxRecentTimeSpan in the constructor; each input provider gets its own 30 s
        /// window instead.
        /// </summary>
        private static TimeSpan DefaultMaxRecentTimeSpan = TimeSpan.FromSeconds(60);
        /// <summary>
        /// Copied into updateInterval by the constructor, and used by the XML constructor when the
        /// UpdateInterval attribute is absent.
        /// </summary>
        private TimeSpan DefaultFilterUpdateInterval = TimeSpan.FromMilliseconds(500);
        /// <summary>
        /// Shared default for both the position and the velocity error multipliers.
        /// </summary>
        private static double DefaultPositonMultiplier = 1;
        /// <summary>
        /// Default spectral density, which StartTimer hands to the filter as S.
        /// </summary>
        private static double DefaultPSD = 0.1;                
        /// <summary>
        /// DoUpdate ignores a velocity observation when its horizontal magnitude is not below this
        /// limit. 30 knots is about 15.43 m/s, so 10 m/s east with 12 m/s north (15.62 m/s) is
        /// rejected.
        /// </summary>
        public static Speed MaximumBodySpeed = Speed.FromKnots(30);
        private KalmanFilter kalmanFilter;
        /// <summary>
        /// Replaced by the state returned from the filter when filtering is enabled; mutated in
        /// place when it is disabled.
        /// </summary>
        private KalmanFilterState bodyState;
        /// <summary>
        /// Calls TimerTick every UpdateInterval; it is null while stopped, and only StartTimer and
        /// StopTimer change it.
        /// </summary>
        private System.Threading.Timer updateTimer;
        /// <summary>
        /// System time of the previous DoUpdate, used to measure deltaT; StopTimer clears it so the
        /// first tick after a restart uses UpdateInterval.
        /// </summary>
        private TimeSpan? timeSpanOfLastOnTick;
        /// <summary>
        /// SystemTime of the last position observation actually applied;
        /// AgeOfLastAppliedPositionObservation is measured from it.
        /// </summary>
        private TimeSpan? lastAppliedPositionSystemTime;
        /// <summary>
        /// SystemTime of the last velocity observation applied; AgeOfLastAppliedVelocityObservation
        /// is measured from it.
        /// </summary>
        private TimeSpan? lastAppliedVelocitySystemTime;
        private BodyStateDataSource bodyStateDataSource;
        private DataSource inputDataSource;
        private ObservationProvider<Geographic2DObservation> geographic2DDataProvider;
        private ObservationProvider<ElevationObservation> elevationDataProvider;
        private ObservationProvider<HeadingObservation> headingDataProvider;
        private ObservationProvider<PitchRollObservation> pitchRollDataProvider;
        private ObservationProvider<VelocityHorizontalObservation> velocityHorizontalDataProvider;
        
        private ConcurrentQueue<KalmanFilterState> recentStates;

        private Length positionResidual;
        private Speed velocityEastEstimate;
        private Speed velocityNorthEstimate;

        private bool enableFilter;
        private TimeSpan updateInterval;
        private double kalmanPositionErrorMultiplier;
        private double kalmanVelocityErrorMultiplier;
        private double kalmanPsd;

        private bool customAccuracy;
        private Length positionAccuracy;
        
        /// <summary>
        /// Counts ticks without a new position; DoUpdate resets it to zero once it passes 32000.
        /// </summary>
        private int intervalsWithNoPositions;
        /// <summary>
        /// Counts new velocity observations that arrived while the body position was invalid;
        /// wrapped at 32000 like the others.
        /// </summary>
        private int intervalsWithNoVelocities;
        private int dataOutOfBounds;
        /// <summary>
        /// Holds 0 or 1, swapped with Interlocked so that only one TimerTick runs DoUpdate at a
        /// time.
        /// </summary>
        private int updateInProgress;
        /// <summary>
        /// SystemTime of the last position observation consumed; a position is applied only when it
        /// is strictly later. It starts at zero, so the first observation with a positive time
        /// passes.
        /// </summary>
        private TimeSpan lastGeoTime;
        /// <summary>
        /// SystemTime of the last velocity observation consumed, with the same strictly-later rule
        /// as lastGeoTime.
        /// </summary>
        private TimeSpan lastVelTime;

        /// <summary>
        /// Exponential moving average (period 10) that smooths the vertical speed obtained by
        /// differencing elevations.
        /// </summary>
        private IFilterStrategy zSpeedFilter;
        private UpdatedDataPublisher<Geographic2DObservation> FilteredGeographic2DPublisher;
        private UpdatedDataPublisher<VelocityHorizontalObservation> FilteredVelocityHorizontalPublisher;
        private UpdatedDataPublisher<VelocityVerticalObservation> FilteredVelocityVerticalPublisher;
        /// <summary>
        /// Previous elevation observation that UpdateVerticalVelocity differences against; it is
        /// replaced on every call.
        /// </summary>
        private ElevationObservation prevElevationObs;
        
        /// <summary>
        /// Sets every default and creates the five input providers, but does not start the timer;
        /// that waits for OnLoaded or a property change.
        /// </summary>
        public HorizontalKalmanFilterCalculationAdapter(Guid id) : base(id)
        {
            Name = DefaultName;
            bodyState = new KalmanFilterState();
            timeSpanOfLastOnTick = null;
            lastAppliedPositionSystemTime = null;
            lastAppliedVelocitySystemTime = null;
            updateInterval = TimeSpan.FromMilliseconds(DefaultFilterUpdateInterval.TotalMilliseconds);
            dataSource = NavViewCore.Observations.DataSourceFactory.Create(this);
            viewModelFactory = new ViewModels.KalmanFilterCalcViewModelFactory(this);

            
            // The configuration dialog for this data source shows OK and Cancel, whereas the body
            // state source built in Load uses a dialog without buttons.
            dataSource.CreateConfigurationContext = () => { return new EditKalmanFilterCalculationAdapterViewModel(this, DialogButtons.Ok | DialogButtons.Cancel); };
            dataSource.DeactivateConfigurationContext = (o) => { (o as IDisposable).Dispose(); };
            dataSource.ViewConfigurationContext = () => { return new StatusHorizontalKalmanFilterAdapterViewModel(this); };
            MaxRecentTimeSpan = DefaultMaxRecentTimeSpan;

            // Every input provider keeps 30 s of recent observations unless its XML overrides
            // that.
            var timeSpan = TimeSpan.FromSeconds(30);
            geographic2DDataProvider = new ObservationProvider<Geographic2DObservation>(this) { Name = "Geographic2D", MaxRecentTimeSpan = timeSpan };
            velocityHorizontalDataProvider = new ObservationProvider<VelocityHorizontalObservation>(this) { Name = "VelocityHorizontal", MaxRecentTimeSpan = timeSpan };
            elevationDataProvider = new ObservationProvider<ElevationObservation>(this) { Name = "Elevation", MaxRecentTimeSpan = timeSpan };
            headingDataProvider = new ObservationProvider<HeadingObservation>(this) { Name = "Heading", MaxRecentTimeSpan = timeSpan };
            pitchRollDataProvider = new ObservationProvider<PitchRollObservation>(this) { Name = "Pitch/Roll", MaxRecentTimeSpan = timeSpan };

            kalmanPositionErrorMultiplier = DefaultPositonMultiplier;
            kalmanVelocityErrorMultiplier = DefaultPositonMultiplier;
            kalmanPsd = DefaultPSD;
            // Innovation rejection starts enabled at level 2.7; only the on/off flag reaches the
            // filter in StartTimer, while the level is persisted.
            EnableInnovationRejection = true;
            InnovationRejectionLevel = 2.7;
            CustomAccuracy = false;
            PositionAccuracy = Length.FromMetres(5.0);
            CustomSpeedAccuracy = false;
            VelocityAccuracy = Speed.FromMetersPerSecond(0.25);
            zSpeedFilter = new EMAFilterStrategy(10);
            enableFilter = true;
            kalmanFilter = new KalmanFilter();
            // Starting these as Invalid makes the two AgeOfLastApplied properties return 99 s
            // until real observations are applied.
            LastAppliedPositionObservation = Geographic2D.Invalid;
            VelocityEastObservation = Speed.Invalid;
            VelocityNorthObservation = Speed.Invalid;
            updateInterval = TimeSpan.FromMilliseconds(DefaultFilterUpdateInterval.TotalMilliseconds);
            recentStates = new ConcurrentQueue<KalmanFilterState>();
            FilteredVelocityHorizontalPublisher = new UpdatedDataPublisher<VelocityHorizontalObservation>();
            FilteredVelocityVerticalPublisher = new UpdatedDataPublisher<VelocityVerticalObservation>();
            FilteredGeographic2DPublisher = new UpdatedDataPublisher<Geographic2DObservation>();

        }

        /// <summary>
        /// Builds from saved XML by first running the Guid constructor with the Id attribute; a
        /// missing Id makes the explicit XAttribute-to-Guid cast throw.
        /// </summary>
        public HorizontalKalmanFilterCalculationAdapter(XElement xElement) : this( (Guid)xElement.Attribute("Id"))
        {
            Name = xElement.GetElementValue<string>("Name", DefaultName);
            // Writes the fields rather than the properties, so loading settings never triggers the
            // stop/reset/start sequence in the property setters.
            enableFilter = xElement.GetAttributeValue<bool>("EnableFilter", true);
            double updateIntervalMs = xElement.GetAttributeValue<double>("UpdateInterval", DefaultFilterUpdateInterval.TotalMilliseconds);
            // The Gain attribute holds the position error multiplier, and GainVelocity holds the
            // velocity one.
            kalmanPositionErrorMultiplier = xElement.GetAttributeValue<double>("Gain", DefaultPositonMultiplier);
            kalmanVelocityErrorMultiplier = xElement.GetAttributeValue<double>("GainVelocity", DefaultPositonMultiplier);
            // The attribute named S holds the filter's spectral density.
            kalmanPsd = xElement.GetAttributeValue<double>("S", DefaultPSD);
            EnableInnovationRejection = xElement.GetAttributeValue<bool>("Reject", true);
            InnovationRejectionLevel = xElement.GetAttributeValue<double>("RejectionLevel", 2.7);
            // The interval is stored in milliseconds, so 500 in the XML gives a 0.5 s tick.
            updateInterval = TimeSpan.FromMilliseconds(updateIntervalMs);
            geographic2DDataProvider.FromXElement(xElement.Element("Geographic2D"));
            velocityHorizontalDataProvider.FromXElement(xElement.Element("VelocityHorizontal"));
            elevationDataProvider.FromXElement(xElement.Element("Elevation"));
            headingDataProvider.FromXElement(xElement.Element("Heading"));
            pitchRollDataProvider.FromXElement(xElement.Element("PitchRoll"));
            // CustomAccuracies is optional; when it is missing, the constructor's 5 m and 0.25 m/s
            // defaults and the disabled flags remain.
            XElement customAccuraciesXElement = xElement.Element("CustomAccuracies");
            if (customAccuraciesXElement != null)
            {
                CustomAccuracy = customAccuraciesXElement.GetAttributeValue<bool>("ApplyCustomPosition", false);
                CustomSpeedAccuracy = customAccuraciesXElement.GetAttributeValue<bool>("ApplyCustomSpeed", false);
                PositionAccuracy = new Length(customAccuraciesXElement.Element("Position"));
                VelocityAccuracy = new Speed(customAccuraciesXElement.Element("Velocity"));
            }
            zSpeedFilter.FromXElement(xElement.Element("ZSpeedFilter"));
        }

        /// <summary>
        /// Writes the same attribute and element names that the XML constructor reads, so a saved
        /// adapter reloads with its settings; Version and Type are written for the reader of the
        /// file.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var result = new XElement(name,
                                      new XAttribute("Version", 1.0),
                                      new XAttribute("Type", DefaultName),
                                      new XAttribute("Id", Id),
                                      new XAttribute("UpdateInterval", UpdateInterval.TotalMilliseconds),
                                      new XAttribute("Gain", KalmanPositionErrorMultiplier),
                                      new XAttribute("GainVelocity", KalmanVelocityErrorMultiplier),
                                      new XAttribute("EnableFilter", EnableFilter),
                                      new XAttribute("S", kalmanPsd),
                                      new XAttribute("Reject", EnableInnovationRejection),
                                      new XAttribute("RejectionLevel", InnovationRejectionLevel),
                                      new XElement("Name", Name),
                                      Geographic2DDataProvider.ToXElement("Geographic2D"),
                                      VelocityHorizontalDataProvider.ToXElement("VelocityHorizontal"),
                                      ElevationDataProvider.ToXElement("Elevation"),
                                      HeadingDataProvider.ToXElement("Heading"),
                                      PitchRollDataProvider.ToXElement("PitchRoll"));
            // Saved as a separate element, matching the optional CustomAccuracies block the
            // constructor looks for.
            result.Add(new XElement("CustomAccuracies",
                                      new XAttribute("ApplyCustomPosition", CustomAccuracy),
                                      new XAttribute("ApplyCustomSpeed", CustomSpeedAccuracy),
                                      PositionAccuracy.ToXElement("Position"),
                                      VelocityAccuracy.ToXElement("Velocity")));
            result.Add(zSpeedFilter.ToXElement("ZSpeedFilter"));
            return result;
        }
        

        public ConcurrentQueue<KalmanFilterState> RecentStates
        {
            get
            {
                return recentStates;
            }
        }
        
        public TimeSpan MaxRecentTimeSpan
        {
            get;
            set;
        }

        public KalmanFilterState BodyState
        {
            get
            {
                return bodyState;
            }
        }

        public BodyStateDataSource BodyStateDataSource
        {
            get { return bodyStateDataSource; }
        }
            
        /// <summary>
        /// The most recent raw corrected position from the input provider, not the filtered
        /// estimate; Invalid when there is no provider, no observation or no corrected value.
        /// </summary>
        public Geographic2D LatestPositionObservation
        {
            get
            {
                if (geographic2DDataProvider != null)
                {
                    if (geographic2DDataProvider.CurrentObservation != null) // Do Observations really exist?
                    {
                        if (geographic2DDataProvider.CurrentObservation.Corrected != null) // Is there an observations?
                        {
                            return geographic2DDataProvider.CurrentObservation.Corrected.Geographic2D;
                        }
                    }

                }
                return Geographic2D.Invalid;
            }
        }
        /// <summary>
        /// Age reported by the provider's corrected observation; 99 s is returned whenever no
        /// observation is available.
        /// </summary>
        public TimeSpan AgeOfLatestPositionObservation
        {
            get
            {
                if (geographic2DDataProvider != null)
                {
                    if (geographic2DDataProvider.CurrentObservation != null) // Do Observations really exist?
                    {
                        if (geographic2DDataProvider.CurrentObservation.Corrected != null) // Is there an observations?
                        {
                            return geographic2DDataProvider.CurrentObservation.Corrected.Age;
                        }
                    }
                }
                else
                {
                    return TimeSpan.FromSeconds(99);
                }
                return TimeSpan.FromSeconds(99);
            }
        }

        public Geographic2D LastAppliedPositionObservation
        {
            get;
            set;
        }

        /// <summary>
        /// Measured from the applied observation's own SystemTime to TimeController.SystemNow; 99 s
        /// when no valid position has been applied.
        /// </summary>
        public TimeSpan AgeOfLastAppliedPositionObservation
        {
            get
            {
                if (LastAppliedPositionObservation != null)
                {
                    if (LastAppliedPositionObservation.IsValid)
                    {
                        if (lastAppliedPositionSystemTime != null)
                        {
                            return TimeController.SystemNow - lastAppliedPositionSystemTime.Value;
                        }
                    }
                }
                return TimeSpan.FromSeconds(99);
            }
        }
        public TimeSpan AgeOfLatestVelocityObservation
        {
            get
            {
                if (velocityHorizontalDataProvider != null)
                {
                    if (velocityHorizontalDataProvider.CurrentObservation != null) // Do Observations really exist?
                    {
                        if (velocityHorizontalDataProvider.CurrentObservation.Corrected != null) // Is there an observations?
                        {
                            return velocityHorizontalDataProvider.CurrentObservation.Corrected.Age;
                        }
                    }
                }
                else
                {
                    return TimeSpan.FromSeconds(99);
                }
                return TimeSpan.FromSeconds(99);
            }
        }

        /// <summary>
        /// Requires both the east and north components to be valid; otherwise 99 s is returned.
        /// </summary>
        public TimeSpan AgeOfLastAppliedVelocityObservation
        {
            get
            {
                if (VelocityEastObservation.IsValid)
                {
                    if (VelocityNorthObservation.IsValid)
                    {
                        if (lastAppliedVelocitySystemTime != null)
                        {
                            return TimeController.SystemNow - lastAppliedVelocitySystemTime.Value;
                        }
                    }
                }
                return TimeSpan.FromSeconds(99);
            }
        }
        public Length SigmaLatitudeObservation
        {
            get;
            private set;
        }

        public Length SigmaLongitudeObservation
        {
            get;
            private set;
        }

        /// <summary>
        /// Set only by PublishBodyState from the state produced on each tick.
        /// </summary>
        public Geographic2D PositionEstimate
        {
            get;
            private set;
        }
        public Length PositionResidual
        {
            get { return positionResidual; }
            private set { positionResidual = value; }
        }

        public Length SigmaLatitudeEstimate
        {
            get;
            private set;
        }
        public Length SigmaLongitudeEstimate
        {
            get;
            private set;
        }
        public Speed VelocityEastEstimate
        {
            get { return velocityEastEstimate; }
            private set { velocityEastEstimate = value; }
        }
        public Speed VelocityNorthEstimate
        {
            get { return velocityNorthEstimate; }
            private set { velocityNorthEstimate = value; }
        }
        public Speed SigmaVelocityEastEstimate
        {
            get;
            private set;
        }
        public Speed SigmaVelocityNorthEstimate
        {
            get;
            private set;
        }
        public Speed VelocityEastObservation
        {
            get;
            private set;
        }
        public Speed VelocityNorthObservation
        {
            get;
            private set;
        }
        public Speed SigmaVelocityEastObservation
        {
            get;
            private set;
        }
        public Speed SigmaVelocityNorthObservation
        {
            get;
            private set;
        }
        /// <summary>
        /// The setter stops the timer, stores the flag, and calls Reset, which restarts the timer
        /// and reinitialises the filter; the final StartTimer then stops that timer and creates a
        /// new one.
        /// </summary>
        public bool EnableFilter
        {
            get { return enableFilter; }
            set { if (enableFilter != value) { StopTimer(); enableFilter = value; Reset(); StartTimer(); } }
        }
        /// <summary>
        /// The timer period is fixed when the timer is created, so a new interval only takes effect
        /// through the stop-and-start.
        /// </summary>
        public TimeSpan UpdateInterval
        {
            get { return updateInterval; }
            set { if (updateInterval != value) { StopTimer(); updateInterval = value; StartTimer(); } }
        }
        /// <summary>
        /// StartTimer is where this value is copied into the filter, so the restart is what makes
        /// the change take effect.
        /// </summary>
        public double KalmanPositionErrorMultiplier
        {
            get { return kalmanPositionErrorMultiplier; }
            set { if (kalmanPositionErrorMultiplier != value) { StopTimer(); kalmanPositionErrorMultiplier = value; StartTimer(); } }
        }
        public double KalmanVelocityErrorMultiplier
        {
            get { return kalmanVelocityErrorMultiplier; }
            set { if (kalmanVelocityErrorMultiplier != value) { StopTimer(); kalmanVelocityErrorMultiplier = value; StartTimer(); } }
        }
        /// <summary>
        /// The setter does not restart the timer, so a new value reaches the filter only at the
        /// next StartTimer.
        /// </summary>
        public double KalmanPSD
        {
            get { return kalmanPsd; }
            set { kalmanPsd = value; }
        }
        public double InnovationRejectionLevel
        {
            get;
            set;
        }

        public bool EnableInnovationRejection
        {
            get;
            set;
        }
        /// <summary>
        /// When true and PositionAccuracy is valid, DoUpdate replaces both position sigmas with
        /// PositionAccuracy; the flag is also copied into the filter at StartTimer.
        /// </summary>
        public bool CustomAccuracy
        {
            get
            {
                return customAccuracy;
            }
            set
            {
                customAccuracy = value;
            }
        }
        public Length PositionAccuracy
        {
            get
            {
                return positionAccuracy;
            }
            set
            {
                positionAccuracy = value;
            }
        }
        /// <summary>
        /// When true and VelocityAccuracy is valid, DoUpdate replaces both velocity sigmas after
        /// clamping, so the custom value itself is not clamped.
        /// </summary>
        public bool CustomSpeedAccuracy
        {
            get;
            set;
        }

        public Speed VelocityAccuracy
        {
            get;
            set;
        }
        public ObservationProvider<Geographic2DObservation> Geographic2DDataProvider
        {
            get { return geographic2DDataProvider; }
        }
        public ObservationProvider<ElevationObservation> ElevationDataProvider
        {
            get { return elevationDataProvider; }
        }
        public ObservationProvider<HeadingObservation> HeadingDataProvider
        {
            get { return headingDataProvider; }
        }
        public ObservationProvider<PitchRollObservation> PitchRollDataProvider
        {
            get { return pitchRollDataProvider; }
        }
        public ObservationProvider<VelocityHorizontalObservation> VelocityHorizontalDataProvider
        {
            get { return velocityHorizontalDataProvider; }
        }
        /// <summary>
        /// Tri-state flags: null until a position or velocity has been processed, true after
        /// success, and false only when the exception message names the failing component.
        /// </summary>
        public bool? LatitudeStatus
        {
            get;
            set;
        }
        public bool? LongitudeStatus
        {
            get;
            set;
        }
        public bool? VelocityYStatus
        {
            get;
            set;
        }
        public bool? VelocityXStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Raised at the end of every DoUpdate with GoodData or NoData.
        /// </summary>
        public event EventHandler<EventArgs<ProviderStatus>> StatusUpdated;

        private void NotifyStatusUpdated(ProviderStatus providerStatus)
        {
            // Copies the delegate to a local so that a handler removed between the null check and
            // the call cannot cause a null invocation.
            var statusEvent = StatusUpdated;
            if (statusEvent != null)
            {
                statusEvent(this, new EventArgs<ProviderStatus>(providerStatus));
            }
        }
        /// <summary>
        /// Reports GoodData only when all four flags are true; false and null both give NoData,
        /// which is why each flag is compared with true.
        /// </summary>
        private ProviderStatus GetProviderStatus()
        {
            if (LatitudeStatus == true) // don't do reverse, leave != true test Null's properly
            {
                if (LongitudeStatus == true)
                {
                    if (VelocityXStatus == true)
                    {
                        if (VelocityYStatus == true)
                        {
                            return ProviderStatus.GoodData;
                        }
                    }
                }
            }
            return ProviderStatus.NoData;
        }
        /// <summary>
        /// Copies the current settings into the filter and then creates the timer with a due time
        /// of 0, so the first tick fires at once.
        /// </summary>
        private void StartTimer()
        {
            if (updateTimer != null)
            {
                StopTimer();
            }
            if (updateTimer == null)
            {
                kalmanFilter.KalmanGainVelocityMultiplier = kalmanVelocityErrorMultiplier;
                kalmanFilter.KalmanGainMultiplier = kalmanPositionErrorMultiplier;
                kalmanFilter.S = kalmanPsd;
                kalmanFilter.EnableInnovationFilter = EnableInnovationRejection;

                kalmanFilter.CustomAccuracy = CustomAccuracy;
                kalmanFilter.CustomSpeedAccuracy = CustomSpeedAccuracy;
                kalmanFilter.PositionAccuracy = PositionAccuracy;
                kalmanFilter.VelocityAccuracy = VelocityAccuracy;

                // The period is truncated to whole milliseconds, so an interval of 500.7 ms ticks
                // every 500 ms.
                updateTimer = new Timer(Action => TimerTick(), null, 0, (int)UpdateInterval.TotalMilliseconds);
            }
        }
        /// <summary>
        /// Disables the timer and drops the reference; clearing timeSpanOfLastOnTick makes the next
        /// deltaT fall back to UpdateInterval.
        /// </summary>
        private void StopTimer()
        {
            if (updateTimer != null)
            {
                updateTimer.Change(Timeout.Infinite, Timeout.Infinite);
                updateTimer = null;
                timeSpanOfLastOnTick = null;
            }
        }
        /// <summary>
        /// Restarts the timer and resets the filter. With filtering disabled, it also starts a
        /// fresh body state dated one interval in the past: at a system time of 100.0 s with a 0.5
        /// s interval, the state is dated 99.5 s.
        /// </summary>
        internal void Reset()
        {
            StartTimer();
            kalmanFilter.Reset();
            if (enableFilter == false)
            {
                bodyState = new KalmanFilterState();
                bodyState.SystemTime = TimeController.SystemNow - UpdateInterval;
            }
        }
        /// <summary>
        /// Builds the data source tree: this adapter's source gets a body state child and an Input
        /// child, and Input gets each provider's source. The providers are loaded before their
        /// DataSource properties are attached.
        /// </summary>
        public override void Load()
        {
            bodyStateDataSource = DataSourceFactory.CreateBodyStateSource(UniqueName.CreateForNamespace(this.Id, "BodyState"), 30);
            inputDataSource = DataSourceFactory.Create(UniqueName.CreateForNamespace(this.Id, "Input"));

            bodyStateDataSource.CreateConfigurationContext = () => { return new EditKalmanFilterCalculationAdapterViewModel(this, DialogButtons.None); }; // Could change, editing Filter Setting, or filter inputs in this case.
            dataSource.ViewConfigurationContext = () => { return new StatusHorizontalKalmanFilterAdapterViewModel(this); };
            dataSource.DeactivateConfigurationContext = (o) => { (o as IDisposable).Dispose(); };
            dataSource.AddChild(bodyStateDataSource);
            dataSource.AddChild(inputDataSource);

            geographic2DDataProvider.Load();
            elevationDataProvider.Load();
            headingDataProvider.Load();
            pitchRollDataProvider.Load();
            velocityHorizontalDataProvider.Load();

            inputDataSource.AddChild(geographic2DDataProvider.DataSource);
            inputDataSource.AddChild(velocityHorizontalDataProvider.DataSource);
            inputDataSource.AddChild(elevationDataProvider.DataSource);
            inputDataSource.AddChild(headingDataProvider.DataSource);
            inputDataSource.AddChild(pitchRollDataProvider.DataSource);
        }
        /// <summary>
        /// The providers finish loading before the timer starts, because its immediate first tick
        /// reads their current observations.
        /// </summary>
        public override void OnLoaded()
        {
            geographic2DDataProvider.OnLoaded();
            elevationDataProvider.OnLoaded();
            headingDataProvider.OnLoaded();
            pitchRollDataProvider.OnLoaded();
            velocityHorizontalDataProvider.OnLoaded();
            StartTimer();
        }
        /// <summary>
        /// Stops the timer before unloading the providers, so no new tick is scheduled against
        /// providers being torn down.
        /// </summary>
        public override void Unload()
        {
            StopTimer();
            geographic2DDataProvider.Unload();
            elevationDataProvider.Unload();
            headingDataProvider.Unload();
            pitchRollDataProvider.Unload();
            velocityHorizontalDataProvider.Unload();
        }
        public override void OnUnloaded()
        {
            geographic2DDataProvider.OnUnloaded();
            elevationDataProvider.OnUnloaded();
            headingDataProvider.OnUnloaded();
            pitchRollDataProvider.OnUnloaded();
            velocityHorizontalDataProvider.OnUnloaded();
        }
        /// <summary>
        /// Copies the state into the estimate properties and a new BodyState, fills in a residual
        /// if the filter gave none, and publishes the filtered position when it is valid. It then
        /// forwards velocity, heading, pitch/roll and elevation, passing the state's time when they
        /// may be published and null when they should be held back.
        /// </summary>
        private void PublishBodyState(KalmanFilterState state)
        {
            var bs = new BodyState();
            if (state != null)
            {
                if (state.SystemTime != null)
                {
                    var obs = new Geographic2DObservation(state.SystemTime.Value, new Geographic2D(state.Geographic2D), state.SigmaLatitude, state.SigmaLongitude);

                    PositionEstimate = state.Geographic2D;
                    SigmaLatitudeEstimate = state.SigmaLatitude;
                    SigmaLongitudeEstimate = state.SigmaLongitude;
                    VelocityEastEstimate = state.VelocityEast;
                    VelocityNorthEstimate = state.VelocityNorth;
                    SigmaVelocityNorthEstimate = state.SigmaVelocityNorth;
                    SigmaVelocityEastEstimate = state.SigmaVelocityEast;

                    bs.SystemTime = state.SystemTime.Value;
                    bs.Geographic2D = state.Geographic2D;
                    bs.SigmaLatitude = state.SigmaLatitude;
                    bs.SigmaLongitude = state.SigmaLongitude;
                    bs.VelocityEast = state.VelocityEast;
                    bs.VelocityNorth = state.VelocityNorth;
                    bs.SigmaVelocityEast = state.SigmaVelocityEast;
                    bs.SigmaVelocityNorth = state.SigmaVelocityNorth;

                    // A valid residual from the filter is used as given. Otherwise the residual is
                    // computed here and stored back in the state, so a later call with the same
                    // state takes this branch.
                    if (state.PositionResidual.IsValid)
                    {
                        PositionResidual = state.PositionResidual;
                    }
                    else
                    {
                        // Latest raw position minus the current estimate, in degrees. Each
                        // component is divided by the factor MetersPerDegree fills in for the
                        // estimate's latitude, and the two are combined as a root sum of squares;
                        // components of 3 and 4 give 5.
                        var difference = this.LatestPositionObservation - this.PositionEstimate;
                        var lat = 0.0;
                        var lon = 0.0;
                        var crs = Geodesy.Instance.Working as IGeographic2DCrs;

                        crs.MetersPerDegree(this.PositionEstimate.Lat.DecimalDegrees, ref lat, ref lon);

                        state.ResidualLatitude = Length.FromMetres(difference.Lat.DecimalDegrees / lat);
                        state.ResidualLongitude = Length.FromMetres(difference.Lon.DecimalDegrees / lon);

                        PositionResidual = Length.FromMetres(Math.Sqrt(Math.Pow(state.ResidualLatitude.Metres, 2) + Math.Pow(state.ResidualLongitude.Metres, 2)));
                        state.PositionResidual = PositionResidual;
                    }

                    // An invalid estimate is simply not published; the raw position observations
                    // remain available from their provider.
                    if (obs.Geographic2D.IsValid) // Added Check, IF bad, just don't publish a filtered point. (If Bad, we still have reference position observations).
                    {
                        FilteredGeographic2DPublisher.SetData(obs);
                        FilteredGeographic2DPublisher.PublishIfNew(bodyStateDataSource.Geo2DDataSource);
                    }
                    // Runs before the enabled and disabled branches, so a velocity derived from
                    // the body state is offered whenever the velocity provider is invalid.
                    UpdateNonObservedHorizontalVelocity(bs);
                    // With filtering enabled, every forwarded observation is tagged with the
                    // state's time.
                    if (enableFilter)
                    {
                        UpdateVelocityHorizontal(bs, state.SystemTime);
                        UpdateHeading(bs, state.SystemTime);
                        UpdatePitchRoll(bs, state.SystemTime);
                        UpdateElevation(bs, state.SystemTime);
                    }
                    else // The filter was disabled, so we don't need to wait for a geographic position to pass internal bounds checks
                    {
                        // With filtering disabled, the other observations are forwarded with a
                        // time only while the copied raw position is valid; otherwise null is
                        // passed so they are held back.
                        if (state.PositionValid)
                        {
                            UpdateHeading(bs, state.SystemTime);
                            UpdatePitchRoll(bs, state.SystemTime);
                            UpdateElevation(bs, state.SystemTime);
                            UpdateVelocityHorizontal(bs, state.SystemTime);
                        }
                        else // Geographic position is invalid, don't publish observations from downstream
                        {
                            UpdateVelocityHorizontal(bs, null);
                            UpdateHeading(bs, null);
                            UpdatePitchRoll(bs, null);
                            UpdateElevation(bs, null);
                        }
                    }
                }
                else
                {
                    // A state without a SystemTime has no time to tag the other observations with,
                    // so null is passed for all four.
                    UpdateVelocityHorizontal(bs, null);
                    UpdateHeading(bs, null);
                    UpdatePitchRoll(bs, null);
                    UpdateElevation(bs, null);
                }
            }
            else
            {
                UpdateVelocityHorizontal(bs, null);
                UpdateHeading(bs, null);
                UpdatePitchRoll(bs, null);
                UpdateElevation(bs, null);
            }
        }
        /// <summary>
        /// Interlocked.Exchange returns the previous flag value, so a tick arriving while another
        /// DoUpdate is running returns immediately. The catch keeps exceptions from escaping onto
        /// the timer thread, and finally always clears the flag.
        /// </summary>
        private void TimerTick()
        {
            if (1 == Interlocked.Exchange(ref updateInProgress, 1))
            {
                return;
            }
            try
            {
                DoUpdate();
            }
            catch
            {
                Interlocked.Exchange(ref updateInProgress, 0);
            }
            finally
            {
                Interlocked.Exchange(ref updateInProgress, 0);
            }
        }

        /// <summary>
        /// Calling this directly bypasses the updateInProgress guard that TimerTick provides.
        /// </summary>
        public void DoUpdate()
        {
            var systemNow = TimeController.SystemNow;
            // Elapsed time since the previous tick, e.g. 10.52 s − 10.0 s gives 0.52 s. The first
            // tick after a start uses UpdateInterval. Only the velocity update uses deltaT;
            // propagation always uses UpdateInterval.
            var deltaT = timeSpanOfLastOnTick == null ? UpdateInterval : systemNow - timeSpanOfLastOnTick.Value;
            timeSpanOfLastOnTick = systemNow;
            if (enableFilter)
            {
                // The filter is propagated on every tick, whether or not new data arrived.
                bodyState = kalmanFilter.PropogateStates(UpdateInterval);
            }

            var geo2dObs = Geographic2DDataProvider.CurrentObservation;
            var geo2dObsSystemTime = geo2dObs?.SystemTime;
            TimeSpan? geo2dSystemTime = null;
            
            // An observation is applied only if its time is strictly later than the last one
            // consumed, so the same observation seen on several ticks is used once.
            if (geo2dObsSystemTime.HasValue && geo2dObsSystemTime.Value > lastGeoTime)
            {
                // We have a new observation
                geo2dSystemTime = geo2dObsSystemTime.Value;
                try
                {
                    var geoObsCorrected = geo2dObs.Corrected;
                    var sigmaLatitude = geoObsCorrected.SigmaLatitude;
                    var sigmaLongitude = geoObsCorrected.SigmaLongitude;

                    // A valid custom accuracy overrides both sigmas from the observation with the
                    // same value.
                    if (CustomAccuracy)
                    {
                        if (PositionAccuracy.IsValid)
                        {
                            sigmaLatitude = PositionAccuracy;
                            sigmaLongitude = PositionAccuracy;
                        }
                    }

                    var geoObs = new Geographic2DObservation(geo2dSystemTime.Value, new Geographic2D(geoObsCorrected.Geographic2D), sigmaLatitude, sigmaLongitude, geoObsCorrected.CovarianceLatLon);
                    SigmaLongitudeObservation = new Length(geoObs.SigmaLongitude);
                    SigmaLatitudeObservation = new Length(geoObs.SigmaLatitude);

                    if (enableFilter)
                    {
                        // AddObservation returns the updated state, which becomes the new body
                        // state.
                        bodyState = kalmanFilter.AddObservation(geoObs, UpdateInterval);
                    }
                    else // Warning, you won't have a valid position
                    {
                        // With filtering disabled, the raw position and its time are copied
                        // directly; the sigmas and velocity are not touched here.
                        bodyState.Geographic2D = geoObs.Geographic2D;
                        bodyState.SystemTime = geo2dSystemTime;
                    }
                    LastAppliedPositionObservation = geoObs.Geographic2D;
                    lastAppliedPositionSystemTime = geo2dSystemTime;
                    LatitudeStatus = true;
                    LongitudeStatus = true;
                }
                catch (Exception e)
                {
                    if (e.Message == "Latitude")
                    {
                        LatitudeStatus = false;
                        LongitudeStatus = false;
                    }
                    else if (e.Message == "Longitude")
                    {
                        LatitudeStatus = false;
                        LongitudeStatus = false;
                    }
                }
                // Advanced even after a failure, so a rejected observation is not retried on the
                // next tick.
                lastGeoTime = geo2dObsSystemTime.Value;
            }
            else
            { // No new observation
                intervalsWithNoPositions++;
                dataOutOfBounds++;
            }
            var velObs = velocityHorizontalDataProvider.CurrentObservation;
            var velSystemTime = velObs?.SystemTime;
            // A missing corrected observation counts as out of bounds.
            var velValid = this.AbsoluteSpeedInBounds(velObs?.Corrected, MaximumBodySpeed);

            // A velocity is used only when it is newer and below MaximumBodySpeed; in every other
            // case the else branch clears the filter's speed state, including ticks that simply
            // had no new velocity.
            if (velSystemTime.HasValue && velSystemTime.Value > lastVelTime && velValid) // Added and valid to update after a invalid to valid transition.
            {
                VelocityHorizontalObservation velObsCorrected = velObs.Corrected;
                VelocityHorizontalObservation velObsTime = new VelocityHorizontalObservation(velObsCorrected.SystemTime, velObsCorrected.ReferenceFrame, velObsCorrected.VelocityX, velObsCorrected.VelocityY, velObsCorrected.SigmaVelocityX, velObsCorrected.SigmaVelocityY); 
                // Recorded before the position check, so a velocity that arrives while the
                // position is invalid is consumed and not applied later.
                lastVelTime = velSystemTime.Value; 

                // Meridian convergence needs a valid body position, so velocities wait until a
                // position is known.
                if (bodyState.Geographic2D.IsValid)
                {
                    try
                    {
                        // Our filter uses a North-East coordinate frame
                        var angle = Angle.FromDegrees(Geodesy.Instance.Working.MeridianConvergence(bodyState.Geographic2D)).Multiply(-1);
                        double x;
                        double y;

                        Rotator.Rotate(velObsTime.VelocityX.MetresPerSecond, velObsTime.VelocityY.MetresPerSecond, -angle.DecimalDegrees, out x, out y);
                        var velocityEast = Speed.FromMetersPerSecond(x);
                        var velocityNorth = Speed.FromMetersPerSecond(y);
                        // Each sigma is limited to 0.01–10 m/s: 0.002 becomes 0.01 and 25 becomes
                        // 10.
                        var sigmaVelocityEast = MathHelpers.Clamp(velObsTime.SigmaVelocityX, Speed.FromMetersPerSecond(0.01), Speed.FromMetersPerSecond(10));
                        var sigmaVelocityNorth = MathHelpers.Clamp(velObsTime.SigmaVelocityY, Speed.FromMetersPerSecond(0.01), Speed.FromMetersPerSecond(10));
                        
                        VelocityEastObservation = velocityEast;
                        VelocityNorthObservation = velocityNorth;
                        lastAppliedVelocitySystemTime = velObsTime.SystemTime;
                        if (CustomSpeedAccuracy)
                        {
                            if (VelocityAccuracy.IsValid)
                            {
                                sigmaVelocityEast = VelocityAccuracy;
                                sigmaVelocityNorth = VelocityAccuracy;
                            }
                        }
                        SigmaVelocityEastObservation = sigmaVelocityEast;
                        SigmaVelocityNorthObservation = sigmaVelocityNorth;
                        if (enableFilter == true)
                        {
                            // A new observation is built in the World frame from the rotated
                            // components and sigmas. A null result from the filter keeps the
                            // previous state.
                            var newState = kalmanFilter.AddObservation(new VelocityHorizontalObservation(lastAppliedVelocitySystemTime.Value, ReferenceFrame.World, VelocityEastObservation, VelocityNorthObservation, SigmaVelocityEastObservation, SigmaVelocityNorthObservation), deltaT);
                            if (newState != null)
                            {
                                bodyState = newState;
                            }
                        }
                        else
                        {
                            // With filtering disabled, the observation's X and Y components are
                            // copied as east and north without the rotation.
                            bodyState.VelocityEast = velObsCorrected.VelocityX;
                            bodyState.VelocityNorth = velObsCorrected.VelocityY;
                        }
                        VelocityXStatus = true;
                        VelocityYStatus = true;

                    }
                    catch (Exception e)
                    {
                        if (e.Message == "VelocityX")
                        {
                            VelocityXStatus = false;
                            VelocityYStatus = false;
                        }
                        else if (e.Message == "VelocityY")
                        {
                            VelocityXStatus = false;
                            VelocityYStatus = false;
                        }
                    }
                }
                else
                {
                    intervalsWithNoVelocities++;
                }
            }
            else
            {
                kalmanFilter.ClearSpeedState();
            }
            // Each counter is reset to zero once it passes 32000, so it never grows without limit.
            if (dataOutOfBounds > 32000)
            {
                dataOutOfBounds = 0;
            }
            if (intervalsWithNoPositions > 32000)
            {
                intervalsWithNoPositions = 0;
            }
            if (intervalsWithNoVelocities > 32000)
            {
                intervalsWithNoVelocities = 0;
            }

            if (EnableFilter)
            {  //Only do this if there are GPS data issues.
                // If more than 15 s have passed since the last position time, the body state is
                // pinned to that time; e.g. at 120 s with a last position at 100 s, SystemTime
                // becomes 100 s.
                if ((TimeController.SystemNow - lastGeoTime) > TimeSpan.FromSeconds(15))
                {
                    bodyState.SystemTime = lastGeoTime;
                }
            }

            PublishBodyState(bodyState);

            // GoodData requires all four flags to be true; a false or null flag reports NoData.
            if ((VelocityXStatus == true) && (VelocityYStatus == true) && (LatitudeStatus == true) && (LongitudeStatus == true))
            {
                NotifyStatusUpdated(ProviderStatus.GoodData);
            }
            else
            {
                NotifyStatusUpdated(ProviderStatus.NoData);
            }
        }
        
        /// <summary>
        /// Divides the change in elevation by the time between consecutive observations, then
        /// smooths the result with the EMA. For example, 10.0 m at 5.0 s and 10.6 m at 5.5 s give
        /// 1.2 m/s before smoothing. It returns null when there is no usable previous observation,
        /// the gap is under 1 ms or the difference is invalid. A null current observation also
        /// yields null and leaves nothing to difference against next time.
        /// </summary>
        private VelocityVerticalObservation UpdateVerticalVelocity(ElevationObservation currentElevationObs)
        {
            Speed velocityZ = Speed.Invalid;
            try
            {
                if ((prevElevationObs != null) && (prevElevationObs.SystemTime > TimeSpan.MinValue))
                {
                    TimeSpan deltaT = currentElevationObs.SystemTime - prevElevationObs.SystemTime;
                    if (deltaT.TotalMilliseconds >= 1)
                    {
                        Length zChange = currentElevationObs.Elevation - prevElevationObs.Elevation;
                        if (zChange.IsValid)
                        {
                            double velocityZMetersPerSecond = zChange.Metres / deltaT.TotalSeconds;
                            velocityZ = Speed.FromMetersPerSecond(zSpeedFilter.Filter(velocityZMetersPerSecond));
                        }
                    }
                }
            }
            catch
            { }
            // Replaced on every call, so the next speed is always computed against the observation
            // just seen.
            prevElevationObs = currentElevationObs;
            if (velocityZ.IsValid)
            {
                return new VelocityVerticalObservation(currentElevationObs.SystemTime, velocityZ);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Elevation is published gated on the given time. Vertical speed is computed from the
        /// provider's current corrected elevation on every call; a repeated observation has a zero
        /// time gap and gives no speed.
        /// </summary>
        private void UpdateElevation(BodyState bs, TimeSpan? geo2DSystemTime)
        {
            ElevationDataProvider.PublishIfNew(bodyStateDataSource.ElevationDataSource, bs.SetElevationObservation, geo2DSystemTime);
            var elevationObs = ElevationDataProvider.CurrentObservation?.Corrected;
            VelocityVerticalObservation velocityVert = this.UpdateVerticalVelocity(elevationObs);
            if (velocityVert != null)
            {
                bs.SetVelocityVerticalObservation(velocityVert);
                FilteredVelocityVerticalPublisher.SetData(velocityVert);
                FilteredVelocityVerticalPublisher.PublishIfNew(bodyStateDataSource.VelocityVertDataSource);
            }
        }
        /// <summary>
        /// Publishes heading into the body state and its data source only when PublishIfNew's time
        /// argument allows it; null holds the observation back.
        /// </summary>
        private void UpdateHeading(BodyState bs, TimeSpan? geo2DSystemTime)
        {
            HeadingDataProvider.PublishIfNew(bodyStateDataSource.HeadingDataSource, bs.SetHeadingObservation, geo2DSystemTime);
        }
        private void UpdatePitchRoll(BodyState bs, TimeSpan? geo2DSystemTime)
        {
            pitchRollDataProvider.PublishIfNew(bodyStateDataSource.PitchRollDataSource, bs.SetPitchRollObservation, geo2DSystemTime);
        }
        /// <summary>
        /// Used while the velocity provider is invalid, for example before any velocity data
        /// exists. The velocity is then taken from the body state itself and published through the
        /// filtered velocity publisher.
        /// </summary>
        private void UpdateNonObservedHorizontalVelocity(BodyState bs)
        {
            if (VelocityHorizontalDataProvider.IsValid == false) // This happens when the app is initialized, No Velocity Data yet, we want to update this with the high frequency calculation.
            {
                var velocityHorizontalObs = bs.GetVelocityHorizontalObservation();
                if (velocityHorizontalObs != null)
                {
                    bs.SetVelocityHorizontalObservation(velocityHorizontalObs);
                    FilteredVelocityHorizontalPublisher.SetData(velocityHorizontalObs);
                    FilteredVelocityHorizontalPublisher.PublishIfNew(bodyStateDataSource.VelocityHorzDataSource);
                    this.PublishLinearVelocityObservation(bs);
                }

            }
        }
        /// <summary>
        /// When the velocity provider is valid, its observation is forwarded gated on the given
        /// time, and a linear velocity is published from the body state.
        /// </summary>
        private void UpdateVelocityHorizontal(BodyState bs, TimeSpan? geo2DSystemTime)
        {
            if (velocityHorizontalDataProvider.IsValid)
            {
                velocityHorizontalDataProvider.PublishIfNew(bodyStateDataSource.VelocityHorzDataSource, bs.SetVelocityHorizontalObservation, geo2DSystemTime);
                this.PublishLinearVelocityObservation(bs);
            }
        }

        /// <summary>
        /// East and north must both be valid; the up component is passed as it is and may be
        /// invalid.
        /// </summary>
        private void PublishLinearVelocityObservation(BodyState bs)
        {
            Speed velocityXMPS = bs.VelocityEast;
            Speed velocityYMPS = bs.VelocityNorth;
            Speed velocityZMPS = bs.VelocityUp;
            if (velocityXMPS.IsValid && velocityYMPS.IsValid)
            {
                bodyStateDataSource.PublishObservation(new LinearVelocityObservation(bs.SystemTime, ReferenceFrame.World, velocityXMPS, velocityYMPS, velocityZMPS));
            }
        }

        /// <summary>
        /// Treats X as east and Y as north and compares the horizontal magnitude strictly, so a
        /// speed exactly equal to the maximum is rejected.
        /// </summary>
        private bool AbsoluteSpeedInBounds(VelocityHorizontalObservation velocityHorizontal, Speed maximumBodySpeed)
        {
            if (velocityHorizontal == null)
            {
                return false;
            }
            double velocityEastMPS = velocityHorizontal.VelocityX.MetresPerSecond;
            double velocityNorthMPS = velocityHorizontal.VelocityY.MetresPerSecond;
            var speed = Speed.FromMetersPerSecond(Math.Sqrt((velocityEastMPS * velocityEastMPS) + (velocityNorthMPS * velocityNorthMPS)));
            return speed < maximumBodySpeed;
        }

        /// <summary>
        /// Reads and writes the EMA period of the vertical speed filter directly.
        /// </summary>
        public int VerticalSpeedFilterPeriod
        {
            get => zSpeedFilter.Period;
            set => zSpeedFilter.Period = value;
        }

        /// <summary>
        /// Clears the vertical speed smoothing; prevElevationObs is kept, so the next elevation is
        /// still differenced against it.
        /// </summary>
        public void ResetVerticalSpeedFilter()
        {
            zSpeedFilter.Reset();
        }
    }

}
