/*
 * Applies a configurable numeric filter to one, two or three values taken from incoming
 * observations and republishes the results through a child data source named "Filtered". Each
 * calculation builds an observation data provider from its provider config, subscribes to that
 * provider's NewObservation event, and creates one IFilterStrategy per value through
 * FilterStrategyFactory. ApplyConfig tears all of this down and rebuilds it, and it runs from
 * OnLoaded, after XML is read, and after UpdateConfig or ApplyConfigWithSave. In the two- and
 * three-value variants, each observation is turned into doubles, filtered, turned back into unit
 * values, wrapped by obsCreator into a new observation, published, and summarised as an immutable
 * state object raised through StateChanged. Configuration round-trips through XML as one element
 * holding nested DataProviderConfig and, for the single-value variant, GateConfig children.
 */
using System;
using System.IO;
using System.Windows.Data;
using System.Xml.Linq;
using ElleVo.BigTextView.Models;
using ElleVo.Calculations.Models;
using ElleVo.Common.Filters;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System.Runtime.CompilerServices;
using ElleVo.Common.Events;
using ElleVo.Calculations.FilterCalc.ViewModels;
using System.Windows.Media;

namespace ElleVo.Calculations.FilterCalc
{
	internal partial class FilterCalc<TObs, TValue> : ICalculation
        where TObs : Observation
        where TValue : struct, IUnit<TValue>
    {
        /// <summary>
        /// Reads the unit value from an observation; passed into every data provider that
        /// ApplyConfig creates.
        /// </summary>
        private readonly Func<TObs, TValue> propertyExtractor;
        /// <summary>
        /// Passed together with propertyExtractor into each new data provider.
        /// </summary>
        private readonly TValue defaultValue;
        private readonly Func<TValue, double> numberExtractor;
        private readonly Func<double, TValue> numberToProperty;
        private readonly Func<TimeSpan, TValue, TObs> obsCreator;
        /// <summary>
        /// The "Filtered" child added to DataSource in the constructor; output observations leave
        /// the calculation through it.
        /// </summary>
        private readonly DataSource<TObs> outputDataSource;
        private readonly IValueConverter valueConverter;
        /// <summary>
        /// Replaced on every ApplyConfig, so it stays null until OnLoaded or ApplyConfig has run;
        /// calling ResetFilter before then throws NullReferenceException.
        /// </summary>
        private IFilterStrategy filter;
        private ICalculationViewModelFactory viewModelFactory;
        private Color color;

        /// <summary>
        /// Only stores collaborators and builds the view model factory and data sources; no data
        /// provider or filter exists yet, so the calculation receives nothing until ApplyConfig
        /// runs.
        /// </summary>
        public FilterCalc(FilterCalcConfig config, ObservationDataProviderExConfig<TObs, TValue> dataProviderConfig, IValueConverter valueConverter, Func<TObs, TValue> propertyExtractor, TValue defaultValue, Func<TValue, double> numberExtractor, Func<double, TValue> numberToProperty, Func<TimeSpan, TValue, TObs> obsCreator, FilterGateConfig<TValue> gateConfig)
        {
            Config = config;
            DataProviderConfig = dataProviderConfig;
            this.propertyExtractor = propertyExtractor;
            this.defaultValue = defaultValue;
            this.numberExtractor = numberExtractor;
            this.numberToProperty = numberToProperty;
            this.obsCreator = obsCreator;
            this.valueConverter = valueConverter;
            GateConfig = gateConfig;

            // The factory gets a reference to this instance and the same converter passed to the
            // constructor.
            viewModelFactory = new FilterCalculationViewModelFactory<TObs, TValue>(this, valueConverter);

            // The child is added once here, so the same output channel survives every later
            // ApplyConfig rebuild.
            DataSource = new DataSource(this);
            outputDataSource = DataSource.AddChild<TObs>("Filtered");
        }

        public FilterCalcConfig Config { get; set; }

        public ObservationDataProviderExConfig<TObs, TValue> DataProviderConfig { get; set; }

        public FilterGateConfig<TValue> GateConfig { get; set; }

        public ObservationDataProviderEx<TObs, TValue> DataProvider { get; set; }
        
        public DataSource DataSource { get; }

        /// <summary>
        /// Id and Name read straight from Config, so reading new XML into Config changes them at
        /// once.
        /// </summary>
        public Guid Id
        {
            get => Config.Id;
        }

        public string Name
        {
            get => Config.Name;
        }

        public string Description { get => string.Empty; }

        public Color Color { get => color; set => color = value; }

        public TextItem TextItem { get; }
        public ICalculationViewModelFactory ViewModelFactory => viewModelFactory;

        /// <summary>
        /// The child element names written here must match the names ApplyConfig(XElement) looks
        /// up, or a saved configuration will not load back.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            //config

            var x = Config.ToXElement(name);

            x.Add(DataProviderConfig.ToXElement(XName.Get("DataProviderConfig")));
            x.Add(GateConfig.ToXElement(XName.Get("GateConfig")));
            return x;
        }

