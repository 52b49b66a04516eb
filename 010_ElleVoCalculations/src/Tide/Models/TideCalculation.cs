/*
 * Live tide calculation. Every 0.1 s it reads the latest draft and COG elevation from two
 * providers, each limited by its own MaxAge, and derives the COG height above the waterline and
 * the tide. It publishes the valid values to four child data sources stamped with the current
 * system time, then replaces State and raises StateChanged. Config changes reach the providers
 * through UpdateConfig or ApplyConfig(XElement), and OnLoaded applies the config before creating
 * the timer.
 */
using System;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Calculations.Models;
using ElleVo.Calculations.Tide.ViewModels;

namespace ElleVo.Calculations.Tide.Models
{
    internal class TideCalculation : ICalculation
    {
        #region Private Fields

        internal static readonly string CalculationType = "Tide";
        internal static readonly string CalculationTypeDisplayName = "Live Tide Calculation";
        internal static readonly string CalculationDescription = "Calcuates the Tide elevation given a live input of draft and COG elevation";

        /// <summary>
        /// Both providers are built from the default Config in the constructor and follow a loaded
        /// config only once ApplyConfig runs; each falls back to Length.Invalid.
        /// </summary>
        private readonly ObservationDataProviderEx<ElevationObservation, Length> cogElevationProvider;
        private readonly ObservationDataProviderEx<ElevationObservation, Length> draftProvider;

        private NonDriftingTimer updateTimer;

        #endregion
        private readonly DataSource<ElevationObservation> draftElevationDataSource;
        private readonly DataSource<ElevationObservation> cogElevationInputDataSource;
        private readonly DataSource<ElevationObservation> tideDataSource;
        private readonly DataSource<ElevationObservation> cogAboveWaterLineDataSource;

        #region Constructors
        /// <summary>
        /// Registers the four outputs under DataSource; the two input values are republished
        /// alongside the results.
        /// </summary>
        public TideCalculation(Guid id)
        {
            this.Id = id;
            this.Config = new TideCalcConfig();
            this.State = CalculationState.Invalid;
            this.DataSource = DataSourceFactory.Create(this);
            this.draftElevationDataSource = this.DataSource.AddChild<ElevationObservation>("Input-Draft", "Input Draft");
            this.cogElevationInputDataSource = this.DataSource.AddChild<ElevationObservation>("Input-COG-Elevation", "CogElevation");
            this.tideDataSource = this.DataSource.AddChild<ElevationObservation>("Tide", "Tide");
            this.cogAboveWaterLineDataSource = this.DataSource.AddChild<ElevationObservation>("CogAboveWaterline", "COG Above Waterline");

            this.cogElevationProvider = new ObservationDataProviderEx<ElevationObservation, Length>(this.Config.CogElevationProviderConfig, elevationObs => elevationObs.Elevation, Length.Invalid);
            this.draftProvider = new ObservationDataProviderEx<ElevationObservation, Length>(this.Config.DraftProviderConfig, elevationObs => elevationObs.Elevation, Length.Invalid);

            this.TextItem = null;
            this.ViewModelFactory = new TideCalculationViewModelFactory(this);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the name on the current Config and returns this so the factory can chain the call.
        /// </summary>
        public TideCalculation WithName(string name)
        {
            Config.Name = name;
            return this;
        }

        /// <summary>
        /// Adds Version, Type and Id to the serialised config; the factory matches Type and reads
        /// Id when rebuilding the calculation.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var element = Config.ToXElement(name);
            element.Add(new XAttribute("Version", 1d));
            element.Add(new XAttribute("Type", CalculationType));
            element.Add(new XAttribute("Id", this.Id));
            return element;
        }

        /// <summary>
        /// Loads settings without pushing them to the providers; ApplyConfig(XElement) does both.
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

        public TideCalcConfig Config { get; private set; }

        public CalculationState State { get; private set; }

        #endregion

        #region Events

        public event EventHandler ConfigChanged;

        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<CalculationStateEventArgs> StateChanged;


        /// <summary>
        /// State is set before the event, so handlers reading State see the new value.
        /// </summary>
        private void NotifyCalculationStateChanged(CalculationState state)
        {
            State = state;
            try
            {
                StateChanged?.Invoke(this, state);
            }
            catch
            {
                //in cases where the application is performing a shutdown, specifically
                // disposing of real time view models, an exception may get throws
                // but there is nothing we want to do with that exception
            }
        }

        #endregion

        #region ILoadable Implementation
        public void Load()
        {
        }

        /// <summary>
        /// The providers get the current config before the timer starts.
        /// </summary>
        public void OnLoaded()
        {
            this.ApplyConfig();
            this.updateTimer = new NonDriftingTimer { Interval = TimeSpan.FromSeconds(0.1), Callback = this.DoUpdate };
        }

        /// <summary>
        /// Disposes the timer before the providers it reads from.
        /// </summary>
        public void Unload()
        {
            this.updateTimer?.Dispose();
            this.cogElevationProvider.Dispose();
            this.draftProvider.Dispose();
        }

        public void OnUnloaded()
        {
        }
        #endregion

        /// <summary>
        /// A null config is ignored.
        /// </summary>
        public void UpdateConfig(TideCalcConfig config)
        {
            if (config == null)
                return;

            Config = config;

            ApplyConfig();
        }

        private void ApplyConfig()
        {
            draftProvider.UpdateConfig(Config.DraftProviderConfig);
            cogElevationProvider.UpdateConfig(Config.CogElevationProviderConfig);
        }

        /// <summary>
        /// One timestamp is taken before calculating, so all outputs of a tick share it. Each
        /// output is published only when valid, while the state is always replaced.
        /// </summary>
        private void DoUpdate(object state)
        {
            TimeSpan ts = TimeController.SystemNow;
            var data = DoCalc();
            if (data.DraftElevation.IsValid)
            {
                draftElevationDataSource.Publish(new ElevationObservation(ts, data.DraftElevation));
            }

            if (data.CogElevation.IsValid)
            {
                cogElevationInputDataSource.Publish(new ElevationObservation(ts, data.CogElevation));
            }

            if (data.CalculatedTide.IsValid)
            {
                tideDataSource.Publish(new ElevationObservation(ts, data.CalculatedTide));
            }

            if (data.CogAboveWater.IsValid)
            {
                cogAboveWaterLineDataSource.Publish(new ElevationObservation(ts, data.CogAboveWater));
            }

            NotifyCalculationStateChanged(data);
        }

        /// <summary>
        /// Example: a COG 5 m above the keel with a 3 m draft gives a COG 2 m above the waterline;
        /// a COG elevation of 4.5 m then gives a tide of 2.5 m.
        /// </summary>
        private CalculationState DoCalc()
        {
            Length draft = this.draftProvider.GetObsValue(Config.DraftProviderConfig.MaxAge);
            Length boatElevation = this.cogElevationProvider.GetObsValue(Config.CogElevationProviderConfig.MaxAge);

            Length cogAboveWaterLine = Config.CogAboveKeel - draft;
            Length tide = boatElevation - cogAboveWaterLine;

            return new CalculationState(boatElevation, draft, tide, cogAboveWaterLine);
        }
    }
}
