/*
 * Simulates an elevation sensor that, on each enabled step, can move Elevation by Rate times the
 * seconds since the previous step and then publishes a noisy ElevationObservation.
 * prevElapsedSeconds carries the previous step's elapsed time between calls and turns the elapsed
 * value into a per-step interval. Rate is held within ±100 m/s, StdDev within 0 to 25 m, and Depth
 * is Elevation with its sign inverted. The XElement constructor takes the Id attribute first, then
 * reads the IsEnabled, Elevation, Rate, AutoAscend and StdDev elements that ToXElement writes.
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
    // A simulated elevation data source.
    internal class SimulatedElevation : SimulationStrategyBase
    {
        public const string DefaultName = "Simulated Elevation";
        public const string DefaultTypeName = "Elevation";
        private static readonly Speed MaxSpeed = Speed.FromMetersPerSecond(100);
        private static readonly Speed MinSpeed = Speed.FromMetersPerSecond(-100);
        private static readonly Length DefaultElevation = new Length(0, Length.ElevationUnitOfMeasureCode);
        private static readonly Length DefaultStdDev = Length.Empty;

        private DataSource<ElevationObservation> dataSource;
        /// <summary>
        /// Elapsed seconds seen at the previous enabled step; the ascent distance is measured from
        /// here.
        /// </summary>
        private double prevElapsedSeconds;
        private GaussianRandom gaussianRandom;
        private Length elevation;
        private Speed rate;
        private bool autoAscend;
        private Length stdDev;

        public SimulatedElevation() : this(Guid.NewGuid())
        {
        }

        public SimulatedElevation(Guid id)
        {
            Id = id;
            TypeName = DefaultTypeName;
            var seed = Environment.TickCount;
            gaussianRandom = new GaussianRandom(new Random(seed));
            Name = DefaultName;
            Elevation = DefaultElevation;
            StdDev = DefaultStdDev;
            Rate = Speed.Zero;
            dataSource = new DataSource<ElevationObservation>(this);
            DataSource = dataSource;
        }

        /// <summary>
        /// The explicit Guid conversion throws if the Id attribute is absent, so a saved element
        /// must carry it.
        /// </summary>
        public SimulatedElevation(XElement element) : this((Guid)element.Attribute("Id"))
        {
            FromXElement(element);
            // A missing IsEnabled element keeps whatever value the object already has.
            IsEnabled = (bool?)element.Element(nameof(IsEnabled)) ?? IsEnabled;
            Elevation = new Length(element.Element(DefaultTypeName));
            Rate = new Speed(element.Element(nameof(Rate)));
            AutoAscend = (bool?)element.Element(nameof(AutoAscend)) ?? false;
            StdDev = new Length(element.Element(nameof(StdDev)), DefaultStdDev);
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(
                new XElement(nameof(IsEnabled), IsEnabled),
                Elevation.ToXElement(DefaultTypeName),
                Rate.ToXElement(nameof(Rate)),
                new XElement(nameof(AutoAscend), AutoAscend),
                StdDev.ToXElement(nameof(StdDev))
            );
            return element;
        }

        public Length Elevation
        {
            get => elevation;
            set
            {
                if (elevation != value)
                {
                    elevation = value;
                    NotifyConfigChanged();
                    OnPropertyChanged(nameof(Elevation));
                }
            }
        }

        public Length Depth
        {
            get => elevation.Inverse();
            set => Elevation = value.Inverse();
        }

        public Speed Rate
        {
            get => rate;
            set
            {
                if (rate != value)
                {
                    // Stored within ±100 m/s, so setting 150 m/s stores 100.
                    rate = MathHelpers.Clamp(value, MinSpeed, MaxSpeed);
                    NotifyConfigChanged();
                }
            }
        }

        public bool AutoAscend
        {
            get => autoAscend;
            set
            {
                if (value != autoAscend)
                {
                    autoAscend = value;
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
                    stdDev = MathHelpers.Clamp(value, Length.Empty, Length.FromMetres(25));
                    NotifyConfigChanged();
                }
            }
        }

        public override void DoSimulation(TimeSpan elapsed)
        {
            // A disabled source changes no state, including prevElapsedSeconds. After it is
            // re-enabled, the first auto-ascend step covers the whole disabled span.
            if (!IsEnabled)
            {
                return;
            }

            if (autoAscend)
            {
                // Calculate the distance travelled since the previous sim.
                if (elapsed.TotalSeconds < prevElapsedSeconds)
                    prevElapsedSeconds = 0;
                // The distance is Rate's Value times the interval. With rate 2, a previous time of
                // 10 s and elapsed 12.5 s, the elevation rises by 5. Because prevElapsedSeconds is
                // reset when elapsed goes backwards, a restarted clock counts from zero instead of
                // producing a negative interval.
                var deltaDistance = rate.Value * (elapsed.TotalSeconds - prevElapsedSeconds);
                // Calculate the new elevation.
                if (elevation.IsValid)
                {
                    Elevation = new Length(elevation.Value + deltaDistance, Length.ElevationUnitOfMeasureCode);
                }
            }

            // This is recorded on every enabled step, even without auto-ascend, so switching
            // AutoAscend on later does not credit the time that has already passed.
            prevElapsedSeconds = elapsed.TotalSeconds;
            var elapsedTime = TimeController.SystemNow;
            var randomError = stdDev * gaussianRandom.NextGaussian(0, 1);
            // Noise is added only to the published value, and Elevation itself stays noise-free.
            // stdDev is also sent as the observation's stated uncertainty.
            dataSource.Publish(new ElevationObservation(elapsedTime, Elevation + randomError, stdDev));
        }
    }
}
