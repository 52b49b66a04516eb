/*
 * Computes the lever arm of a measured position relative to a reference body. Measured horizontal
 * positions and elevations arrive from real-time data sources and are buffered. On each one-second
 * timer tick, one item is taken from each buffer, the reference body's position, elevation,
 * heading and pitch/roll are fetched at the measured time, and the offset of the measured point is
 * rotated into the reference body's axes. Each tick builds a new CalculationState, stores it in
 * State and raises StateChanged, and a computed lever arm is also published on a child data
 * source. OnLoaded binds the observers to the configured source ids and creates the timer, and
 * Unload disposes them.
 */
using ElleVo.Calculations.Models;
using ElleVo.Calculations.RelativeLeverArm.Events;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.MathEx;
using ElleVo.NavViewCore.Observations;
using System;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.BigTextView.Models;

namespace ElleVo.Calculations.RelativeLeverArm.Models
{
    internal class LeverArmCalculation : ICalculation, IUniqueName, ILoadable
    {
        /// <summary>
        /// Written into the saved XML "Type" attribute and compared by LeverArmCalculationFactory
        /// when loading, so saved calculations only reload while this value stays the same.
        /// </summary>
        internal static readonly string CalculationType = "RelativeLeverArm";
        internal static readonly string CalculationTypeDisplayName = "Relative Lever arm";
        internal static readonly string CalculationDescription = "Calculates the relative lever arm between a measured position and a reference body";

        /// <summary>
        /// Supplies reference-body observations for the time of each measured position;
        /// UpdateConfig binds it to a data source id.
        /// </summary>
        private readonly InterpolatedBodyStateObserver referenceBodyStateObserver;
        /// <summary>
        /// These observers forward each arriving measured observation to the matching buffer;
        /// UpdateConfig assigns their data sources.
        /// </summary>
        private readonly ObservationObserverEx<Geographic2DObservation> measuredGeographic2DObserver;
        private readonly ObservationObserverEx<ElevationObservation> measuredElevationObserver;
        /// <summary>
        /// Created only in OnLoaded, so it is null before then, which is why Unload disposes it
        /// with a null-conditional call.
        /// </summary>
        private NonDriftingTimer updateTimer;

        private readonly DataSource<LeverArmObservation> calculatedLeverArmDataSource;
        /// <summary>
        /// Two-second buffers; DoUpdate takes one item from each per tick, and a null result ends
        /// that update early.
        /// </summary>
        private readonly ObservationBuffer<Geographic2DObservation> measuredGeographic2DObservations;
        private readonly ObservationBuffer<ElevationObservation> measuredElevationObservations;

        public LeverArmCalculation(Guid id)
        {
            Id = id;
            Config = new LeverArmConfig();
            Name = "Relative lever arm";
            // Starts as the shared all-invalid state until the first tick.
            State = CalculationState.Invalid;

            DataSource = DataSourceFactory.Create(this);
            // Child source named "LeverArm" on which DoUpdate publishes each computed result.
            calculatedLeverArmDataSource = DataSource.AddChild<LeverArmObservation>("LeverArm", "Lever arm");

            TextItem = null;

            ViewModelFactory = new LeverArmCalculationViewModelFactory(this);

            measuredGeographic2DObservations = new ObservationBuffer<Geographic2DObservation>(TimeSpan.FromSeconds(2));
            measuredElevationObservations = new ObservationBuffer<ElevationObservation>(TimeSpan.FromSeconds(2));

            referenceBodyStateObserver = new InterpolatedBodyStateObserver(TimeSpan.FromSeconds(3));
            // The handlers only add to the buffers, and all computation happens on the timer tick,
            // so arrival rate and update rate are independent.
            measuredGeographic2DObserver = new ObservationObserverEx<Geographic2DObservation>(OnMeasuredGeographic2DObservation);
            measuredElevationObserver = new ObservationObserverEx<ElevationObservation>(OnMeasuredElevationObservation);
        }

        /// <summary>
        /// Tags the config element with Type and Id so
        /// LeverArmCalculationFactory.CreateCalculation(XElement) can recognise it and restore the
        /// same Guid.
        /// </summary>
        public XElement ToXElement(System.Xml.Linq.XName name)
        {
            var element = Config.ToXElement(name);

            element.Add(new XAttribute("Version", 1.0));
            element.Add(new XAttribute("Type", CalculationType));
            element.Add(new XAttribute("Id", Id));

            return element;
        }

