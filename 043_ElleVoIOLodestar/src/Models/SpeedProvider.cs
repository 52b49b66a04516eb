/*
 * Supplies speed observations for output. SpeedProviderConfig holds the source data source id, a
 * fallback or forced standard deviation and a latency, and it round-trips through XML with value
 * equality. SpeedProvider binds an observer to the configured source and drops missing or invalid
 * speeds. It fills in the standard deviation, shifts the time back by the latency and raises
 * NewObservation.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.IO.Lodestar.Models
{
#pragma warning disable CS0659,CS0661
    internal class SpeedProviderConfig : IEquatable<SpeedProviderConfig>
#pragma warning restore CS0659,CS0661
    {
        public static TimeSpan MinLatancy = TimeSpan.Zero;
        public static TimeSpan MaxLatency = TimeSpan.FromSeconds(3);
        public static Length MinStdDev = Length.Empty;
        public static Length MaxStdDev = Length.FromMetres(100);

        public SpeedProviderConfig()
        {
            SpeedDataSourceId = Guid.Empty;
            OverrideAccuracy = false;
            SpeedStdDev = Speed.FromMetersPerSecond(0.5);
            Latency = TimeSpan.Zero;
        }

        public SpeedProviderConfig(SpeedProviderConfig other)
        {
            SpeedDataSourceId = other.SpeedDataSourceId;
            OverrideAccuracy = other.OverrideAccuracy;
            SpeedStdDev = other.SpeedStdDev;
            Latency = other.Latency;
        }

        /// <summary>
        /// Returns null both for a missing element and when parsing throws, so a bad element yields
        /// no config instead of an exception.
        /// </summary>
        public static explicit operator SpeedProviderConfig(XElement element)
        {
            if (element == null)
                return null;

            try
            {
                // Starting from defaults means any children missing from the element keep those
                // defaults.
                var sonState = new SpeedProviderConfig();
                sonState.FromXElement(element);
                return sonState;
            }
            catch
            {
                return null;
            }
        }

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XElement("SpeedDataSourceId", SpeedDataSourceId),
                new XElement("OverrideAccuracy", OverrideAccuracy),
                SpeedStdDev.ToXElement("SpeedStdDev"),
                new XElement("Latency", Latency));
            return element;
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            // A missing child keeps the current value through the ?? fallback, while a present but
            // malformed one makes the cast throw.
            SpeedDataSourceId = (Guid?) element.Element("SpeedDataSourceId") ?? SpeedDataSourceId;
            OverrideAccuracy = (bool?) element.Element("OverrideAccuracy") ?? OverrideAccuracy;
            SpeedStdDev = (Speed?) element.Element("SpeedStdDev") ?? SpeedStdDev;
            Latency = (TimeSpan?) element.Element("Latency") ?? Latency;
        }

        public Guid SpeedDataSourceId { get; set; }

        public bool OverrideAccuracy { get; set; }

        public Speed SpeedStdDev { get; set; }

        public TimeSpan Latency { get; set; }

        public bool Equals(SpeedProviderConfig other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Compares all four settings by value; NavSystemSvsAiding uses this to skip rebinding
            // when nothing changed.
            return SpeedDataSourceId.Equals(other.SpeedDataSourceId) &&
                   OverrideAccuracy == other.OverrideAccuracy &&
                   SpeedStdDev.Equals(other.SpeedStdDev) &&
                   Latency == other.Latency;
        }
    }

#pragma warning disable CS0659,CS0661
    internal class SpeedProvider : OutputDataProvider
#pragma warning restore CS0659,CS0661
    {
        private readonly ObservationObserverEx<SpeedObservation> elevationObserver;

        public SpeedProvider()
        {
            Config = new SpeedProviderConfig();

            elevationObserver = new ObservationObserverEx<SpeedObservation>(OnSpeedObservation);
        }

        public override XElement ToXElement(XName name)
        {
            // The Version attribute is written here, but FromXElement does not read it.
            var element = new XElement(name,
                new XAttribute("Version", "1.0"),
                Config.ToXElement("Config"));
            return element;
        }

        public override void FromXElement(XElement element)
        {
            if (element == null)
                return;

            Config.FromXElement(element.Element("Config"));
        }

        public SpeedProviderConfig Config { get; private set; }

        public event EventHandler<ObservationEventArgs<SpeedObservation>> NewObservation;


        private void OnSpeedObservation(object sender, SpeedObservation observation)
        {
            if (observation is null)
                return;

            if (!observation.Speed.IsValid)
                return;

            var stdDev = observation.SigmaSpeed;
            // With OverrideAccuracy set, the configured value always replaces the sigma; otherwise
            // it is used only when the observation has no valid sigma.
            if (Config.OverrideAccuracy || !stdDev.IsValid)
                stdDev = Config.SpeedStdDev;

            // The time is moved back by Latency: a SystemTime of 10.0 s with 0.2 s latency is
            // published as 9.8 s.
            NewObservation?.Invoke(this,
                (ObservationEventArgs<SpeedObservation>)
                    new SpeedObservation(observation.SystemTime - Config.Latency,
                        observation.Speed, stdDev));
        }

        public void UpdateConfig(SpeedProviderConfig config)
        {
            if (config is null)
                return;

            // The given object itself is stored, and the observer is rebound to the data source
            // found for its id.
            Config = config;

            elevationObserver.DataSource =
                RealTimeObservationService.FindDataSource<SpeedObservation>(config.SpeedDataSourceId);
        }

        public override void Initialize()
        {
            try
            {
                // An exception during the lookup is swallowed; Config has already been replaced by
                // then, but the observer keeps its earlier source.
                UpdateConfig(Config);
            }
            catch
            {
            }
        }

        public override void Cleanup()
        {
            elevationObserver.Dispose();
        }
    }
}
