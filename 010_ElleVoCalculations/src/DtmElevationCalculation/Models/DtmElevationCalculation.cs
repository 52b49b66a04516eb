/*
 * Looks up the seabed elevation in a digital terrain model at the latest received position once a
 * second and publishes the results as observations. A position observer stores each incoming
 * position. The timer callback DoUpdate takes and clears that position and runs DoCalc. It then
 * publishes each valid result on its own child data source, records the state and raises
 * StateChanged. ApplyConfig binds the observed position source and the altitude provider from
 * Config. OnLoaded applies config and creates the timer, so it must run before updates happen, and
 * Unload disposes timer, observer and altitude provider.
 */
using System;
using System.Threading;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.BigTextView.Models;
using ElleVo.Calculations.DtmElevationCalculation.Events;
using ElleVo.Calculations.Models;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.DTM;
using ElleVo.NavViewCore.Observations;
using Caliburn.Micro;
using ElleVo.Common.Coordinates;

namespace ElleVo.Calculations.DtmElevationCalculation.Models
{
    internal class DtmElevationCalculation : ICalculation
    {
        /// <summary>
        /// Builds the default config, the three output child sources and the altitude provider; the
        /// position observer gets its data source only in ApplyConfig.
        /// </summary>
        public DtmElevationCalculation(Guid id)
        {
            Id = id;

            Config = new DtmElevationConfig();

            State = CalculationState.Invalid;

            DataSource = DataSourceFactory.Create(this);
            // Seabed elevation, the position it was queried at, and altimeter elevation each get a
            // child source under this calculation's DataSource.
            seabedElevationDataSource = DataSource.AddChild<ElevationObservation>("DtmElevation", "DTM Elevation");
            seabedGeographic2DDataSource = DataSource.AddChild<Geographic2DObservation>("DtmGeographic2D", "DTM Geographic2D");
            altimeterElevationDataSource = DataSource.AddChild<ElevationObservation>("AltimeterElevation", "Altimeter Elevation");

            // Altitude is read through a provider set up from Config.AltitudeProviderConfig that
            // takes the Distance of each DistanceObservation.
            altitudeProvider = new ObservationDataProviderEx<DistanceObservation, Common.Units.Length>(
                Config.AltitudeProviderConfig, o => o.Distance, Common.Units.Length.Invalid);


            // text item
            TextItem = null; 

            // view model factory
            ViewModelFactory = new DtmElevationCalculationViewModelFactory(this);

            // data observer
            positionObserver = new ObservationObserverEx<Geographic2DObservation>(OnGeographic2D);
        }

        /// <summary>
        /// Written to the Type attribute on save and checked by the factory on load, so changing it
        /// stops saved calculations from being recognised.
        /// </summary>
        internal static readonly string CalculationType = "DtmElevation";
        internal static readonly string CalculationTypeDisplayName = "Dtm elevation";
        internal static readonly string CalculationDescription = "Calcuates the seabed elevation using the DTM at a specified location";


        /// <summary>
        /// Used by the factory; a null name is stored as given and replaces the default name.
        /// </summary>
        public DtmElevationCalculation WithName(string name)
        {
            Config.Name = name;
            return this;
        }

        /// <summary>
        /// Only the latest position is kept, so positions arriving between timer ticks overwrite
        /// each other and at most one is processed per tick.
        /// </summary>
        private void OnGeographic2D(object sender, Geographic2DObservation obs)
        {            
            latestPosition = obs;
        }

        /// <summary>
        /// The Type and Id attributes added here are what the factory reads back to choose this
        /// type and restore the id.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            // only includes config
            var element = Config.ToXElement(name);
            element.Add(
                new XAttribute("Version", 1.0),
                new XAttribute("Type", CalculationType),
                new XAttribute("Id", Id)
            );
            return element;
        }

        /// <summary>
        /// Loads config without binding sources; the factory calls this before loading, and
        /// OnLoaded applies it later.
        /// </summary>
        public void FromXElement(XElement element)
        {
            Config.FromXElement(element);
        }

        /// <summary>
        /// Unlike FromXElement, this also rebinds the position source and altitude provider at
        /// once.
        /// </summary>
        public void ApplyConfig(XElement element)
        {
            Config.FromXElement(element);
            UpdateConfig(Config);
        }

        public Guid Id { get; }
        public string Name => Config.Name;
        public string Description { get; set; }
        public Color Color { get; set; }
        public DataSource DataSource { get; }
        public TextItem TextItem { get; }
        public ICalculationViewModelFactory ViewModelFactory { get; }
        public DtmElevationConfig Config { get; private set; }
        public CalculationState State { get; private set; }

        public event EventHandler ConfigChanged;

        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<CalculationStateEventArgs> StateChanged;

        /// <summary>
        /// State is stored before the event is raised, so anything reading State during or after
        /// the event sees the new value; exceptions from handlers are caught and do not reach
        /// DoUpdate.
        /// </summary>
        private void NotifyCalculationStateChanged(CalculationState state)
        {
            State = state;
            try
            {
                // The state is turned into CalculationStateEventArgs by the implicit operator.
                StateChanged?.Invoke(this, state);
            }
            catch
            {
                // ignored
            }
        }