        /// <summary>
        /// Reads config values only; the observers are not rebound until UpdateConfig runs, which
        /// OnLoaded does.
        /// </summary>
        public void FromXElement(XElement element)
        {
            Config.FromXElement(element);
        }

        /// <summary>
        /// Reads the config and rebinds the observers at once, for a calculation that is already
        /// running.
        /// </summary>
        public void ApplyConfig(XElement element)
        {
            Config.FromXElement(element);
            UpdateConfig(Config);
        }

        public Guid Id { get; }

        public string Name { get => Config.Name; set => Config.Name = value; }

        public string Description { get; set; }

        public Color Color { get; set; }

        public DataSource DataSource { get; }

        public TextItem TextItem { get; }

        public ICalculationViewModelFactory ViewModelFactory { get; private set; }

        public LeverArmConfig Config { get; private set; }

        public CalculationState State { get; private set; }

        public event EventHandler ConfigChanged;

        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<CalculationStateEventArgs> StateChanged;

        /// <summary>
        /// State is set before the event is raised, so handlers that read State see the new value.
        /// Any exception from a subscriber is swallowed and does not reach the timer callback.
        /// </summary>
        private void NotifyCalculationStateChanged(CalculationState state)
        {
            State = state;
            try
            {
                // The state is converted implicitly into CalculationStateEventArgs.
                StateChanged?.Invoke(this, state);
            }
            catch (Exception)
            {
            }
        }

        private void OnMeasuredGeographic2DObservation(object sender, Geographic2DObservation obs)
        {
            measuredGeographic2DObservations.Add(obs);
        }

        private void OnMeasuredElevationObservation(object sender, ElevationObservation obs)
        {
            measuredElevationObservations.Add(obs);
        }

        #region ILoadable

        public void Load()
        {
        }

        /// <summary>
        /// Binds the observers using the loaded Config, then creates the one-second timer whose
        /// callback is OnTimerTick.
        /// </summary>
        public void OnLoaded()
        {
            UpdateConfig(Config);

            updateTimer = new NonDriftingTimer
            {
                Interval = TimeSpan.FromSeconds(1),
                Callback = OnTimerTick,
            };
        }

        /// <summary>
        /// Disposes the timer before the observers and buffers that its callback reads from.
        /// </summary>
        public void Unload()
        {
            updateTimer?.Dispose();
            referenceBodyStateObserver.Dispose();
            measuredGeographic2DObserver.Dispose();
            measuredElevationObserver.Dispose();
        }

        public void OnUnloaded()
        {
        }

        #endregion

        /// <summary>
        /// Rebinds each observer to the ids in config, using whatever FindDataSource returns. The
        /// passed object itself then becomes Config.
        /// </summary>
        internal void UpdateConfig(LeverArmConfig config)
        {
            Name = config.Name;
            referenceBodyStateObserver.DataSourceId = config.ReferenceBodyDataSourceId;
            measuredGeographic2DObserver.DataSource = RealTimeObservationService.FindDataSource<Geographic2DObservation>(config.MeasuredGeographic2DDataSourceId);
            measuredElevationObserver.DataSource = RealTimeObservationService.FindDataSource<ElevationObservation>(config.MeasuredElevationDataSourceId);
            Config = config;
        }

        private void OnTimerTick(object state)
        {
            var calculationState = DoUpdate();
            NotifyCalculationStateChanged(calculationState);
        }