        /// <summary>
        /// Reads into the existing config objects instead of replacing them, then rebuilds the
        /// pipeline. If a DataProviderConfig or GateConfig child is missing, XElement.Element
        /// returns null and that null is what FromXElement receives.
        /// </summary>
        public void ApplyConfig(XElement element)
        {
            Config.FromXElement(element);
            DataProviderConfig.FromXElement(element.Element(XName.Get("DataProviderConfig")));
            GateConfig.FromXElement(element.Element(XName.Get("GateConfig")));
            ApplyConfig();
        }        

        public event EventHandler ConfigChanged;

        /// <summary>
        /// Raised only by explicit calls; plain ApplyConfig does not raise it.
        /// </summary>
        public void NotifyConfigChanged() => ConfigChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Load and Unload do nothing; the pipeline is built in OnLoaded and torn down in
        /// OnUnloaded.
        /// </summary>
        public void Load() { }

        public void OnLoaded()
        {
            ApplyConfig();
        }

        public void Unload() { }

        public void OnUnloaded() => Dispose();

        /// <summary>
        /// Unsubscribes before disposing so the old provider can no longer call OnNewObservation.
        /// DataProvider keeps pointing at the disposed provider until ApplyConfig replaces it.
        /// </summary>
        void Dispose()
        {
            if (DataProvider != null)
            {
                DataProvider.NewObservation -= OnNewObservation;
                DataProvider.Dispose();
            }
        }

        /// <summary>
        /// Order matters: the old provider is released first so two providers never feed the same
        /// handler, then a new provider is built and subscribed, then a new filter is made from
        /// FilterType and Period and reset. Any earlier filter history is discarded, so every apply
        /// restarts filtering from an empty state.
        /// </summary>
        public void ApplyConfig()
        {
            Dispose();

            DataProvider = new ObservationDataProviderEx<TObs, TValue>(DataProviderConfig, propertyExtractor, defaultValue);
            DataProvider.UpdateConfig(DataProviderConfig);
            DataProvider.NewObservation += OnNewObservation;

            filter = FilterStrategyFactory.Create(Config.FilterType, Config.Period);
            filter.Reset();
        }

        /// <summary>
        /// Same rebuild as ApplyConfig, followed by ConfigChanged so listeners learn that the
        /// configuration changed.
        /// </summary>
        public void ApplyConfigWithSave()
        {
            ApplyConfig();
            NotifyConfigChanged();
        }

        /// <summary>
        /// Clears the current filter's history without rebuilding the provider.
        /// </summary>
        public void ResetFilter() => filter.Reset();

        public event EventHandler<Common.Events.EventArgs<CalcState>> StateChanged;

