/*
 * Holds a configuration that says where a typed value comes from, and a provider that answers
 * value requests according to it. The config stores a source type, data source id, constant, scale
 * factor, CMinusO offset and maximum age, and round-trips them through XML using a parser delegate
 * supplied per TValue. The provider wraps an ObservationDataProvider<TObs> and points it at the
 * configured data source whenever a config is applied. It re-raises that provider's NewObservation
 * events as its own. GetObsValue then scales and offsets the latest observation, returns the
 * constant, or returns the caller's default, depending on the source type.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations
{
    public partial class ObservationDataProviderExConfig<TObs, TValue> : IEquatable<ObservationDataProviderExConfig<TObs, TValue>>
        where TObs : Observation
        where TValue : struct, IUnit<TValue>
    {
        /// <summary>
        /// Parser used by FromXElement for ConstantValue and CMinusO; a null result keeps the
        /// current value, so it decides which elements count as absent.
        /// </summary>
        private readonly Func<XElement, TValue?> valueFromXElementFunc;

        /// <summary>
        /// The object initializer runs after the constructor, so it overrides only the source type,
        /// constant and CMinusO; ScaleFactor stays 1.0 and MaxAge stays 10 seconds. A null argument
        /// gives Angle.Empty as the constant.
        /// </summary>
        public static ObservationDataProviderExConfig<AngleObservation, Angle> CreateAngle(Angle? value = null)
        {
            return new ObservationDataProviderExConfig<AngleObservation, Angle>(
                e => (Angle?)e)
            {
                SourceType = ObservationDataProviderSourceType.None,
                ConstantValue = value ?? Angle.Empty,
                CMinusO = Angle.Empty
            };
        }

        /// <summary>
        /// Length counterpart of CreateAngle, with the same defaults and Length.Empty in place of
        /// Angle.Empty.
        /// </summary>
        public static ObservationDataProviderExConfig<DistanceObservation, Length> CreateDistance(Length? value = null)
        {
            return new ObservationDataProviderExConfig<DistanceObservation, Length>(
                e => (Length?)e)
            {
                SourceType = ObservationDataProviderSourceType.None,
                ConstantValue = value ?? Length.Empty,
                CMinusO = Length.Empty
            };
        }

        /// <summary>
        /// Defaults: no source, empty id, default constant and offset, scale 1.0 so observed values
        /// pass through unscaled, and a 10 second maximum age.
        /// </summary>
        public ObservationDataProviderExConfig(Func<XElement, TValue?> valueFromXElementFunc)
        {
            this.valueFromXElementFunc = valueFromXElementFunc;
            this.SourceType = ObservationDataProviderSourceType.None;
            this.DataSourceId = Guid.Empty;
            this.ConstantValue = default(TValue);
            this.ScaleFactor = 1.0;
            this.CMinusO = default(TValue);
            this.MaxAge = TimeSpan.FromSeconds(10);
        }

        /// <summary>
        /// The parser delegate is shared with the source. Every other member is an enum, Guid,
        /// struct or TimeSpan, so it is copied by value and later edits to either config do not
        /// affect the other.
        /// </summary>
        public ObservationDataProviderExConfig(ObservationDataProviderExConfig<TObs, TValue> other)
        {
            this.valueFromXElementFunc = other.valueFromXElementFunc;
            this.SourceType = other.SourceType;
            this.DataSourceId = other.DataSourceId;
            this.ConstantValue = other.ConstantValue;
            this.ScaleFactor = other.ScaleFactor;
            this.CMinusO = other.CMinusO;
            this.MaxAge = other.MaxAge;
        }

        /// <summary>
        /// Child names must match those read in FromXElement, or a saved config will not restore.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("SourceType", this.SourceType),
                new XElement("DataSourceId", this.DataSourceId),
                this.ConstantValue.ToXElement("ConstantValue"),
                new XElement("ScaleFactor", this.ScaleFactor),
                this.CMinusO.ToXElement("CMinusO"),
                new XElement("MaxAge", this.MaxAge));
        }

        /// <summary>
        /// A null element changes nothing, and each missing child keeps its current value through
        /// the ?? fallback, so a partial element overrides only what it contains. The XElement
        /// explicit casts return null for a missing element and throw FormatException for
        /// unreadable text.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }
            this.SourceType = element.GetElementValue("SourceType", this.SourceType);
            this.DataSourceId = (Guid?)element.Element("DataSourceId") ?? this.DataSourceId;
            this.ConstantValue = valueFromXElementFunc(element.Element("ConstantValue")) ?? this.ConstantValue;
            this.ScaleFactor = (double?)element.Element("ScaleFactor") ?? this.ScaleFactor;
            this.CMinusO = valueFromXElementFunc(element.Element("CMinusO")) ?? this.CMinusO;
            this.MaxAge = (TimeSpan?)element.Element("MaxAge") ?? this.MaxAge;
        }

        public ObservationDataProviderSourceType SourceType { get; set; }

        public Guid DataSourceId { get; set; }

        public TValue ConstantValue { get; set; }

        public double ScaleFactor { get; set; }

        public TValue CMinusO { get; set; }

        public TimeSpan MaxAge { get; set; }
    }

    public class ObservationDataProviderEx<TObs, TValue> : IDisposable
        where TObs : Observation
        where TValue : struct, IUnit<TValue>
    {
        /// <summary>
        /// Picks the TValue out of each TObs; it is handed to the inner provider on every
        /// Observation read.
        /// </summary>
        private readonly Func<TObs, TValue> propertyExtractor;
        /// <summary>
        /// Returned for source type None, and also given to the inner provider as its fallback
        /// value.
        /// </summary>
        private readonly TValue defaultValue;
        public event EventHandler<EventArgs> NewObservation;

        /// <summary>
        /// Null config or extractor throws. The event hookup comes before ApplyConfig, so the inner
        /// provider is already pointed at the configured source when construction ends.
        /// </summary>
        public ObservationDataProviderEx(ObservationDataProviderExConfig<TObs, TValue> config,
            Func<TObs, TValue> propertyExtractor, TValue defaultValue)
        {
            Config = config ?? throw new ArgumentNullException("config");
            this.propertyExtractor = propertyExtractor ?? throw new ArgumentNullException("propertyExtractor");
            this.defaultValue = defaultValue;
            this.ObservationDataProvider = new ObservationDataProvider<TObs>();
            this.ObservationDataProvider.NewObservation +=
                (sender, args) => NewObservation?.Invoke(this, EventArgs.Empty);
            ApplyConfig(Config);
        }

        public ObservationDataProviderExConfig<TObs, TValue> Config { get; private set; }

        public ObservationDataProviderSourceType SourceType => Config.SourceType;

        public ObservationDataProvider<TObs> ObservationDataProvider { get; }

        /// <summary>
        /// For Observation, the scale is applied before the offset. For example, a reading of 10
        /// with ScaleFactor 2 and CMinusO 0.5 gives 10 × 2 + 0.5 = 20.5. A null maxAge falls back
        /// to Config.MaxAge. A source type outside the three handled values throws.
        /// </summary>
        public TValue GetObsValue(TimeSpan? maxAge = null)
        {
            switch (SourceType)
            {
                case ObservationDataProviderSourceType.Observation:
                    var val = this.ObservationDataProvider.GetObsValue(maxAge ?? Config.MaxAge,
                        this.propertyExtractor, defaultValue);
                    val = val.Multiply(Config.ScaleFactor);
                    return val.Add(Config.CMinusO);
                case ObservationDataProviderSourceType.Constant:
                    return Config.ConstantValue;
                case ObservationDataProviderSourceType.None:
                    return defaultValue;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public TimeStampedValue<TValue> GetObsTimeStampedValue(TimeSpan? maxAge = null)
        {
            // The timestamp is the system time of this call, not the time of the underlying
            // observation.
            return new TimeStampedValue<TValue>(TimeController.SystemNow, GetObsValue(maxAge));
        }

        /// <summary>
        /// Null is ignored. ApplyConfig runs before Config is replaced, so an unknown source type
        /// throws and leaves the old config in place. The event is raised even without new data so
        /// that listeners re-read. The config is kept by reference, so later edits to that object
        /// change GetObsValue without re-pointing the inner provider.
        /// </summary>
        public void UpdateConfig(ObservationDataProviderExConfig<TObs, TValue> config)
        {
            if(config == null)
            {
                return;
            }
            ApplyConfig(config);
            Config = config;
            this.NewObservation?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Observation re-points the inner provider at DataSourceId. Constant re-points it at
        /// Guid.Empty. None leaves its current source untouched.
        /// </summary>
        private void ApplyConfig(ObservationDataProviderExConfig<TObs, TValue> config)
        {
            switch (config.SourceType)
            {
                case ObservationDataProviderSourceType.Observation:
                    this.ObservationDataProvider.UpdateSource(config.DataSourceId);
                    break;
                case ObservationDataProviderSourceType.Constant:
                    this.ObservationDataProvider.UpdateSource(Guid.Empty);
                    break;
                case ObservationDataProviderSourceType.None:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Disposes only the inner provider; the wrapper holds no other resources.
        /// </summary>
        public void Dispose()
        {
            this.ObservationDataProvider?.Dispose();
        }
    }
}