        /// <summary>
        /// Builds a state one input at a time, in this order: measured position, measured
        /// elevation, reference position, reference elevation, heading. At the first missing input
        /// it returns what it has filled so far, and nothing is published. For example, a null
        /// reference elevation observation yields at most the measured position, measured elevation
        /// and reference position flags. Pitch/roll is the only input whose absence does not stop
        /// the calculation.
        /// </summary>
        private CalculationState DoUpdate()
        {
            var calculation = new CalculationState();

            var responseInterval = TimeSpan.FromSeconds(5);

            // Both buffers are dequeued before either result is checked.
            var measuredGeographic2DObservation = measuredGeographic2DObservations.Dequeue();
            var measuredElevationObservation = measuredElevationObservations.Dequeue();

            // With no measured position, the returned state has no flags and every value is
            // Invalid.
            if (measuredGeographic2DObservation == null)
            {
                return calculation;
            }

            // A present but invalid observation does not stop the chain: its flag stays unset and
            // the calculation continues.
            if (measuredGeographic2DObservation.Geographic2D.IsValid)
            {
                calculation.CalculationStateFlags |= CalculationStateFlags.MeasuredGeographic2DValid;
                calculation.MeasuredGeographic2D = measuredGeographic2DObservation.Geographic2D;
            }

            if (measuredElevationObservation == null)
            {
                return calculation;
            }

            if (measuredElevationObservation.Elevation.IsValid)
            {
                calculation.CalculationStateFlags |= CalculationStateFlags.MeasuredElevationValid;
                calculation.MeasuredElevation = measuredElevationObservation.Elevation;
            }

            // All four reference lookups use the measured position's SystemTime and the
            // five-second interval, so the reference body is sampled at the time of the
            // measurement and not at the elevation's time.
            var referenceGeographic2DObservation = referenceBodyStateObserver.GetGeographic2DObservation(
                measuredGeographic2DObservation.SystemTime, responseInterval);

            var referenceElevationObservation = referenceBodyStateObserver.GetElevationObservation(
                measuredGeographic2DObservation.SystemTime, responseInterval);

            var headingObservation = referenceBodyStateObserver.GetHeadingObservation(
                measuredGeographic2DObservation.SystemTime, responseInterval);

            var pitchRollObservation = referenceBodyStateObserver.GetPitchRollObservation(
                measuredGeographic2DObservation.SystemTime, responseInterval);

            if (referenceGeographic2DObservation == null)
            {
                return calculation;
            }

            if (referenceGeographic2DObservation.Geographic2D.IsValid)
            {
                calculation.CalculationStateFlags |= CalculationStateFlags.ReferenceGeographic2DValid;
                calculation.ReferenceGeographic2D = referenceGeographic2DObservation.Geographic2D;
            }

            if (referenceElevationObservation == null)
            {
                return calculation;
            }

            if (referenceElevationObservation.Elevation.IsValid)
            {
                calculation.CalculationStateFlags |= CalculationStateFlags.ReferenceElevationValid;
                calculation.ReferenceElevation = referenceElevationObservation.Elevation;
            }

            if (headingObservation == null)
            {
                return calculation;
            }

            if (headingObservation.Heading.IsValid)
            {
                calculation.CalculationStateFlags |= CalculationStateFlags.ReferenceHeadingValid;
                calculation.ReferenceHeading = headingObservation.Heading;
            }

            // When pitch/roll is null, the attitude flag stays unset and the rotation below uses
            // Angle.Empty in place of pitch and roll.
            if (pitchRollObservation != null && pitchRollObservation.Pitch.IsValid && pitchRollObservation.Roll.IsValid)
            {
                calculation.CalculationStateFlags |= CalculationStateFlags.ReferenceAttitudeValid;
                calculation.ReferencePitch = pitchRollObservation.Pitch;
                calculation.ReferenceRoll = pitchRollObservation.Roll;
            }

            // Calculate lever arm

            var referenceCartesian =
                new LocalCartesian(
                    new Geographic3D(
                        referenceGeographic2DObservation.Geographic2D,
                        referenceElevationObservation.Elevation),
                    Geodesy.Instance.Working.Ellipsoid)
                .Forward(
                    new Geographic3D(
                        measuredGeographic2DObservation.Geographic2D,
                        measuredElevationObservation.Elevation)).ToVector();

            // The local Cartesian vector from the reference point (origin on the working
            // ellipsoid) to the measured point is multiplied by the inverse of
            // R3(heading)·R2(inverted roll)·R1(inverted pitch), which expresses it in the
            // reference body's axes.
            var R1 = Rotation.R1(pitchRollObservation != null ? pitchRollObservation.Pitch.Inverse() : Angle.Empty);
            var R2 = Rotation.R2(pitchRollObservation != null ? pitchRollObservation.Roll.Inverse() : Angle.Empty);
            var R3Inverse = Rotation.R3(headingObservation.Heading).Multiply(R2.Multiply(R1)).Inverse();

            var leverArm = R3Inverse.Multiply(referenceCartesian).ToEngineering3D();

            if (leverArm.IsValid)
            {
                calculation.CalculationStateFlags |= CalculationStateFlags.LeverArmValid;
                calculation.LeverArm = leverArm;
            }

            calculatedLeverArmDataSource.Publish(new LeverArmObservation(measuredGeographic2DObservation.SystemTime, leverArm));

            return calculation;
        }
    }
}
