/*
 * Simulates an angular-velocity sensor. Each DoSimulation call takes the base AngularVelocity,
 * adds an optional cosine swing of amplitude Peak repeating every Period, and adds optional
 * Gaussian noise scaled by StdDev. It stores the result in CurrentValue and publishes it as a
 * body-frame observation on a child data source. The XElement constructor first runs the default
 * constructor, then overwrites the settings from the XML and rebuilds the data source. ToXElement
 * writes the same element names back.
 */
using System;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System.Xml.Linq;

namespace ElleVo.Simulation.Models
{
    /// <summary>
    /// Model for a simulated angular velocity sensor
    /// </summary>
    internal class SimulatedAngularVelocity : SimulationStrategyBase
    {
        #region Fields

        public const string DefaultName = "Simulated Angular Velocity";

        public const string DefaultTypeName = "Angular Velocity";

        private GaussianRandom gaussianRandom;

        private DataSource<AngularVelocityObservation> angularVelocityDataSource;
        private AngularVelocity angularVelocity;
        private AngularVelocity stdDev;
        /// <summary>
        /// Floor for Period: the Period setter raises any smaller value to 5 seconds.
        /// </summary>
        private readonly TimeSpan MinPeriod = TimeSpan.FromSeconds(5);
        private readonly TimeSpan DefaultPeriod = TimeSpan.FromSeconds(20);
        private TimeSpan period;
        private AngularVelocity lastValue;

        #endregion

        #region Constructors

        public SimulatedAngularVelocity()
        {
            TypeName = DefaultTypeName;
            // Each instance gets its own seeded Random, so noise differs between sensors unless
            // two are created within the same tick and get the same seed.
            var tick = Environment.TickCount;
            gaussianRandom = new GaussianRandom(new Random(tick));
            Id = Guid.NewGuid();
            Name = DefaultName;
            AngularVelocity = AngularVelocity.Zero;
            Peak = AngularVelocity.Zero;
            Period = DefaultPeriod;
            InitDataSource();
        }

        public SimulatedAngularVelocity(XElement element)
            : this()
        {
            FromXElement(element);
            AngularVelocity = new AngularVelocity(element.Element("AngularVelocity"));
            Peak = new AngularVelocity(element.Element("Peak"));
            StdDev = new AngularVelocity(element.Element("StdDev"));
            // A missing Period element casts to a null TimeSpan?, so the 20-second default is used
            // instead.
            Period = (TimeSpan?)element.Element("Period") ?? DefaultPeriod;
            // Replaces the data source already created by the default constructor this constructor
            // chains to.
            InitDataSource();
        }

        private void InitDataSource()
        {
            DataSource = DataSourceFactory.Create(this);
            angularVelocityDataSource = DataSource.AddChild<AngularVelocityObservation>("AngularVelocity", DefaultTypeName);
        }

        public override XElement ToXElement(XName name)
        {
            var result = base.ToXElement(name);
            result.Add(AngularVelocity.ToXElement("AngularVelocity"),
                Peak.ToXElement("Peak"),
                StdDev.ToXElement("StdDev"),
                new XElement("Period", Period));
            return result;
        }

        #endregion

        #region Public Properties

        public AngularVelocity AngularVelocity
        {
            get => angularVelocity;
            set
            {
                if (angularVelocity != value)
                {
                    angularVelocity = value;
                    NotifyConfigChanged();
                    OnPropertyChanged(nameof(AngularVelocity));
                }
            }
        }

        /// <summary>
        /// Unlike the other settings, Peak raises no change notification and does not call
        /// NotifyConfigChanged.
        /// </summary>
        public AngularVelocity Peak { get; set; }

        public AngularVelocity StdDev
        {
            get => stdDev;
            set
            {
                if (stdDev != value)
                {
                    // Noise is limited to 0 to 1 deg/s; for example, assigning 2 deg/s stores 1
                    // deg/s.
                    stdDev = MathHelpers.Clamp(value, AngularVelocity.Zero, AngularVelocity.FromDegreesPerSecond(1.0));
                    NotifyConfigChanged();
                }
            }
        }
        /// <summary>
        /// Period raises no notifications; its lower bound keeps the 2π/Period term in DoSimulation
        /// finite.
        /// </summary>
        public TimeSpan Period
        {
            get => period;
            set
            {
                period = value;
                if (period < MinPeriod)
                    period = MinPeriod;
            }
        }

        public AngularVelocity CurrentValue
        {
            get => lastValue;
            set
            {
                // Notification is raised only on a real change, so steady output with zero Peak
                // and zero noise stays silent after the first step.
                if (value != lastValue)
                {
                    lastValue = value;
                    RaisePropertyChanged(nameof(CurrentValue));
                }
            }
        }
        #endregion

        public override void DoSimulation(TimeSpan elapsed)
        {
            var result = AngularVelocity;
            if(Peak != AngularVelocity.Zero)
            {
                // elapsed is used as the phase clock, so the result depends on its absolute size.
                // With Period 20 s: at 0 s the term is +Peak, at 5 s it is 0, and at 10 s it is
                // −Peak.
                result += Peak.Multiply(Math.Cos(2 * Math.PI / Period.TotalSeconds * elapsed.TotalSeconds));
            }
            if(stdDev != AngularVelocity.Zero)
            {
                // add noise
                result += stdDev.Multiply(gaussianRandom.NextGaussian());
            }

            CurrentValue = result;
            // The timestamp comes from TimeController.SystemNow, not from elapsed. The last two
            // AngularVelocity arguments are always zero.
            angularVelocityDataSource.Publish(new AngularVelocityObservation(TimeController.SystemNow, ReferenceFrame.Body, CurrentValue, AngularVelocity.Zero, AngularVelocity.Zero));
        }
    }
}