        public CalcState State { get; private set; }
        /// <summary>
        /// State is stored before the event fires so handlers reading State see the new value;
        /// exceptions from handlers are swallowed so a failing subscriber never reaches the caller.
        /// </summary>
        void NotifyCalculationStateChanged(CalcState state)
        {
            State = state;
            try
            {
                StateChanged?.Invoke(this, state);
            }
            catch { }
        }
    }

    /// <summary>
    /// Immutable snapshot of a two-value calculation after one observation; every value is display
    /// text, and "--" marks an output that was not computed.
    /// </summary>
    class CalcState2
    {
        public CalcState2(TimeSpan systemTimeUpdate, bool inputValid, string inputValue, bool outputValid, string outputValue, bool inputValid2, string inputValue2, bool outputValid2, string outputValue2)
        {
            SystemTimeUpdate = systemTimeUpdate;
            InputValid = inputValid;
            InputValue = inputValue;
            OutputValid = outputValid;
            OutputValue = outputValue;
            InputValid2 = inputValid2;
            InputValue2 = inputValue2;
            OutputValid2 = outputValid2;
            OutputValue2 = outputValue2;
        }

        public TimeSpan SystemTimeUpdate { get; }
        public bool InputValid { get; }
        public string InputValue { get; }
        public bool OutputValid { get; }
        public string OutputValue { get; }

        public bool InputValid2 { get; }
        public string InputValue2 { get; }
        public bool OutputValid2 { get; }
        public string OutputValue2 { get; }
    }

    /// <summary>
    /// Two-value variant: one provider extracts both values, each value runs through its own
    /// filter, and obsCreator combines both filtered values into one published observation.
    /// </summary>
    class FilterCalc2<TObs, TValue1, TValue2> : ICalculation
    where TObs : Observation
    where TValue1 : struct, IUnit<TValue1>
    where TValue2 : struct, IUnit<TValue2>
    {
        /// <summary>
        /// Channel 1 and channel 2 each have an extractor, a default value and a pair of
        /// conversions between the unit and double, so the filters only ever handle doubles.
        /// </summary>
        private readonly Func<TObs, TValue1> propertyExtractor;
        private readonly TValue1 defaultValue;
        private readonly Func<TValue1, double> numberExtractor;
        private readonly Func<double, TValue1> numberToProperty;
        private readonly Func<TObs, TValue2> propertyExtractor2;
        private readonly TValue2 defaultValue2;
        private readonly Func<TValue2, double> numberExtractor2;
        private readonly Func<double, TValue2> numberToProperty2;
        /// <summary>
        /// Receives the update time, both filtered unit values and the source observation, and
        /// returns the observation that is published.
        /// </summary>
        private readonly Func<TimeSpan, TValue1, TValue2, TObs, TObs> obsCreator;
        private readonly DataSource<TObs> outputDataSource;
        /// <summary>
        /// Used only to turn filtered values into strings for CalcState2.
        /// </summary>
        private readonly IValueConverter valueConverter1, valueConverter2;
        private ObservationDataProviderEx2<TObs, TValue1, TValue2> dataProvider;
        /// <summary>
        /// A separate filter per channel keeps their histories apart; both are built with the same
        /// FilterType and Period.
        /// </summary>
        private IFilterStrategy filter;
        private IFilterStrategy filter2;

        public FilterCalc2(FilterCalcConfig config, ObservationDataProviderEx2Config<TObs, TValue1, TValue2> dataProviderConfig, IValueConverter valueConverter1, Func<TObs, TValue1> propertyExtractor, TValue1 defaultValue, Func<TValue1, double> numberExtractor, Func<double, TValue1> numberToProperty, IValueConverter valueConverter2, Func<TObs, TValue2> propertyExtractor2, TValue2 defaultValue2, Func<TValue2, double> numberExtractor2, Func<double, TValue2> numberToProperty2, Func<TimeSpan, TValue1, TValue2, TObs, TObs> obsCreator)
        {
            Config = config;
            DataProviderConfig = dataProviderConfig;
            this.propertyExtractor = propertyExtractor;
            this.defaultValue = defaultValue;
            this.numberExtractor = numberExtractor;
            this.numberToProperty = numberToProperty;
            this.obsCreator = obsCreator;
            this.valueConverter1 = valueConverter1;
            this.valueConverter2 = valueConverter2;
            this.propertyExtractor2 = propertyExtractor2;
            this.defaultValue2 = defaultValue2;
            this.numberExtractor2 = numberExtractor2;
            this.numberToProperty2 = numberToProperty2;

            // Unlike FilterCalc, the factory is assigned once to a getter-only property.
            ViewModelFactory = new FilterCalculation2ViewModelFactory<TObs, TValue1, TValue2>(this, valueConverter1, valueConverter2);

            DataSource = new DataSource(this);
            outputDataSource = DataSource.AddChild<TObs>("Filtered");
        }
        
        /// <summary>
        /// Replaced only by UpdateConfig; ApplyConfig(XElement) changes the existing instance in
        /// place.
        /// </summary>
        public FilterCalcConfig Config { get; private set; }

        public ObservationDataProviderEx2Config<TObs, TValue1, TValue2> DataProviderConfig { get; private set; }

        public DataSource DataSource { get; }

        public Guid Id
        {
            get => Config.Id;
        }

        public string Name
        {
            get => Config.Name;
        }

        public string Description { get => string.Empty; }

        public Color Color { get; set; }

        public TextItem TextItem { get; }
        public ICalculationViewModelFactory ViewModelFactory { get; }

        /// <summary>
        /// Writes no GateConfig element because this variant has no gate configuration.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            //config

            var x = Config.ToXElement(name);

            x.Add(DataProviderConfig.ToXElement(XName.Get("DataProviderConfig")));
            return x;
        }

        public void ApplyConfig(XElement element)
        {
            Config.FromXElement(element);
            DataProviderConfig.FromXElement(element.Element(XName.Get("DataProviderConfig")));
            ApplyConfig();
        }

        public event EventHandler ConfigChanged;

        public void NotifyConfigChanged() => ConfigChanged?.Invoke(this, EventArgs.Empty);

        public void Load() { }

        public void OnLoaded()
        {
            ApplyConfig();
        }

        public void Unload() { }

        public void OnUnloaded() => Dispose();

        void Dispose()
        {
            if (dataProvider != null)
            {
                dataProvider.NewObservation -= OnNewObservation;
                dataProvider.Dispose();
            }
        }

        /// <summary>
        /// A null argument keeps the current value, and a value equal to the current one is
        /// ignored; otherwise a new instance is built from the argument instead of storing the
        /// caller's object. The pipeline is rebuilt and ConfigChanged is raised every time, even
        /// when nothing differed.
        /// </summary>
        public void UpdateConfig(FilterCalcConfig config, ObservationDataProviderEx2Config<TObs, TValue1, TValue2> dataProviderConfig)
        {
            if (config != null && !config.Equals(Config))
            {
                Config = new FilterCalcConfig(config);
            }
            if (dataProviderConfig != null && !dataProviderConfig.Equals(DataProviderConfig))
            {
                DataProviderConfig = new ObservationDataProviderEx2Config<TObs, TValue1, TValue2>(dataProviderConfig);
            }

            ApplyConfig();
            NotifyConfigChanged();
        }

        /// <summary>
        /// Same teardown-then-rebuild order as FilterCalc.ApplyConfig, with both filters recreated
        /// and reset, so both channels restart together.
        /// </summary>
        private void ApplyConfig()
        {
            Dispose();

            dataProvider = new ObservationDataProviderEx2<TObs, TValue1, TValue2>(DataProviderConfig, propertyExtractor, defaultValue, propertyExtractor2, defaultValue2);
            dataProvider.UpdateConfig(DataProviderConfig);
            dataProvider.NewObservation += OnNewObservation;

            filter = FilterStrategyFactory.Create(Config.FilterType, Config.Period);
            filter2 = FilterStrategyFactory.Create(Config.FilterType, Config.Period);
            filter.Reset();
            filter2.Reset();
        }

        /// <summary>
        /// Runs for each NewObservation from the current provider: reads both values, filters them,
        /// publishes a combined observation and refreshes State.
        /// </summary>
        private void OnNewObservation(object sender, EventArgs e)
        {
            try
            {
                // The value tuple supplies the filter inputs, and the observation is passed on to
                // obsCreator as the source.
                var tupInput = dataProvider.GetObsValue();
                var obs = dataProvider.GetObs();

                var obsValue1 = numberExtractor(tupInput.Item1);
                var obsValue2 = numberExtractor2(tupInput.Item2);

                // The observation goes through if at least one channel is numeric and a source
                // observation exists. For example, 4.0 and NaN passes; NaN and NaN, or a null obs,
                // falls to the else branch.
                if ((!double.IsNaN(obsValue1) || !double.IsNaN(obsValue2)) && obs != null)
                {
                    // A NaN input is still fed to its filter, so valid1 and valid2 reflect each
                    // filter's output and not its input.
                    var filteredVal = filter.Filter(obsValue1);
                    var filteredObsValue = numberToProperty(filteredVal);
                    bool valid1 = !double.IsNaN(filteredVal);

                    var filteredVal2 = filter2.Filter(obsValue2);
                    var filteredObsValue2 = numberToProperty2(filteredVal2);
                    bool valid2 = !double.IsNaN(filteredVal2);

                    // The published observation is stamped with TimeController.SystemNow, not with
                    // the source observation's time.
                    var outObs = obsCreator(TimeController.SystemNow, filteredObsValue, filteredObsValue2, obs);
                    outputDataSource.Publish(outObs);

                    // Both input flags are set to true in this branch; each output flag comes from
                    // its filter result, and output text comes from the matching converter.
                    State = new CalcState2(
                        TimeController.SystemNow,
                        true, tupInput.Item1.ToString(), 
                        valid1, (string)valueConverter1.Convert(filteredObsValue, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture), 
                        true, tupInput.Item2.ToString(),
                        valid2, (string)valueConverter2.Convert(filteredObsValue2, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture));
                    NotifyCalculationStateChanged(State);
                }
                else
                {
                    // Nothing is published and neither filter receives a value, so filter state is
                    // unchanged; outputs show "--".
                    State = new CalcState2(
                        TimeController.SystemNow,
                        false, tupInput.Item1.ToString(),
                        false, "--",
                        false, tupInput.Item2.ToString(),
                        false, "--");
                    NotifyCalculationStateChanged(State);
                }
            }
            catch (Exception ex)
            {
                // Any exception from extraction, conversion, filtering or publishing is traced and
                // dropped, so it does not propagate into the provider's event raise, and State
                // keeps its previous value.
                System.Diagnostics.Trace.WriteLine("Error in filter calc" + ex.Message);
            }
        }

        public event EventHandler<Common.Events.EventArgs<CalcState2>> StateChanged;

        public CalcState2 State { get; private set; }
        /// <summary>
        /// Swallows handler exceptions for the same reason as in FilterCalc.
        /// </summary>
        private void NotifyCalculationStateChanged(CalcState2 state)
        {
            State = state;
            try
            {
                StateChanged?.Invoke(this, state);
            }
            catch { }
        }
    }

    /// <summary>
    /// Three-value form of CalcState2, with the same meaning for flags, text and "--".
    /// </summary>
    class CalcState3
    {
        public CalcState3(TimeSpan systemTimeUpdate, bool inputValid, string inputValue, bool outputValid, string outputValue, bool inputValid2, string inputValue2, bool outputValid2, string outputValue2, bool inputValid3, string inputValue3, bool outputValid3, string outputValue3)
        {
            SystemTimeUpdate = systemTimeUpdate;
            InputValid = inputValid;
            InputValue = inputValue;
            OutputValid = outputValid;
            OutputValue = outputValue;
            InputValid2 = inputValid2;
            InputValue2 = inputValue2;
            OutputValid2 = outputValid2;
            OutputValue2 = outputValue2;
            InputValid3 = inputValid3;
            InputValue3 = inputValue3;
            OutputValid3 = outputValid3;
            OutputValue3 = outputValue3;
        }

        public TimeSpan SystemTimeUpdate { get; }
        public bool InputValid { get; }
        public string InputValue { get; }
        public bool OutputValid { get; }
        public string OutputValue { get; }

        public bool InputValid2 { get; }
        public string InputValue2 { get; }
        public bool OutputValid2 { get; }
        public string OutputValue2 { get; }

        public bool InputValid3 { get; }
        public string InputValue3 { get; }
        public bool OutputValid3 { get; }
        public string OutputValue3 { get; }
    }

    /// <summary>
    /// Three-value variant following the same pattern as FilterCalc2, with a third extractor,
    /// filter and converter and an obsCreator that combines three filtered values.
    /// </summary>
    class FilterCalc3<TObs, TValue1, TValue2, TValue3> : ICalculation
    where TObs : Observation
    where TValue1 : struct, IUnit<TValue1>
    where TValue2 : struct, IUnit<TValue2>
    where TValue3 : struct, IUnit<TValue3>
    {
        private readonly Func<TObs, TValue1> propertyExtractor;
        private readonly TValue1 defaultValue;
        private readonly Func<TValue1, double> numberExtractor;
        private readonly Func<double, TValue1> numberToProperty;
        private readonly Func<TObs, TValue2> propertyExtractor2;
        private readonly TValue2 defaultValue2;
        private readonly Func<TValue2, double> numberExtractor2;
        private readonly Func<double, TValue2> numberToProperty2;
        private readonly Func<TObs, TValue3> propertyExtractor3;
        private readonly TValue3 defaultValue3;
        private readonly Func<TValue3, double> numberExtractor3;
        private readonly Func<double, TValue3> numberToProperty3;
        /// <summary>
        /// Receives the update time, the three filtered unit values and the source observation.
        /// </summary>
        private readonly Func<TimeSpan, TValue1, TValue2, TValue3, TObs, TObs> obsCreator;
        private readonly DataSource<TObs> outputDataSource;
        /// <summary>
        /// Used only to format the three filtered values into CalcState3 text.
        /// </summary>
        private readonly IValueConverter valueConverter1, valueConverter2, valueConverter3;
        private ObservationDataProviderEx3<TObs, TValue1, TValue2, TValue3> dataProvider;
        private IFilterStrategy filter;
        private IFilterStrategy filter2;
        /// <summary>
        /// All three filters share FilterType and Period but keep separate histories.
        /// </summary>
        private IFilterStrategy filter3;

        public FilterCalc3(FilterCalcConfig config, ObservationDataProviderEx3Config<TObs, TValue1, TValue2, TValue3> dataProviderConfig, IValueConverter valueConverter1, Func<TObs, TValue1> propertyExtractor, TValue1 defaultValue, Func<TValue1, double> numberExtractor, Func<double, TValue1> numberToProperty, IValueConverter valueConverter2, Func<TObs, TValue2> propertyExtractor2, TValue2 defaultValue2, Func<TValue2, double> numberExtractor2, Func<double, TValue2> numberToProperty2, IValueConverter valueConverter3, Func<TObs, TValue3> propertyExtractor3, TValue3 defaultValue3, Func<TValue3, double> numberExtractor3, Func<double, TValue3> numberToProperty3, Func<TimeSpan, TValue1, TValue2, TValue3, TObs, TObs> obsCreator)
        {
            Config = config;
            DataProviderConfig = dataProviderConfig;
            this.propertyExtractor = propertyExtractor;
            this.defaultValue = defaultValue;
            this.numberExtractor = numberExtractor;
            this.numberToProperty = numberToProperty;
            this.obsCreator = obsCreator;
            this.valueConverter1 = valueConverter1;
            this.valueConverter2 = valueConverter2;
            this.valueConverter3 = valueConverter3;
            this.propertyExtractor2 = propertyExtractor2;
            this.defaultValue2 = defaultValue2;
            this.numberExtractor2 = numberExtractor2;
            this.numberToProperty2 = numberToProperty2;
            this.propertyExtractor3 = propertyExtractor3;
            this.defaultValue3 = defaultValue3;
            this.numberExtractor3 = numberExtractor3;
            this.numberToProperty3 = numberToProperty3;

            ViewModelFactory = new FilterCalculation3ViewModelFactory<TObs, TValue1, TValue2, TValue3>(this, valueConverter1, valueConverter2, valueConverter3);

            DataSource = new DataSource(this);
            outputDataSource = DataSource.AddChild<TObs>("Filtered");
        }

        public FilterCalcConfig Config { get; private set; }

        public ObservationDataProviderEx3Config<TObs, TValue1, TValue2, TValue3> DataProviderConfig { get; private set; }

        public DataSource DataSource { get; }

        public Guid Id
        {
            get => Config.Id;
        }

        public string Name
        {
            get => Config.Name;
        }

        public string Description { get => string.Empty; }

        public Color Color { get; set; }

        public TextItem TextItem { get; }
        public ICalculationViewModelFactory ViewModelFactory { get; }

        /// <summary>
        /// Writes no GateConfig element, matching what ApplyConfig(XElement) reads back.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            //config

            var x = Config.ToXElement(name);

            x.Add(DataProviderConfig.ToXElement(XName.Get("DataProviderConfig")));
            return x;
        }

        public void ApplyConfig(XElement element)
        {
            Config.FromXElement(element);
            DataProviderConfig.FromXElement(element.Element(XName.Get("DataProviderConfig")));
            ApplyConfig();
        }

        public event EventHandler ConfigChanged;

        public void NotifyConfigChanged() => ConfigChanged?.Invoke(this, EventArgs.Empty);

        public void Load() { }

        public void OnLoaded()
        {
            ApplyConfig();
        }

        public void Unload() { }

        public void OnUnloaded() => Dispose();

        void Dispose()
        {
            if (dataProvider != null)
            {
                dataProvider.NewObservation -= OnNewObservation;
                dataProvider.Dispose();
            }
        }

        /// <summary>
        /// Same rules as FilterCalc2.UpdateConfig: null or equal arguments keep the current config,
        /// and the rebuild and ConfigChanged always happen.
        /// </summary>
        public void UpdateConfig(FilterCalcConfig config, ObservationDataProviderEx3Config<TObs, TValue1, TValue2, TValue3> dataProviderConfig)
        {
            if (config != null && !config.Equals(Config))
            {
                Config = new FilterCalcConfig(config);
            }
            if (dataProviderConfig != null && !dataProviderConfig.Equals(DataProviderConfig))
            {
                DataProviderConfig = new ObservationDataProviderEx3Config<TObs, TValue1, TValue2, TValue3>(dataProviderConfig);
            }

            ApplyConfig();
            NotifyConfigChanged();
        }

        /// <summary>
        /// Releases the old provider before building the new one, then recreates and resets all
        /// three filters, so every channel restarts together.
        /// </summary>
        private void ApplyConfig()
        {
            Dispose();

            dataProvider = new ObservationDataProviderEx3<TObs, TValue1, TValue2, TValue3>(DataProviderConfig, propertyExtractor, defaultValue, propertyExtractor2, defaultValue2, propertyExtractor3, defaultValue3);
            dataProvider.UpdateConfig(DataProviderConfig);
            dataProvider.NewObservation += OnNewObservation;

            filter = FilterStrategyFactory.Create(Config.FilterType, Config.Period);
            filter2 = FilterStrategyFactory.Create(Config.FilterType, Config.Period);
            filter3 = FilterStrategyFactory.Create(Config.FilterType, Config.Period);
            filter.Reset();
            filter2.Reset();
            filter3.Reset();
        }

        /// <summary>
        /// Same flow as FilterCalc2.OnNewObservation, extended to three channels.
        /// </summary>
        private void OnNewObservation(object sender, EventArgs e)
        {
            try
            {
                var tupInput = dataProvider.GetObsValue();
                var obs = dataProvider.GetObs();

                var obsValue1 = numberExtractor(tupInput.Item1);
                var obsValue2 = numberExtractor2(tupInput.Item2);
                var obsValue3 = numberExtractor3(tupInput.Item3);

                // At least one numeric value and a non-null source observation are required. For
                // example, NaN, 2.5, NaN passes, and only channel 2 has a numeric input to filter.
                if ((!double.IsNaN(obsValue1) || !double.IsNaN(obsValue2) || !double.IsNaN(obsValue3)) && obs != null)
                {
                    // Each filter is fed its input even when that input is NaN; each valid flag
                    // comes from that filter's output.
                    var filteredVal = filter.Filter(obsValue1);
                    var filteredObsValue = numberToProperty(filteredVal);
                    bool valid1 = !double.IsNaN(filteredVal);

                    var filteredVal2 = filter2.Filter(obsValue2);
                    var filteredObsValue2 = numberToProperty2(filteredVal2);
                    bool valid2 = !double.IsNaN(filteredVal2);

                    var filteredVal3 = filter3.Filter(obsValue3);
                    var filteredObsValue3 = numberToProperty3(filteredVal3);
                    bool valid3 = !double.IsNaN(filteredVal3);

                    // Stamped with TimeController.SystemNow and built from all three filtered
                    // values plus the source observation.
                    var outObs = obsCreator(TimeController.SystemNow, filteredObsValue, filteredObsValue2, filteredObsValue3, obs);
                    outputDataSource.Publish(outObs);

                    State = new CalcState3(
                        TimeController.SystemNow,
                        true, tupInput.Item1.ToString(), 
                        valid1, (string)valueConverter1.Convert(filteredObsValue, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture), 
                        true, tupInput.Item2.ToString(), 
                        valid2, (string)valueConverter2.Convert(filteredObsValue2, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture),
                        true, tupInput.Item3.ToString(),
                        valid3, (string)valueConverter3.Convert(filteredObsValue3, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture));
                    NotifyCalculationStateChanged(State);
                }
                else
                {
                    // With no usable input, nothing is published, the filters are not advanced,
                    // and all three outputs show "--".
                    State = new CalcState3(
                        TimeController.SystemNow,
                        false, tupInput.Item1.ToString(), 
                        false, "--", 
                        false, tupInput.Item2.ToString(), 
                        false, "--",
                        false, tupInput.Item3.ToString(),
                        false, "--");
                    NotifyCalculationStateChanged(State);
                }
            }
            catch (Exception ex)
            {
                // Any failure during processing is traced and dropped, so State keeps its previous
                // value.
                System.Diagnostics.Trace.WriteLine("Error in filter calc" + ex.Message);
            }
        }

        public event EventHandler<Common.Events.EventArgs<CalcState3>> StateChanged;

        public CalcState3 State { get; private set; }
        /// <summary>
        /// Handler exceptions are swallowed so a failing subscriber cannot break observation
        /// processing.
        /// </summary>
        private void NotifyCalculationStateChanged(CalcState3 state)
        {
            State = state;
            try
            {
                StateChanged?.Invoke(this, state);
            }
            catch 
            {          
            }
        }
    }
}
