/*
 * Simulates an inertial sensor. On each simulation step it turns elapsed time into three angular
 * rates and three linear accelerations, and publishes them as two observations through child data
 * sources. Each channel is a constant offset plus an amplitude scaled by a wave of length Period.
 * Every channel uses cosine except Z acceleration, which uses sine. Both constructors call
 * InitDataSource last, so the child sources exist before DoSimulation runs; the XML constructor
 * starts from the parameterless defaults and then overrides the amplitudes and Period.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.Simulation;
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;

namespace ElleVo.Simulation.Models
{
    internal class SimulatedImu : SimulationStrategyBase
    {
        public const string DefaultName = "Simulated IMU";
        public const string DefaultTypeName = "IMU";
        /// <summary>
        /// MinPeriod is zero. It is both the floor the Period setter clamps to and the value
        /// DoSimulation tests to choose the constant, non-oscillating branch.
        /// </summary>
        public static readonly TimeSpan MinPeriod = TimeSpan.FromSeconds(0);
        private readonly TimeSpan DefaultPeriod = TimeSpan.FromSeconds(20);

        DataSource<LinearAccelerationObservation> linearAccelerationDataSource;
        DataSource<AngularVelocityObservation> angularVelocityDataSource;
        private TimeSpan period;

        /// <summary>
        /// Defaults give zero offsets for the three rates and for X acceleration, and 1 m/s² for Y
        /// and Z, all with unit amplitudes. Y and Z acceleration therefore swing between 0 and 2
        /// m/s² over the 20 s default period.
        /// </summary>
        public SimulatedImu()
        {
            TypeName = DefaultTypeName;
            Name = DefaultName;
            Id = Guid.NewGuid();
            Interval = TimeSpan.FromMilliseconds(100);
            PitchRate = AngularVelocity.Zero;
            PitchRateAmplitude = AngularVelocity.FromDegreesPerSecond(1);
            RollRate = AngularVelocity.Zero;
            RollRateAmplitude = AngularVelocity.FromDegreesPerSecond(1);
            YawRate = AngularVelocity.Zero;
            YawRateAmplitude = AngularVelocity.FromDegreesPerSecond(1);
            AccelerationX = LinearAcceleration.Zero;
            AccelerationXAmplitude = LinearAcceleration.FromMetresPerSecond2(1);
            AccelerationY = LinearAcceleration.FromMetresPerSecond2(1);
            AccelerationYAmplitude = LinearAcceleration.FromMetresPerSecond2(1);
            AccelerationZ = LinearAcceleration.FromMetresPerSecond2(1);
            AccelerationZAmplitude = LinearAcceleration.FromMetresPerSecond2(1);
            // Period is assigned through the property so that its setter also picks Interval,
            // which is 100 ms for this default.
            Period = DefaultPeriod;
            InitDataSource();
        }

        public SimulatedImu(XElement element)
            : this()
        {
            FromXElement(element);
            PitchRateAmplitude = new AngularVelocity(element.Element("PitchRateAmplitude"));
            RollRateAmplitude = new AngularVelocity(element.Element("RollRateAmplitude"));
            YawRateAmplitude = new AngularVelocity(element.Element("YawRateAmplitude"));
            AccelerationXAmplitude = new LinearAcceleration(element.Element("AccelerationXAmplitude"), LinearAcceleration.FromMetresPerSecond2(1));
            AccelerationYAmplitude = new LinearAcceleration(element.Element("AccelerationYAmplitude"), LinearAcceleration.FromMetresPerSecond2(1));
            AccelerationZAmplitude = new LinearAcceleration(element.Element("AccelerationZAmplitude"), LinearAcceleration.FromMetresPerSecond2(1));
            // A missing Period element casts to null and falls back to 20 s; the setter then
            // clamps any negative value to zero.
            Period = (TimeSpan?)element.Element("Period") ?? DefaultPeriod;
            InitDataSource();
        }

        /// <summary>
        /// Builds the root data source and registers the two child sources that DoSimulation
        /// publishes to. The XML constructor runs it again after loading, which reassigns both
        /// child fields.
        /// </summary>
        private void InitDataSource()
        {
            DataSource = DataSourceFactory.Create(this);
            linearAccelerationDataSource = DataSource.AddChild<LinearAccelerationObservation>("LinearAcceleration", "Linear Acceleration", null);
            angularVelocityDataSource = DataSource.AddChild<AngularVelocityObservation>("AngularVelocity", "Angular Velocity", null);
        }
        #region IXSerializable

        /// <summary>
        /// Appends the amplitudes and Period after whatever the base writes. These element names
        /// must match the ones the XML constructor reads.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var xElement = base.ToXElement(name);
            xElement.Add(
                PitchRateAmplitude.ToXElement("PitchRateAmplitude"),
                RollRateAmplitude.ToXElement("RollRateAmplitude"),
                YawRateAmplitude.ToXElement("YawRateAmplitude"),
                AccelerationXAmplitude.ToXElement("AccelerationXAmplitude"),
                AccelerationYAmplitude.ToXElement("AccelerationYAmplitude"),
                AccelerationZAmplitude.ToXElement("AccelerationZAmplitude"),
                new XElement("Period", Period)
                );
            return xElement;
        }

        #endregion
        #region Properties
        public AngularVelocity PitchRate { get; set; }
        public AngularVelocity PitchRateAmplitude { get; set; }
        public AngularVelocity RollRate { get; set; }
        public AngularVelocity RollRateAmplitude { get; set; }
        public AngularVelocity YawRate { get; set; }
        public AngularVelocity YawRateAmplitude { get; set; }
        public LinearAcceleration AccelerationX { get; set; }
        public LinearAcceleration AccelerationXAmplitude { get; set; }
        public LinearAcceleration AccelerationY { get; set; }
        public LinearAcceleration AccelerationYAmplitude { get; set; }
        public LinearAcceleration AccelerationZ { get; set; }
        public LinearAcceleration AccelerationZAmplitude { get; set; }
        /// <summary>
        /// The setter clamps negative spans to zero and ties Interval to the result: a zero period
        /// gets 1000 ms and any positive period gets 100 ms.
        /// </summary>
        public TimeSpan Period
        {
            get { return period; }
            set
            {
                period = value;
                if (period < MinPeriod)
                    period = MinPeriod;

                if (period.Ticks == 0)
                    Interval = TimeSpan.FromMilliseconds(1000);
                else
                    Interval = TimeSpan.FromMilliseconds(100);
            }
        }
        #endregion

        #region IConnectable

        public override void DoSimulation(TimeSpan elapsed)
        {
            // Phase is 2π·elapsed/Period. With a 20 s Period, at 5 s the cosine is 0 and pitch
            // equals PitchRate; at 10 s it is −1, which gives PitchRate minus the amplitude. A
            // zero Period skips the division and publishes the amplitude alone, without the
            // offset.
            var pitchRate = Period > MinPeriod
                    ? AngularVelocity.FromDegreesPerSecond(Math.Cos(2 * Math.PI / Period.TotalSeconds * elapsed.TotalSeconds)) * PitchRateAmplitude + PitchRate
                    : PitchRateAmplitude;
            var rollRate = Period > MinPeriod
                    ? AngularVelocity.FromDegreesPerSecond(Math.Cos(2 * Math.PI / Period.TotalSeconds * elapsed.TotalSeconds)) * RollRateAmplitude + RollRate
                    : RollRateAmplitude;
            var yawRate = Period > MinPeriod
                    ? AngularVelocity.FromDegreesPerSecond(Math.Cos(2 * Math.PI / Period.TotalSeconds * elapsed.TotalSeconds)) * YawRateAmplitude + YawRate
                    : YawRateAmplitude;
            var accelerationX = Period > MinPeriod
                    ? LinearAcceleration.FromMetresPerSecond2(Math.Cos(2 * Math.PI / Period.TotalSeconds * elapsed.TotalSeconds)) * AccelerationXAmplitude + AccelerationX
                    : AccelerationXAmplitude;
            var accelerationY = Period > MinPeriod
                    ? LinearAcceleration.FromMetresPerSecond2(Math.Cos(2 * Math.PI / Period.TotalSeconds * elapsed.TotalSeconds)) * AccelerationYAmplitude + AccelerationY
                    : AccelerationYAmplitude;
            // Z acceleration uses sine, so it runs a quarter period apart from the other channels.
            // At 5 s of a 20 s period the defaults give 1 + 1 = 2 m/s².
            var accelerationZ = Period > MinPeriod
                    ? LinearAcceleration.FromMetresPerSecond2(Math.Sin(2 * Math.PI / Period.TotalSeconds * elapsed.TotalSeconds)) * AccelerationZAmplitude + AccelerationZ
                    : AccelerationZAmplitude;

            // Both observations are stamped with the system clock rather than the elapsed
            // simulation time, and are tagged with the NED frame. Angular rates are passed in
            // pitch, roll, yaw order.
            linearAccelerationDataSource.Publish(new LinearAccelerationObservation(TimeController.SystemNow, ReferenceFrame.Ned, accelerationX, accelerationY, accelerationZ));
            angularVelocityDataSource.Publish(new AngularVelocityObservation(TimeController.SystemNow, ReferenceFrame.Ned, pitchRate, rollRate, yawRate));
        }
        #endregion
    }
}
