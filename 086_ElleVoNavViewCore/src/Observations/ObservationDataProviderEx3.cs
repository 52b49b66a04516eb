using System;
using ElleVo.Common.Time;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    ///     Wraps current observation data holder to extract up to three unit values and present as a provider.
    /// </summary>
    /// <typeparam name="TObs">Type of Observation the Value is to be extracted from</typeparam>
    /// <typeparam name="TValue1">Unit Type of value being extracted</typeparam>
    /// <typeparam name="TValue2">Unit Type of value being extracted</typeparam>
    /// <typeparam name="TValue3">Unit Type of value being extracted</typeparam>
    public sealed class ObservationDataProviderEx3<TObs, TValue1, TValue2, TValue3> : IDisposable
        where TObs : Observation
        where TValue1 : struct, IUnit<TValue1>
        where TValue2 : struct, IUnit<TValue2>
        where TValue3 : struct, IUnit<TValue3>
    {
        /// <summary>
        /// Each extractor is paired with the default value that is returned for its slot when the
        /// source is None.
        /// </summary>
        private readonly Func<TObs, TValue1> property1Extractor;
        private readonly TValue1 defaultValue1;
        private readonly Func<TObs, TValue2> property2Extractor;
        private readonly TValue2 defaultValue2;
        private readonly Func<TObs, TValue3> property3Extractor;
        private readonly TValue3 defaultValue3;

        public ObservationDataProviderEx3(ObservationDataProviderEx3Config<TObs, TValue1, TValue2, TValue3> config, 
            Func<TObs, TValue1> property1Extractor, TValue1 defaultValue1,
            Func<TObs, TValue2> property2Extractor, TValue2 defaultValue2,
            Func<TObs, TValue3> property3Extractor, TValue3 defaultValue3)
        {
            // Config must be non-null because SourceType and every scale, offset and constant are
            // read from it on each call.
            Config = config ?? throw new ArgumentNullException(nameof(config));
            this.property1Extractor = property1Extractor ?? throw new ArgumentNullException(nameof(property1Extractor));
            this.defaultValue1 = defaultValue1;
            this.property2Extractor = property2Extractor ?? throw new ArgumentNullException(nameof(property2Extractor));
            this.defaultValue2 = defaultValue2;
            this.property3Extractor = property3Extractor ?? throw new ArgumentNullException(nameof(property3Extractor));
            this.defaultValue3 = defaultValue3;

            // create the data publisher
            ObservationDataProvider = new ObservationDataProvider<TObs>();
            // Events are re-raised with this wrapper as sender, so subscribers never see the inner
            // provider or its event arguments.
            ObservationDataProvider.NewObservation += (sender, args) => NewObservation?.Invoke(this, EventArgs.Empty);
            ApplyConfig(Config);
        }

        public ObservationDataProviderEx3Config<TObs, TValue1, TValue2, TValue3> Config { get; private set; }
        public ObservationDataProviderSourceType SourceType => Config.SourceType;
        public ObservationDataProvider<TObs> ObservationDataProvider { get; }

        public event EventHandler<EventArgs> NewObservation;

        /// <summary>
        ///     Get tuple value of current Value.
        /// </summary>
        /// <param name="maxAge">Optional definition of backward Age constraint over timed ObservationDataProvider</param>
        public Tuple<TValue1, TValue2, TValue3> GetObsValue(TimeSpan? maxAge = default)
        {
            // The mode is read from the current Config on every call, so UpdateConfig takes effect
            // on the next read.
            switch (this.SourceType)
            {
                case ObservationDataProviderSourceType.Observation:
                    // The value is scaled first and then offset: result = raw * ScaleFactor +
                    // CMinusO. For example, raw 10 with scale 2 and offset 0.5 gives 20.5.
                    var value1 = this.ObservationDataProvider.GetObsValue(maxAge ?? Config.MaxAge, property1Extractor, defaultValue1);
                    value1 = value1.Multiply(Config.ScaleFactor1);
                    value1 = value1.Add(Config.CMinusO1);
                    // The three values are read one after another, so they can come from different
                    // observations if a new one arrives between the reads.
                    var value2 = ObservationDataProvider.GetObsValue(maxAge ?? Config.MaxAge, property2Extractor, defaultValue2);
                    value2 = value2.Multiply(Config.ScaleFactor2);
                    value2 = value2.Add(Config.CMinusO2);
                    var value3 = ObservationDataProvider.GetObsValue(maxAge ?? Config.MaxAge, property3Extractor, defaultValue3);
                    value3 = value3.Multiply(Config.ScaleFactor3);
                    value3 = value3.Add(Config.CMinusO3);
                    return Tuple.Create(value1, value2, value3);
                case ObservationDataProviderSourceType.Constant:
                    // Constant mode returns the configured constants unchanged; scale factors and
                    // offsets apply only in Observation mode.
                    return Tuple.Create(Config.ConstantValue1, Config.ConstantValue2, Config.ConstantValue3);
                case ObservationDataProviderSourceType.None:
                    return Tuple.Create(defaultValue1, defaultValue2, defaultValue3);
                default:
                    // Any enum value not handled above throws, so adding a new source type needs a
                    // case here as well.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        ///     Get an Observation data of the source type.
        ///     Always returns default(TObs) for a constant or NONE source types.
        /// </summary>
        /// <param name="maxAge">Optional definition of backward Age constraint over timed ObservationDataProvider</param>
        public TObs GetObs(TimeSpan? maxAge = default)
        {
            switch (this.SourceType)
            {
                case ObservationDataProviderSourceType.Observation:
                    // An explicit maxAge overrides Config.MaxAge; with none given, the configured
                    // age limit applies.
                    return this.ObservationDataProvider.GetObs(maxAge ?? Config.MaxAge);
                case ObservationDataProviderSourceType.Constant:
                    return default(TObs);
                case ObservationDataProviderSourceType.None:
                    return default(TObs);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        ///     Package the last value as a timestamped Value.
        ///     Timestamp is current time regardless when source data was published.
        ///     Use .CurrentObservation to get timestamp from source data.
        /// </summary>
        /// <param name="maxAge">Optional definition of backward Age constraint over timed ObservationDataProvider</param>
        public TimeStampedValue<Tuple<TValue1, TValue2, TValue3>> GetObsTimeStampedValue(TimeSpan? maxAge = default)
        {
            // The stamp is taken when this method is called, so two calls on the same observation
            // get different times.
            return new TimeStampedValue<Tuple<TValue1, TValue2, TValue3>>(TimeController.SystemNow, GetObsValue(maxAge));
        }

        /// <summary>
        ///     Updates the source config
        /// </summary>
        public void UpdateConfig(ObservationDataProviderEx3Config<TObs, TValue1, TValue2, TValue3> config)
        {
            // A null config is ignored, and the previous configuration and source stay in place.
            if (config == null) return;
            // The source is switched before Config is replaced, so if ApplyConfig throws, Config
            // still holds the previous settings.
            ApplyConfig(config);
            Config = config;
            // Listeners are notified even without new data, so they re-read the values under the
            // new configuration.
            NewObservation?.Invoke(this, EventArgs.Empty);
        }

        private void ApplyConfig(ObservationDataProviderEx3Config<TObs, TValue1, TValue2, TValue3> config)
        {
            switch (config.SourceType)
            {
                case ObservationDataProviderSourceType.Observation:
                    // Observation mode subscribes the inner provider to the configured data source
                    // id.
                    this.ObservationDataProvider.UpdateSource(config.DataSourceId);
                    break;
                case ObservationDataProviderSourceType.Constant:
                    // Constant mode points the provider at Guid.Empty instead of a live source.
                    this.ObservationDataProvider.UpdateSource(Guid.Empty);
                    break;
                // None leaves the inner provider on whatever source it had; GetObsValue and GetObs
                // ignore it in this mode.
                case ObservationDataProviderSourceType.None:
                    // do nothing
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #region // IDisposable ----------------------------------------------------
        public void Dispose()
        {
            this.ObservationDataProvider?.Dispose();
        }
        #endregion

    }
}
