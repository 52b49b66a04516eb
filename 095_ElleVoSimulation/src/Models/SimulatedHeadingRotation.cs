/*
 * Simulates a heading that swings as a cosine around a centre angle and publishes it as
 * HeadingObservation values. The configuration covers the centre (Heading), the amplitude (Peak),
 * the cycle length (Period) and the enabled flag, and it round-trips through XML. The centre is
 * stored under the element name "Center". DoSimulation is driven from outside with the time
 * elapsed since start and does nothing while disabled.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Observations;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Simulation.Models
{
    public class SimulatedHeadingRotation : SimulationStrategyBase
    {
        public const string DefaultName = "Simulated Heading";
        public const string DefaultTypeName = "Heading";

        private Angle heading;
        private TimeSpan period;
        /// <summary>
        /// Lower bound enforced by the Period setter, so the cosine never cycles faster than every
        /// 5 seconds.
        /// </summary>
        private readonly TimeSpan MinPeriod = TimeSpan.FromSeconds(5);
        private readonly TimeSpan DefaultPeriod = TimeSpan.FromSeconds(20);

        public SimulatedHeadingRotation()
        {
            TypeName = DefaultTypeName;
            Name = DefaultName;
            Id = Guid.NewGuid();

            DataSource = DataSource<HeadingObservation>.Create(this);
            DataSource.TimeOut = TimeSpan.FromSeconds(10);
            Heading = Angle.FromDegrees(0);
            Peak = new Angle(0);
            Period = DefaultPeriod;
        }

        /// <summary>
        /// this() runs first, so every setting starts at its default and only XML elements that are
        /// present override it.
        /// </summary>
        public SimulatedHeadingRotation(XElement element) :
            this()
        {
            FromXElement(element);
            // A missing IsEnabled element keeps the current value instead of throwing on the cast.
            IsEnabled = (bool?)element.Element(nameof(IsEnabled)) ?? IsEnabled;
            Heading = new Angle(element.Element("Center"));
            Peak = new Angle(element.Element(nameof(Peak)));
            // A missing Period falls back to 20 s. Values below 5 s are still raised by the
            // setter.
            Period = (TimeSpan?)(element.Element(nameof(Period))) ?? DefaultPeriod;
            // Created again after the XML is applied, replacing the one made by this().
            DataSource = DataSource<HeadingObservation>.Create(this);
            DataSource.TimeOut = TimeSpan.FromSeconds(10);
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            // Writes the same element names the XML constructor reads back, including "Center" for
            // Heading.
            element.Add(
                new XElement(nameof(IsEnabled), IsEnabled),
                Heading.ToXElement("Center"),
                Peak.ToXElement(nameof(Peak)),
                new XElement(nameof(Period), Period));
            return element;
        }

        public Angle Heading
        {
            get
            {
                return heading;
            }
            set
            {
                heading = value;
                // DefaultTypeName holds "Heading", which matches this property's name.
                RaisePropertyChanged(DefaultTypeName);
            }

        }

        public Angle Peak { get; set; }

        public TimeSpan Period
        {
            get
            {
                return period;
            }
            set
            {
                period = value;
                // Example: a value of 2 s is stored as 5 s.
                if (period < MinPeriod)
                {
                    period = MinPeriod;
                }
            }
        }

        public string GetDefaultName()
        {
           return DefaultName;
        }

        public override void DoSimulation(TimeSpan elapsed)
        {
            if (!IsEnabled)
            {
                return;
            }

            // Example: Heading 90°, Peak 10°, Period 20 s. At 0 s this gives 100°, at 5 s cos(π/2)
            // = 0 gives 90°, and at 10 s it gives 80°.
            var angle = Math.Cos((2d * Math.PI / Period.TotalSeconds) * elapsed.TotalSeconds) * Peak.DecimalDegrees +
                        Heading.DecimalDegrees;
            var heading = new Angle(angle);
            // The raw sum can fall outside one turn, so it is passed through NormalizePositive
            // before publishing, stamped with the current system time.
            var observation = new HeadingObservation(TimeController.SystemNow, heading.NormalizePositive());
            (DataSource as DataSource<HeadingObservation>).Publish(observation);
        }
    }
}
