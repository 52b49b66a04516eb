namespace ElleVo.NavViewCore.Observations
{
    using System;
    using System.Xml.Linq;

    using ElleVo.Common.Extensions;
    using ElleVo.Common.Time;
    using ElleVo.Common.Units;

    /// <summary>
    /// Configuration for an observation data provider
    /// </summary>
    /// <typeparam name="TObs">Type of observation this provides</typeparam>
    /// <typeparam name="TValue1">Type of value 1</typeparam>
    /// <typeparam name="TValue2">Type of value 2</typeparam>
    public partial class ObservationDataProviderEx2Config<TObs, TValue1, TValue2> : IEquatable<ObservationDataProviderEx2Config<TObs, TValue1, TValue2>>
        where TObs : Observation
        where TValue1 : struct, IUnit<TValue1>
        where TValue2 : struct, IUnit<TValue2>
    {
        /// <summary>
        /// These parsers turn a settings element into a nullable value, and a null result keeps the
        /// current value. The copy constructor shares them.
        /// </summary>
        private readonly Func<XElement, TValue1?> value1FromXElementFunc;
        private readonly Func<XElement, TValue2?> value2FromXElementFunc;

        /// <summary>
        /// Construct instance
        /// </summary>
        /// <param name="value1FromXElementFunc">Function to extract the value from XElement for value 1</param>
        /// <param name="value2FromXElementFunc">Function to extract the value from XElement for value 2</param>
        public ObservationDataProviderEx2Config(
            Func<XElement, TValue1?> value1FromXElementFunc,
            Func<XElement, TValue2?> value2FromXElementFunc)
        {
            this.value1FromXElementFunc = value1FromXElementFunc;
            this.value2FromXElementFunc = value2FromXElementFunc;
            // With these defaults the provider reads live data with a 10 s age limit. Scale 1 and
            // a default offset pass values through unchanged until settings say otherwise.
            SourceType = ObservationDataProviderSourceType.Observation;
            DataSourceId = Guid.Empty;
            MaxAge = TimeSpan.FromSeconds(10);
            ConstantValue1 = default;
            ScaleFactor1 = 1.0;
            CMinusO1 = default;
            ConstantValue2 = default;
            ScaleFactor2 = 1.0;
            CMinusO2 = default;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other">Instance to copy</param>
        public ObservationDataProviderEx2Config(ObservationDataProviderEx2Config<TObs, TValue1, TValue2> other)
        {
            value1FromXElementFunc = other.value1FromXElementFunc;
            value2FromXElementFunc = other.value2FromXElementFunc;
            SourceType = other.SourceType;
            DataSourceId = other.DataSourceId;
            MaxAge = other.MaxAge;
            ConstantValue1 = other.ConstantValue1;
            ScaleFactor1 = other.ScaleFactor1;
            CMinusO1 = other.CMinusO1;
            ConstantValue2 = other.ConstantValue2;
            ScaleFactor2 = other.ScaleFactor2;
            CMinusO2 = other.CMinusO2;
        }

        /// <summary>
        /// Converts to XML
        /// </summary>
        /// <param name="name">Name of the config element</param>
        /// <returns>Config serialized in XML</returns>
        public XElement ToXElement(XName name)
        {
            // Element names must match those read by FromXElement, or saved settings will not load
            // back.
            return new XElement(name,
                new XElement("SourceType", SourceType),
                new XElement("DataSourceId", DataSourceId),
                new XElement("MaxAge", MaxAge),
                ConstantValue1.ToXElement("ConstantValue1"),
                new XElement("ScaleFactor1", ScaleFactor1),
                CMinusO1.ToXElement("CMinusO1"),
                ConstantValue2.ToXElement("ConstantValue2"),
                new XElement("ScaleFactor2", ScaleFactor2),
                CMinusO2.ToXElement("CMinusO2")
            );
        }

        /// <summary>
        /// Updates the config from an XML element.  Elements that are not present are not updated.
        /// </summary>
        /// <param name="element">XML element to parse</param>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;
            // Each setting falls back to its current value when its element is missing, so partial
            // XML only changes what it contains.
            SourceType = element.GetElementValue("SourceType", SourceType);
            DataSourceId = (Guid?)element.Element("DataSourceId") ?? DataSourceId;
            MaxAge = (TimeSpan?)element.Element("MaxAge") ?? MaxAge;
            // The parser is called even when the element is absent, so it must accept null and
            // return null.
            ConstantValue1 = value1FromXElementFunc(element.Element("ConstantValue1")) ?? ConstantValue1;
            ScaleFactor1 = (double?)element.Element("ScaleFactor1") ?? ScaleFactor1;
            CMinusO1 = value1FromXElementFunc(element.Element("CMinusO1")) ?? CMinusO1;
            ConstantValue2 = value2FromXElementFunc(element.Element("ConstantValue2")) ?? ConstantValue2;
            ScaleFactor2 = (double?)element.Element("ScaleFactor2") ?? ScaleFactor2;
            CMinusO2 = value2FromXElementFunc(element.Element("CMinusO2")) ?? CMinusO2;
        }

        /// <summary>
        /// Type of source
        /// </summary>
        public ObservationDataProviderSourceType SourceType { get; set; }

        /// <summary>
        /// Data source Guid
        /// </summary>
        public Guid DataSourceId { get; set; }

        /// <summary>
        /// Constant value 1
        /// </summary>
        public TValue1 ConstantValue1 { get; set; }

        /// <summary>
        /// Maximum age of an observation value
        /// </summary>
        public TimeSpan MaxAge { get; set; }

        /// <summary>
        /// Value 1 Scale factor to be multiplied with data from source
        /// </summary>
        public double ScaleFactor1 { get; set; }

        /// <summary>
        /// Value 1 Offset to be added to data after scale factor is applied
        /// </summary>
        public TValue1 CMinusO1 { get; set; }

        /// <summary>
        /// Constant value 2
        /// </summary>
        public TValue2 ConstantValue2 { get; set; }

        /// <summary>
        /// Value 2 Scale factor to be multiplied with data from source
        /// </summary>
        public double ScaleFactor2 { get; set; }

        /// <summary>
        /// Value 2 Offset to be added to data after scale factor is applied
        /// </summary>
        public TValue2 CMinusO2 { get; set; }
    }

    /// <summary>
    /// Observation data provider with 2 values
    /// </summary>
    /// <typeparam name="TObs">Type of observation this provides</typeparam>
    /// <typeparam name="TValue1">Value 1 type</typeparam>
    /// <typeparam name="TValue2">Value 2 type</typeparam>
    public sealed class ObservationDataProviderEx2<TObs, TValue1, TValue2> : IDisposable
        where TObs : Observation
        where TValue1 : struct, IUnit<TValue1>
        where TValue2 : struct, IUnit<TValue2>
    {
        private readonly Func<TObs, TValue1> property1Extractor;
        private readonly TValue1 defaultValue1;
        private readonly Func<TObs, TValue2> property2Extractor;
        private readonly TValue2 defaultValue2;

        /// <summary>
        /// Instantiates the Ex2 data provider
        /// </summary>
        /// <param name="config">Configuration of observation provider</param>
        /// <param name="property1Extractor">Function to extract property 1 from an observation</param>
        /// <param name="defaultValue1">Default value to be used for value 1 when data is not available</param>
        /// <param name="property2Extractor">Function to extract property 2 from an observation</param>
        /// <param name="defaultValue2">Default value to be used for value 2 when data is not available</param>
        public ObservationDataProviderEx2(
            ObservationDataProviderEx2Config<TObs, TValue1, TValue2> config,
            Func<TObs, TValue1> property1Extractor,
            TValue1 defaultValue1,
            Func<TObs, TValue2> property2Extractor,
            TValue2 defaultValue2)
        {
            // All three arguments are checked here, so GetObsValue can use Config and the
            // extractors without null checks.
            Config = config ?? throw new ArgumentNullException(nameof(config));
            this.property1Extractor = property1Extractor ?? throw new ArgumentNullException(nameof(property1Extractor));
            this.defaultValue1 = defaultValue1;
            this.property2Extractor = property2Extractor ?? throw new ArgumentNullException(nameof(property2Extractor));
            this.defaultValue2 = defaultValue2;
            ObservationDataProvider = new ObservationDataProvider<TObs>();
            ApplyConfig(Config);
            // Events from the inner provider are forwarded with this object as sender and empty
            // arguments.
            ObservationDataProvider.NewObservation += (sender, args) =>
            {
                NewObservation?.Invoke(this, EventArgs.Empty);
            };
        }

        /// <summary>
        /// Configuration of the observation provider.
        /// The configuration can be modified which will cause the provider 2 to possibly switch
        /// from the actual observation to constant.
        /// </summary>
        public ObservationDataProviderEx2Config<TObs, TValue1, TValue2> Config { get; private set; }

        /// <summary>
        /// Source type
        /// </summary>
        public ObservationDataProviderSourceType SourceType => Config.SourceType;

        /// <summary>
        /// Observation data provider
        /// </summary>
        public ObservationDataProvider<TObs> ObservationDataProvider { get; }

        /// <summary>
        /// Fired when there is a new observation available from the provider.
        /// </summary>
        public event EventHandler<EventArgs> NewObservation;

        /// <summary>
        /// Gets the observation values.  The values are updated based on the Input Provider's configuration.
        /// If configuration is "Constant", constant values 1 and 2 are returned.
        /// If configuration is "Observation", observation value is extracted for property 1 and 2
        ///    from the observation according to scale factor and offset provided.
        /// </summary>
        /// <param name="maxAge">Maximum age of the observation to return</param>
        /// <returns>Tuple containing the observation value</returns>
        public Tuple<TValue1, TValue2> GetObsValue(TimeSpan? maxAge = null)
        {
            switch (SourceType)
            {
                case ObservationDataProviderSourceType.Observation:
                    // Scale is applied first and then the offset; for example source 10, scale 2
                    // and offset 1 give 21. The same order applies to value 2.
                    var value1 = ObservationDataProvider
                        .GetObsValue(maxAge ?? Config.MaxAge, property1Extractor, defaultValue1)
                        .Multiply(Config.ScaleFactor1)
                        .Add(Config.CMinusO1);
                    var value2 = ObservationDataProvider
                        .GetObsValue(maxAge ?? Config.MaxAge, property2Extractor, defaultValue2)
                        .Multiply(Config.ScaleFactor2)
                        .Add(Config.CMinusO2);
                    return Tuple.Create(value1, value2);
                case ObservationDataProviderSourceType.Constant:
                    return Tuple.Create(Config.ConstantValue1, Config.ConstantValue2);
                case ObservationDataProviderSourceType.None:
                    // A provider set to None always gives the default values and never reads a
                    // source.
                    return Tuple.Create(defaultValue1, defaultValue2);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Gets the observation value from the source requested.
        /// If source type is constant, returns null, else returns the observation value
        /// </summary>
        public TObs GetObs(TimeSpan? maxAge = null)
        {
            switch (SourceType)
            {
                case ObservationDataProviderSourceType.Observation:
                    return ObservationDataProvider.GetObs(maxAge ?? Config.MaxAge);
                case ObservationDataProviderSourceType.Constant:
                    // Constant mode has no observation object, so callers must read values through
                    // GetObsValue.
                    return null;
                case ObservationDataProviderSourceType.None:
                    return null;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Gets the time stamped observation value considering if this provider is configured
        /// for a constant.
        /// </summary>
        /// <param name="maxAge">Maximum age of an observation to return</param>
        /// <returns>The observation values stamped with the current system time</returns>
        public TimeStampedValue<Tuple<TValue1, TValue2>> GetObsTimeStampedValue(TimeSpan? maxAge = null)
        {
            // The stamp is the current system time, not the time of the observation, even in
            // Constant mode.
            return new TimeStampedValue<Tuple<TValue1, TValue2>>(TimeController.SystemNow, GetObsValue(maxAge));
        }

        /// <summary>
        /// Updates the configuration of this input provider and
        ///    switched between the specific source or constant based on the new configuration
        /// </summary>
        /// <param name="config">New configuration</param>
        public void UpdateConfig(ObservationDataProviderEx2Config<TObs, TValue1, TValue2> config)
        {
            // A null config is ignored and the current one kept.
            if (config == null)
                return;

            // The source is switched before Config is replaced, so an unknown source type throws
            // and leaves the old config in place.
            ApplyConfig(config);
            // The instance is stored, not copied, so later edits to it change this provider's
            // behaviour without another UpdateConfig.
            Config = config;
            // Raised even when no new data arrived, so listeners re-read values after a config
            // change.
            NewObservation?.Invoke(this, EventArgs.Empty);
        }

        private void ApplyConfig(ObservationDataProviderEx2Config<TObs, TValue1, TValue2> config)
        {
            switch (config.SourceType)
            {
                case ObservationDataProviderSourceType.Observation:
                    ObservationDataProvider.UpdateSource(config.DataSourceId);
                    break;
                case ObservationDataProviderSourceType.Constant:
                    // Constant mode points the provider at the empty Guid, detaching it from any
                    // live source.
                    ObservationDataProvider.UpdateSource(Guid.Empty);
                    break;
                case ObservationDataProviderSourceType.None:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Dispose the input provider
        /// </summary>
        public void Dispose()
        {
            ObservationDataProvider?.Dispose();
        }
    }
}
