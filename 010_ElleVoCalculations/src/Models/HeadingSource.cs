/*
 * Builds heading observation sources from XML and corrects and compares the heading observations
 * they receive. The factory reads the Type of the Strategy child element. "Real-Time" gives a
 * real-time strategy. "Simulated" reads a nested Strategy element whose Type picks a CMG heading,
 * fed by the body state provider's 2D geographic data, or a fixed heading. Any other type gives no
 * source at all. Each new observation is corrected with the source's HeadingConfiguration, and
 * IsValid follows the corrected heading. Setting a base observation compares it with the current
 * corrected observation and publishes the heading and time differences to two child data sources.
 */
using System;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Calculations.LocalizedResources;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
    public static class HeadingSourceFactory
    {
        public static HeadingSource Create(XElement element, IBodyStateObservationProvider bodyStateObservationProvider)
        {
            IObservationStrategy<HeadingObservation> defaultObservationStrategy = null;

            var xElementStrategy = element.Element("Strategy");
            // The outer Strategy element must be present with a Type attribute; its value chooses
            // between the real-time and simulated branches below.
            var type = xElementStrategy.Attribute("Type").Value;
            switch (type)
            {
                case "Real-Time":
                    defaultObservationStrategy = new RealTimeObservationStrategy<HeadingObservation>(xElementStrategy);
                    break;
                case "Simulated":
                    // A simulated strategy is described by a second Strategy element nested inside
                    // the first, with its own Type.
                    var xElementStrgy = xElementStrategy.Element("Strategy");
                    switch (xElementStrgy.Attribute("Type").Value)
                    {
                        case "CMG":
                            // The CMG heading is given the body state provider's
                            // Geographic2DDataProvider through an object initializer before it is
                            // wrapped in the simulated strategy.
                            defaultObservationStrategy = new SimulatedObservationStrategy<HeadingObservation, CmgHeading>(new CmgHeading(xElementStrgy) {Geographic2DDataProvider = bodyStateObservationProvider.Geographic2DDataProvider});
                            break;
                        case "Fixed":
                            defaultObservationStrategy = new SimulatedObservationStrategy<HeadingObservation, FixedHeading>(new FixedHeading(xElementStrgy));
                            break;
                    }
                    break;
            }

            // An unknown outer Type, or an unknown inner Type under "Simulated", leaves the
            // strategy null, so the factory returns null.
            if (defaultObservationStrategy != null)
            {
                // The explicit Guid? conversion of the Id attribute yields null when the attribute
                // is absent, in which case a fresh random Guid is used.
                var source = new HeadingSource((Guid?)element.Attribute("Id") ?? Guid.NewGuid(), defaultObservationStrategy);
                // Loading runs after construction, so it replaces the default configuration made
                // in the constructor with the one read from Config.
                source.FromXElement(element);
                return source;
            }

            return null;
        }
    }
    public class HeadingSource : ObservationSource<HeadingObservation>
    {
        public HeadingSource(Guid id, IObservationStrategy<HeadingObservation> observationStrategy)
            : base(id, observationStrategy)
        {
            // Default configuration, kept only until FromXElement reads the Config element.
            Configuration = new HeadingConfiguration();

            // Stays invalid until the first comparison between a current and a base observation.
            DeltaHeading = Angle.Invalid;

            // Both children hang under the base class's ComparisonDataSource, and UpdateComparison
            // publishes to them.
            deltaHeadingDataSource = ComparisonDataSource.AddChild<AngleObservation>("DeltaHeading", "Delta Heading");
            deltaTimeDataSource = ComparisonDataSource.AddChild<TimeSpanObservation>("DeltaTime", "Delta Time");
        }

        public override XElement ToXElement(XName name)
        {
            var xElement = base.ToXElement(name);

            // Written as a Config child so that FromXElement can rebuild the configuration from
            // the same element name.
            xElement.Add(Configuration.ToXElement("Config"));

            return xElement;
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);

            var xElementConfig = xElement.Element("Config");
            // Runs after the base load and always swaps in a new configuration object built from
            // the Config element.
            Configuration = new HeadingConfiguration(xElementConfig);
        }

        public HeadingConfiguration Configuration { get; set; }

        public HeadingObservation BaseObservation { get; private set; }

        public TimeSpan DeltaTime { get; private set; }

        public Angle DeltaHeading { get; private set; }

        public CorrectedObservation<HeadingObservation> GetCorrectedObservation(HeadingObservation item)
        {
            // Keeps the raw item and its corrected copy together with this source as owner.
            var correctedObs = new CorrectedObservation<HeadingObservation>(item, item.ApplyCorrection(Configuration), this);

            return correctedObs;
        }

        public override CorrectedObservation<HeadingObservation> ProcessNewObservation(HeadingObservation item)
        {
            // The raw observation must be non-null and carry a valid heading before any correction
            // is tried.
            if (IsObservationValid(item))
            {
                var correctedObs = GetCorrectedObservation(item);
                // Validity is judged again on the corrected heading, so a correction that gives an
                // invalid heading also clears IsValid.
                IsValid = IsObservationValid(correctedObs?.Corrected);
                return correctedObs;
            }

            // Invalid raw input is not corrected: IsValid is cleared and no corrected observation
            // is returned.
            IsValid = false;

            return null;
        }

        static bool IsObservationValid(HeadingObservation observation)
        {
            return (observation != null) && (observation.Heading.IsValid);
        }

        void UpdateComparison(HeadingObservation currentObs, HeadingObservation baseObs)
        {
            // Without both observations nothing is computed or published, and the previous deltas
            // are kept.
            if ((currentObs != null) && (baseObs != null))
            {
                DeltaTime = currentObs.SystemTime - baseObs.SystemTime;
                DeltaHeading = currentObs.Heading - baseObs.Heading;
                // The raw difference can fall outside the Angle's normal range when the two
                // headings sit on either side of the wrap point, so it is normalised before use.
                DeltaHeading = DeltaHeading.Normalize();

                // Both published values carry the later of the two system times.
                var systemTime = TimeSpan.FromTicks(Math.Max(currentObs.SystemTime.Ticks, baseObs.SystemTime.Ticks));

                deltaTimeDataSource.Publish(new TimeSpanObservation(systemTime, DeltaTime));
                deltaHeadingDataSource.Publish(new AngleObservation(systemTime, DeltaHeading));
            }
        }

        public override void SetBaseObservation(HeadingObservation value)
        {
            BaseObservation = value;

            // The comparison uses the current corrected observation, so when none exists yet the
            // base is only stored.
            UpdateComparison(CurrentObservation?.Corrected, BaseObservation);
        }

        readonly DataSource<AngleObservation> deltaHeadingDataSource;
        readonly DataSource<TimeSpanObservation> deltaTimeDataSource;
    }
}
