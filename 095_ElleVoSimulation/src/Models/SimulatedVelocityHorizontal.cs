/*
 * Simulates a horizontal velocity sensor that draws a noisy speed and a noisy misalignment angle
 * on each tick. It splits the speed into sine and cosine components in the vessel frame. These
 * components are published as horizontal and linear velocity observations, along with the scalar
 * speed. The constructors set defaults and build the child data sources, the XElement constructor
 * then overrides the four tunable values, and ToXElement writes them back under the same element
 * names. RandomFactory offers the same tick-count-seeded generator construction as a static
 * helper.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Simulation.Models
{
    public class SimulatedVelocityHorizontal : SimulationStrategyBase
    {
        #region Fields

        public const string DefaultName = "Simulated Velocity";
        public const string DefaultTypeName = "VelocityHorizontal";

        /// <summary>
        /// Separate generators drive the speed noise and the alignment noise, both seeded from the
        /// system tick count.
        /// </summary>
        private readonly GaussianRandom speedGaussianRandom;
        private readonly GaussianRandom alignGaussianRandom;
        /// <summary>
        /// Defaults for a new instance, also passed as fallbacks when the XElement constructor
        /// reads each value.
        /// </summary>
        private readonly Speed DefaultSpeed = Speed.FromMetersPerSecond(0.05);
        private readonly Speed DefaultPeakVelocityDeviation = Speed.FromMetersPerSecond(0.01);
        private readonly Angle DefaultMisalignment = Angle.FromDegrees(0);
        private readonly Angle DefaultPeakAlignmentDeviation = Angle.FromDegrees(0.01);
        private readonly DataSource<VelocityHorizontalObservation> horizontalVelocityDataSource;
        private readonly DataSource<LinearVelocityObservation> linearVelocityDataSource;
        private readonly DataSource<SpeedObservation> speedDataSource;
        private Speed totalVelocity;
        private Angle misalignment;

        #endregion
        #region Constructors

        public SimulatedVelocityHorizontal() : this(Guid.NewGuid())
        {
        }

        public SimulatedVelocityHorizontal(Guid id)
        {
            Id = id;
            TypeName = DefaultTypeName;
            Name = DefaultName;

            var seed = Environment.TickCount;
            speedGaussianRandom = new GaussianRandom(new Random(seed));

            var seedMisalignment = Environment.TickCount;
            alignGaussianRandom = new GaussianRandom(new Random(seedMisalignment));

            TotalVelocity = DefaultSpeed;
            PeakDeviationOfVelocity = DefaultPeakVelocityDeviation;
            PeakDeviationOfAlignment = DefaultPeakAlignmentDeviation;
            Misalignment = DefaultMisalignment;

            DataSource = DataSourceFactory.Create(this);

            // These two sources are named within this instance's Id by observation type and then
            // attached as children; linear velocity is attached through AddChild with an explicit
            // name.
            horizontalVelocityDataSource = DataSource<VelocityHorizontalObservation>.Create(
                UniqueName.CreateForNamespace(Id, typeof(VelocityHorizontalObservation).Name));

            speedDataSource = DataSource<SpeedObservation>.Create(
               UniqueName.CreateForNamespace(Id, typeof(SpeedObservation).Name));

            DataSource.AddChild(horizontalVelocityDataSource);
            DataSource.AddChild(speedDataSource);

            linearVelocityDataSource = DataSource.AddChild<LinearVelocityObservation>("LinearVelocity", "Linear velocity");
        }

        /// <summary>
        /// Chains to the Id constructor so defaults and data sources exist, loads the base fields,
        /// then reads the four values; TotalVelocity is stored under the element name Center.
        /// </summary>
        public SimulatedVelocityHorizontal(XElement element)
            : this((Guid) element.Attribute("Id"))
        {
            FromXElement(element);

            TotalVelocity = new Speed(element.Element("Center"), DefaultSpeed);
            PeakDeviationOfVelocity = new Speed(element.Element("PeakDeviationOfVelocity"), DefaultPeakVelocityDeviation);
            PeakDeviationOfAlignment = new Angle(element.Element("PeakDeviationOfAlignment"), DefaultPeakAlignmentDeviation.DecimalDegrees);
            Misalignment = new Angle(element.Element("Misalignment"), DefaultMisalignment.DecimalDegrees);
        }

        #endregion
        #region Methods

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);

            element.Add(TotalVelocity.ToXElement("Center"));
            element.Add(PeakDeviationOfVelocity.ToXElement("PeakDeviationOfVelocity"));
            element.Add(PeakDeviationOfAlignment.ToXElement("PeakDeviationOfAlignment"));
            element.Add(Misalignment.ToXElement("Misalignment"));

            return element;
        }

        /// <summary>
        ///     Gets or sets the total velocity.
        /// </summary>
        public Speed TotalVelocity
        {
            // TotalVelocity and Misalignment raise property change notifications; the two peak
            // deviation properties do not.
            get => totalVelocity;
            set
            {
                totalVelocity = value;
                RaisePropertyChanged(nameof(TotalVelocity));
            }
        }

        /// <summary>
        ///     Gets or sets the peak deviation of velocity from TotalVelocity.
        /// </summary>
        public Speed PeakDeviationOfVelocity { get; set; }

        /// <summary>
        ///     Gets or sets the peak deviation of alignment from Misalignment.
        /// </summary>
        public Angle PeakDeviationOfAlignment { get; set; }

        /// <summary>
        ///     Gets or sets the misalignment.
        /// </summary>
        public Angle Misalignment
        {
            get => misalignment;

            set
            {
                misalignment = value;
                RaisePropertyChanged(nameof(Misalignment));
            }
        }

        /// <summary>
        ///     Updates the position, heading, XTE and other properties based on time.
        /// </summary>
        /// <param name="elapsed">The elapsed time.</param>
        public override void DoSimulation(TimeSpan elapsed)
        {
            var now = TimeController.SystemNow;

            // The peak deviations scale a standard normal draw, so a realization can exceed them:
            // with 0.05 m/s and 0.01 m/s, a draw of 2 gives 0.07 m/s.
            var velocityDeviation = PeakDeviationOfVelocity.Multiply(speedGaussianRandom.NextGaussian(0d, 1d));
            Speed velocityRealization = TotalVelocity + velocityDeviation;

            var alignmentDeviation = PeakDeviationOfAlignment.Multiply(alignGaussianRandom.NextGaussian(0d, 1d));
            Angle misalignment = Misalignment + alignmentDeviation;

            // The noisy angle splits the speed into a sine part and a cosine part, each converted
            // to display units; at a zero angle all of 0.05 m/s lands in the cosine part.
            Speed sinv = Speed.FromMetersPerSecond(velocityRealization.MetresPerSecond * Math.Sin(misalignment.Radians)).ToDisplay();

            Speed cosv = Speed.FromMetersPerSecond(velocityRealization.MetresPerSecond * Math.Cos(misalignment.Radians)).ToDisplay();

            // Both velocity observations carry the same two components in the vessel frame; the
            // linear one adds a zero third component.
            var horVelComponents = new VelocityHorizontalObservation(now, ReferenceFrame.Vessel, sinv, cosv);
            horizontalVelocityDataSource.Publish(horVelComponents);

            linearVelocityDataSource.Publish(new LinearVelocityObservation(now, ReferenceFrame.Vessel, sinv, cosv, Speed.Zero));

            // The scalar speed observation carries the noisy speed itself, taken before the angle
            // split.
            var vesselSpeed = new SpeedObservation(now, velocityRealization);
            speedDataSource.Publish(vesselSpeed);
        }
        #endregion
    }

    public static class RandomFactory
    {
        /// <summary>
        /// Builds a Gaussian generator seeded from the current system tick count, as the simulators
        /// above do inline.
        /// </summary>
        public static GaussianRandom CreateGaussianRandom()
        {
            var seed = Environment.TickCount;
            return new GaussianRandom(new Random(seed));
        }
    }
}
