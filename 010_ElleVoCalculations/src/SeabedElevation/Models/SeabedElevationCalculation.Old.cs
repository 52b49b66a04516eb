/*
 * Older seabed elevation calculation that reads sensor position and attitude from a sensor
 * position observer and an altitude distance from an observation provider every 0.1 s. It hands
 * these to a body state observer to compute the seabed result and publishes four child data
 * sources. Configuration flows one way: UpdateConfig or ApplyConfig(XElement) replaces or reloads
 * Config, then the private ApplyConfig pushes its parts into the three helpers. OnLoaded must run
 * before updates start, since it applies the config and starts the body state observer before
 * creating the timer; Unload tears these down.
 */
using System;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.Calculations.Models;
using ElleVo.Calculations.SeabedElevation.Events;
using ElleVo.Calculations.SeabedElevation.ViewModels;

namespace ElleVo.Calculations.SeabedElevation.Models
{
    internal class SeabedElevationCalculation : ICalculation
    {
        #region Private Fields

        internal static readonly string CalculationType = "SeabedElevation";
        internal static readonly string CalculationTypeDisplayName = "Seabed Elevation Calculation";
        internal static readonly string CalculationDescription = "Calcuates the seabed elevation given a position and distance measurement";

        /// <summary>
        /// Supplies the measured altitude by reading the Length of each DistanceObservation,
        /// falling back to Length.Invalid. It is built from the default Config and follows a loaded
        /// config only once ApplyConfig runs.
        /// </summary>
        private readonly ObservationDataProviderEx<DistanceObservation, Length> distanceProvider;
        private readonly SensorPositionObserver sensorPositionObserver;
        private readonly BodyStateObserver bodyStateObserver;

        /// <summary>
        /// Null until OnLoaded creates it, which is why Unload disposes it with a null check.
        /// </summary>
        private NonDriftingTimer updateTimer;

        #endregion
        /// <summary>
        /// Output channels registered as children of DataSource; each timer tick publishes one
        /// observation to every one of them.
        /// </summary>
        private readonly DataSource<ElevationObservation> sensorElevationDataSource;
        private readonly DataSource<ElevationObservation> seabedElevationDataSource;
        private readonly DataSource<DistanceObservation> nominalAltitudeDataSource;
        private readonly DataSource<CoordinateObservation> seabedPositionDataSource;

        #region Constructors
        /// <summary>
        /// Sets State to the shared Invalid snapshot so viewers have a state before the first tick,
        /// and registers the four output channels under DataSource before the helpers are built.
        /// </summary>
        public SeabedElevationCalculation(Guid id)
        {
            this.Id = id;
            this.Config = new SeabedElevationConfig();
            this.State = CalculationState.Invalid;
            this.DataSource = DataSourceFactory.Create(this);
            this.sensorElevationDataSource = this.DataSource.AddChild<ElevationObservation>("Sensor-Elevation", "Corrected Sensor Elevation");
            this.seabedElevationDataSource = this.DataSource.AddChild<ElevationObservation>("Seabed-Elevation", "Seabed Elevation");
            this.nominalAltitudeDataSource = this.DataSource.AddChild<DistanceObservation>("Altitude", "Corrected Altitude");
            this.seabedPositionDataSource = this.DataSource.AddChild<CoordinateObservation>("Seabed-Position", "Seabed Position"); ;

            this.distanceProvider = new ObservationDataProviderEx<DistanceObservation, Length>(this.Config.ObservationSetupConfig, distObs => distObs.Length, Length.Invalid);

            this.sensorPositionObserver = new SensorPositionObserver();
            // Receives the Config instance itself; after UpdateConfig swaps Config, ApplyConfig
            // passes the new one on.
            this.bodyStateObserver = new BodyStateObserver(this.Config);

            this.TextItem = null;
            this.ViewModelFactory = new SeabedElevationCalculationViewModelFactory(this);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the name on the current Config and returns this so creation code can chain the
        /// call.
        /// </summary>
        public SeabedElevationCalculation WithName(string name)
        {
            Config.Name = name;
            return this;
        }

        /// <summary>
        /// Serialises the config and tags it with Version, Type and Id attributes; the Type value
        /// is what identifies this kind of calculation when the XML is read back.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var element = Config.ToXElement(name);
            element.Add(new XAttribute("Version", this.Version));
            element.Add(new XAttribute("Type", CalculationType));
            element.Add(new XAttribute("Id", this.Id));
            return element;
        }