        public void Load()
        {
            
            
        }

        /// <summary>
        /// Config is applied before the timer is created, so DoUpdate runs with a bound position
        /// source and configured altitude provider.
        /// </summary>
        public void OnLoaded()
        {
            ApplyConfig();

            updateTimer = new NonDriftingTimer
            {
                Interval = TimeSpan.FromSeconds(1.0),
                Callback = DoUpdate
            };
        }

        /// <summary>
        /// The altitude provider always exists from the constructor, while the timer exists only
        /// after OnLoaded.
        /// </summary>
        public void Unload()
        {
            updateTimer?.Dispose();
            positionObserver?.Dispose();
            altitudeProvider.Dispose();
        }

        public void OnUnloaded()
        {
        }

        /// <summary>
        /// A null config is ignored. The object passed becomes Config itself, without a copy; the
        /// configuration view passes in a fresh copy.
        /// </summary>
        public void UpdateConfig(DtmElevationConfig config)
        {
            if (config == null)
                return;

            Config = config;
            ApplyConfig();
        }

        private void ApplyConfig()
        {
            // Resolves the configured position source id to a live data source and hands it to the
            // observer, replacing the earlier binding.
            positionObserver.DataSource = RealTimeObservationService.FindDataSource<Geographic2DObservation>(Config.SensorPositionDataSourceId);
            altitudeProvider.UpdateConfig(Config.AltitudeProviderConfig);
        }

        private readonly ObservationObserverEx<Geographic2DObservation> positionObserver;
        private readonly ObservationDataProviderEx<DistanceObservation, Common.Units.Length> altitudeProvider;
        private Geographic2DObservation latestPosition;
        private NonDriftingTimer updateTimer;
        private readonly DataSource<ElevationObservation> seabedElevationDataSource;
        private readonly DataSource<Geographic2DObservation> seabedGeographic2DDataSource;
        private readonly DataSource<ElevationObservation> altimeterElevationDataSource;


        private void DoUpdate(object state)
        {
            // Takes the latest position and clears it in one atomic step, so a position arriving
            // during this tick is kept for the next one and none is processed twice.
            var latestPos = Interlocked.Exchange(ref latestPosition, null);

            if (latestPos != null)
            {
                // Each result is published only when valid and is stamped with the position's
                // system time, not the time of calculation.
                var calcState = DoCalc(latestPos.Geographic2D);
                if (calcState.SeabedElevation.IsValid)
                {
                    seabedElevationDataSource.Publish
                    (
                        new ElevationObservation
                        (
                            latestPos.SystemTime,
                            calcState.SeabedElevation
                        )
                    );
                }
                if (calcState.AltimeterElevation.IsValid)
                {
                    altimeterElevationDataSource.Publish
                    (
                        new ElevationObservation
                        (
                            latestPos.SystemTime,
                            calcState.AltimeterElevation
                        )
                    );
                }
                if (calcState.MeasuredBodyGeographic2D.IsValid)
                {
                    seabedGeographic2DDataSource.Publish
                    (
                        new Geographic2DObservation
                        (
                            latestPos.SystemTime,
                            calcState.MeasuredBodyGeographic2D
                        )
                    );
                }
                // State is updated only after all observations are published.
                NotifyCalculationStateChanged(calcState);
            }
            else
            {
                // With no new position since the last tick, the shared invalid state is reported.
                NotifyCalculationStateChanged(CalculationState.Invalid);
            }
        }

        private IDtmService dtmProvider;

        /// <summary>
        /// The DTM service is taken from the IoC container on first use and then cached.
        /// </summary>
        private IDtmService DtmProvider => dtmProvider ?? (dtmProvider = IoC.Get<IDtmService>());


        /// <summary>
        /// Each flag is set on its own, so a state can hold a valid altitude with no seabed
        /// elevation. The DTM is queried even when the position is invalid. Altimeter elevation is
        /// set only when both seabed elevation and altitude are valid; for example, a seabed
        /// elevation of -40 and an altitude of 12 give -28.
        /// </summary>
        private CalculationState DoCalc(Geographic2D bodyGeo2D)
        {
            CalculationState state = new CalculationState();
            if (bodyGeo2D.IsValid)
            {
                state.CalculationStateFlags |= CalculationStateFlags.Geographic2DValid;
            }

            state.MeasuredAltitude = altitudeProvider.GetObsValue();
            if (state.MeasuredAltitude.IsValid)
            {
                state.CalculationStateFlags |= CalculationStateFlags.AltitudeValid;
            }


            // The position is stored even when invalid, but DoUpdate publishes it only if valid.
            state.MeasuredBodyGeographic2D = bodyGeo2D;
            state.SeabedElevation = DtmProvider.QueryElevation(bodyGeo2D);
            if (state.SeabedElevation.IsValid)
            {
                state.CalculationStateFlags |= CalculationStateFlags.SeabedElevationValid;

                if (state.MeasuredAltitude.IsValid)
                {
                    state.AltimeterElevation = state.SeabedElevation + state.MeasuredAltitude;
                }
            }

            return state;
        }
    }
}
