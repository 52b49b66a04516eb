/*
 * Simulates a distance sensor. While AutoPayout is on, Distance grows at a constant Rate; Gaussian
 * noise is added only to the published reading, never to the stored Distance. Settings
 * (StartDistance, Rate, AutoPayout, StdDev) round-trip through ToXElement and the XElement
 * constructor. StateToXElement and StateFromXElement carry the live Distance, Rate and AutoPayout.
 * DoSimulation integrates Rate over the time since its previous call, remembered in
 * lastElapsedTime, so the first call only records that baseline. ResetToStart returns Distance to
 * StartDistance.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Simulation.Models
{
    /// <summary>
    /// Model for a simulated distance sensor
    /// </summary>
    internal class SimulatedDistance : SimulationStrategyBase
    {
        #region Fields

        public const string DefaultName = "Simulated Distance";

        public const string DefaultTypeName = "Distance";

        /// <summary>
        /// The Rate setter clamps to ±100 m/s, so a negative rate makes Distance shrink.
        /// </summary>
        private static readonly Speed MaxSpeed = Speed.FromMetersPerSecond(100);

        private static readonly Speed MinSpeed = Speed.FromMetersPerSecond(-100);

        private static readonly Length DefaultDistance = Length.FromDistance(0);

        private static readonly Length DefaultStdDev = Length.Empty;

        /// <summary>
        /// Held with its concrete type so DoSimulation can publish DistanceObservation without
        /// going through the base DataSource property.
        /// </summary>
        private readonly DataSource<DistanceObservation> dataSource;
        private readonly GaussianRandom gaussianRandom;
        private TimeSpan lastElapsedTime;

        private Length startDistance;
        private Speed rate;
        private bool autoPayout;
        private Length stdDev;
        private Length distance;
        #endregion

        #region Constructors

        public SimulatedDistance()
            : this(Guid.NewGuid())
        {
        }

        public SimulatedDistance(Guid id)
        {
            Id = id;
            TypeName = DefaultTypeName;
            var tick = Environment.TickCount;
            gaussianRandom = new GaussianRandom(new Random(tick));
            // No baseline exists yet, so the first auto-payout step only records the elapsed time.
            lastElapsedTime = TimeSpan.MinValue;
            Name = DefaultName;
            startDistance = DefaultDistance;
            distance = startDistance;
            stdDev = DefaultStdDev;
            Rate = Speed.Zero;
            dataSource = new DataSource<DistanceObservation>(this);
            DataSource = dataSource;
        }
        /// <summary>
        /// The explicit Guid cast requires an Id attribute holding a valid Guid; a missing
        /// attribute or bad text throws before any other setting is read.
        /// </summary>
        public SimulatedDistance(XElement element)
            : this((Guid)element.Attribute("Id"))
        {
            FromXElement(element);
            StartDistance = (Length?)element.Element("StartDistance") ?? StartDistance;
            // Written to the field so the live distance starts at the loaded StartDistance without
            // raising a property change.
            distance = startDistance;
            // Assigned to the field, so a value read from XML bypasses the 0–25 m clamp that the
            // StdDev setter applies.
            stdDev = (Length?)element.Element("StdDev") ?? StdDev;
            Rate = (Speed?)element.Element("Rate") ?? Rate;
            AutoPayout = (bool?)element.Element("AutoPayout") ?? false;

        }

        public override XElement ToXElement(XName name)
        {
            var result = base.ToXElement(name);
            result.Add(new XElement("IsEnabled", IsEnabled),
                StartDistance.ToXElement("StartDistance"),
                Rate.ToXElement("Rate"),
                new XElement("AutoPayout", AutoPayout),
                StdDev.ToXElement("StdDev")
                );

            return result;
        }
        #endregion

        #region Public Properties

        public override XElement StateToXElement(XName name)
        {
            // The state written here has no IsEnabled element, though StateFromXElement reads one
            // when present.
            return new XElement(name,
                Distance.ToXElement(DefaultTypeName),
                Rate.ToXElement("Rate"),
                new XElement("AutoPayout", AutoPayout));
        }

        public override void StateFromXElement(XElement element)
        {
            if (element == null) return;
            // Each missing element leaves the current value in place, so a partial state only
            // changes what it contains.
            IsEnabled = (bool?)element.Element("IsEnabled") ?? IsEnabled;
            // The element name is DefaultTypeName ("Distance"), matching what StateToXElement
            // writes.
            Distance = (Length?)element.Element(DefaultTypeName) ?? Distance;
            Rate = (Speed?)element.Element("Rate") ?? Rate;
            AutoPayout = (bool?)element.Element("AutoPayout") ?? AutoPayout;
        }

        public Length StartDistance
        {
            get => startDistance;
            set
            {
                if (startDistance != value)
                {
                    startDistance = value;
                    NotifyConfigChanged();
                }
            }
        }

        public Speed Rate
        {
            get => rate;
            set
            {
                if (rate != value)
                {
                    // The equality check uses the unclamped value; for example, assigning 150 m/s
                    // stores 100 m/s.
                    rate = MathHelpers.Clamp(value, MinSpeed, MaxSpeed);
                    NotifyConfigChanged();
                }
            }
        }

        public bool AutoPayout
        {
            get => autoPayout;
            set
            {
                if (value != autoPayout)
                {
                    autoPayout = value;
                    NotifyConfigChanged();
                }
            }
        }

        public Length StdDev
        {
            get => stdDev;
            set
            {
                if (stdDev != value)
                {
                    // Noise amplitude is held between Length.Empty and 25 m.
                    stdDev = MathHelpers.Clamp(value, Length.Empty, Length.FromMetres(25));
                    NotifyConfigChanged();
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this raises the change every time with no equality check,
        /// using DefaultTypeName as the property name.
        /// </summary>
        public Length Distance
        {
            get => distance;
            set
            {
                distance = value;
                RaisePropertyChanged(DefaultTypeName);
            }
        }

        #endregion

        public override void DoSimulation(TimeSpan elapsed)
        {
            // Returning here also skips updating lastElapsedTime. On re-enable with AutoPayout on,
            // the first step therefore integrates over the whole disabled gap.
            if (!IsEnabled)
                return;

            if (autoPayout)
            {
                // An invalid Distance is not advanced. lastElapsedTime is still updated below, so
                // integration resumes from the next step only.
                if (Distance.IsValid && lastElapsedTime != TimeSpan.MinValue)
                {
                    // Worked case: Rate 2 units/s, previous elapsed 10 s, current 10.5 s, so
                    // Distance grows by 2 × 0.5 = 1 unit.
                    var rateDistance = Length.FromDistance(rate.ToMatchDistanceUnits().Value * (elapsed - lastElapsedTime).TotalSeconds);
                    Distance += rateDistance;
                }
            }
            // Updated even while AutoPayout is off, so switching it on later does not add the time
            // that already passed.
            lastElapsedTime = elapsed;

            // add noise to the output
            var dist = Distance + stdDev * gaussianRandom.NextGaussian();
            dataSource.Publish(new DistanceObservation(TimeController.SystemNow, dist));
        }

        /// <summary>
        /// Resets to start distance.
        /// </summary>
        public void ResetToStart()
        {
            // Goes through the Distance setter, so listeners are notified of the reset.
            Distance = new Length(StartDistance);
        }

    }
}
