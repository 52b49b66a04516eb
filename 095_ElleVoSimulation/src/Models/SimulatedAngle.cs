/*
 * Produces a synthetic angle reading on each simulation step. The reading is the configured Angle,
 * plus a cosine swing of amplitude Peak over Period when Peak is set, plus Gaussian noise scaled
 * by StdDev when that is set. The result is normalized, stored in CurrentValue and published as an
 * AngleObservation through the data source built in the constructor. Configuration round-trips
 * through XML: the XElement constructor first lets the base class read its part, then reads the
 * Angle, Peak, StdDev and Period child elements that ToXElement writes.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Simulation.Models
{
    // A simulated angle data source.
    internal class SimulatedAngle : SimulationStrategyBase
    {
        public const string DefaultName = "Simulated Angle";
        public const string DefaultTypeName = "Angle";
        private GaussianRandom gaussianRandom;
        private Angle angle;
        private Angle stdDev;
        private TimeSpan period;
        /// <summary>
        /// Lower bound enforced by the Period setter, so the swing never repeats faster than once
        /// every 5 seconds.
        /// </summary>
        private static readonly TimeSpan MinPeriod = TimeSpan.FromSeconds(5);
        private static readonly TimeSpan DefaultPeriod = TimeSpan.FromSeconds(20);
        private Angle lastValue;

        public SimulatedAngle()
        {
            TypeName = DefaultTypeName;
            // Seeding from the tick count gives each run a different noise sequence.
            var seed = Environment.TickCount;
            gaussianRandom = new GaussianRandom(new Random(seed));
            Id = Guid.NewGuid();
            Name = DefaultName;
            Angle = Angle.Empty;
            Peak = Angle.Empty;
            Period = DefaultPeriod;
            DataSource = DataSourceFactory.CreateForObservations(this, ObservationType.Angle);
        }

        public SimulatedAngle(XElement element)
            : this()
        {
            FromXElement(element);
            // The base angle is stored under the element named by DefaultTypeName, matching what
            // ToXElement writes.
            Angle = new Angle(element.Element(DefaultTypeName), 0);
            Peak = new Angle(element.Element(nameof(Peak)), 0);
            StdDev = new Angle(element.Element(nameof(StdDev)), 0);
            // A missing Period element yields null and falls back to DefaultPeriod, and the Period
            // setter still raises values below MinPeriod.
            Period = (TimeSpan?)element.Element(nameof(Period)) ?? DefaultPeriod;
            DataSource = DataSourceFactory.CreateForObservations(this, ObservationType.Angle);
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(
                Angle.ToXElement(DefaultTypeName),
                Peak.ToXElement(nameof(Peak)),
                StdDev.ToXElement(nameof(StdDev)),
                new XElement(nameof(Period), Period)
            );
            return element;
        }

        public Angle Angle
        {
            get => angle;
            set
            {
                if (angle != value)
                {
                    angle = value;
                    NotifyConfigChanged();
                    OnPropertyChanged(nameof(Angle));
                }
            }
        }

        public Angle Peak { get; set; }

        public Angle StdDev
        {
            get => stdDev;
            set
            {
                if (stdDev != value)
                {
                    // The change check compares the unclamped value, and the stored value is
                    // limited to 0 to 5 degrees, so setting 8 degrees stores 5.
                    stdDev = MathHelpers.Clamp(value, Angle.Empty, Angle.FromDegrees(5));
                    NotifyConfigChanged();
                }
            }
        }

        public TimeSpan Period
        {
            get { return period; }
            set
            {
                period = value;
                // Values below MinPeriod are raised to it, for example 2 seconds becomes 5.
                if (period < MinPeriod)
                {
                    period = MinPeriod;
                }
            }
        }

        public Angle CurrentValue
        {
            get => lastValue;
            set
            {
                // Change notification fires only when the published value actually differs from
                // the previous one.
                if (value != lastValue)
                {
                    lastValue = value;
                    RaisePropertyChanged(nameof(CurrentValue));
                }
            }
        }

        public override void DoSimulation(TimeSpan elapsed)
        {
            var value = Angle;
            if (Peak != Angle.Empty)
            {
                // The phase is 2π times the fraction of Period elapsed. With Period 20 s and
                // elapsed 5 s the phase is π/2, cosine is 0 and no offset is added. At elapsed 0
                // the full Peak is added.
                var conversion = (2 * Math.PI) / Period.TotalSeconds * elapsed.TotalSeconds;
                var peak = Math.Cos(conversion) * Peak.DecimalDegrees;
                value = value + Angle.FromDegrees(peak);
            }
            if (stdDev != Angle.Empty)
            {
                // A standard normal sample scaled by stdDev, so about two thirds of the errors
                // fall within one stdDev of zero.
                var randomError = stdDev * gaussianRandom.NextGaussian(0, 1);
                value = value + randomError;
            }
            // Normalizing keeps the swing and noise from pushing the published angle outside the
            // range that Normalize produces.
            CurrentValue = value.Normalize();
            var observation = new AngleObservation(TimeController.SystemNow, CurrentValue);
            DataSource.PublishObservation(observation);
        }
    }
}