        /// <summary>
        /// Loads into the existing Config without pushing it to the helpers; ApplyConfig(XElement)
        /// does both.
        /// </summary>
        public void FromXElement(XElement element)
        {
            Config.FromXElement(element);
        }

        public void ApplyConfig(XElement element)
        {
            Config.FromXElement(element);
            UpdateConfig(this.Config);
        }

        #endregion

        #region Public Properties

        public Guid Id { get; }

        public string Name => Config.Name;

        public string Description { get; set; }

        public Color Color { get; set; }

        public DataSource DataSource { get; }

        public TextItem TextItem { get; }

        public ICalculationViewModelFactory ViewModelFactory { get; }

        public SeabedElevationConfig Config { get; private set; }

        public CalculationState State { get; private set; }

        #endregion

        #region Events

        public event EventHandler ConfigChanged;

        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<CalculationStateEventArgs> StateChanged;

        #endregion

        #region ILoadable Implementation
        public void Load()
        {
        }

        /// <summary>
        /// Explicit ILoadable implementation, reachable only through the interface. Order matters
        /// here: the helpers get the config and the body observer starts before the timer begins
        /// calling DoUpdate.
        /// </summary>
        void ILoadable.OnLoaded()
        {
            this.ApplyConfig();
            this.bodyStateObserver.Start();
            this.updateTimer = new NonDriftingTimer { Interval = TimeSpan.FromSeconds(0.1), Callback = this.DoUpdate };
        }

        /// <summary>
        /// Stops the timer first, so that no further ticks read from the observer and provider
        /// being torn down.
        /// </summary>
        public void Unload()
        {
            this.updateTimer?.Dispose();

            this.bodyStateObserver.Stop();

            this.distanceProvider.Dispose();
        }

        void ILoadable.OnUnloaded()
        {
        }
        #endregion

        /// <summary>
        /// A null config is ignored, leaving the current one in place.
        /// </summary>
        public void UpdateConfig(SeabedElevationConfig config)
        {
            if (config == null)
                return;

            Config = config;

            ApplyConfig();
        }

        private void ApplyConfig()
        {
            this.sensorPositionObserver.UpdateConfig(Config.BodyToSensorCal);
            distanceProvider.UpdateConfig(Config.ObservationSetupConfig);
            bodyStateObserver.UpdateConfig(Config);
        }

        /// <summary>
        /// Timer callback. It computes a new state, hands it to the body state observer, and
        /// publishes all four outputs stamped with the same system time, whether or not each value
        /// is valid.
        /// </summary>
        private void DoUpdate(object state)
        {
            State = DoCalc();
            bodyStateObserver.State = State;

            TimeSpan ts = TimeController.SystemNow;

            this.sensorElevationDataSource.Publish(new ElevationObservation(ts, State.CorrectedSensorElevation));

            this.seabedElevationDataSource.Publish(new ElevationObservation(ts, State.SeabedElevation));

            this.nominalAltitudeDataSource.Publish(new DistanceObservation(ts, State.CorrectedAltitude));
            this.seabedPositionDataSource.Publish(new CoordinateObservation(ts, State.SeabedGeographic2D));

            // Raised after publishing, so listeners see State already updated.
            StateChanged?.Invoke(this, State);
        }

        /// <summary>
        /// Gathers the latest measured position, elevation, heading, pitch, roll and altitude into
        /// a fresh CalculationState and lets the body state observer derive the rest; the result is
        /// also stored in State.
        /// </summary>
        private CalculationState DoCalc()
        {
            return State = this.bodyStateObserver.CalculateSeabedElevation(
                new CalculationState
                {
                    MeasuredBodyGeographic2D = this.sensorPositionObserver.MeasuredGeographic2d,
                    MeasuredBodyElevation = this.sensorPositionObserver.MeasuredElevation,
                    MeasuredBodyHeading = this.sensorPositionObserver.MeasuredHeading,
                    MeasuredBodyPitch = this.sensorPositionObserver.MeasuredPitch,
                    MeasuredBodyRoll = this.sensorPositionObserver.MeasuredRoll,
                    MeasuredAltitude = this.distanceProvider.GetObsValue()
                });
        }
    }
}
