/*
 * Generates a synthetic motion feed. Each DoSimulation call turns the elapsed time into a phase on
 * one shared period. It then publishes pitch/roll, heave, surge/sway and yaw observations through
 * one data source. Cosine terms drive pitch, yaw, heave and surge, and sine terms drive roll and
 * sway, so each of those pairs is a quarter period apart. The Period setter also chooses the tick
 * Interval, and the XML constructor reads the base state before the amplitudes and the period.
 */
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Xml.Linq;

namespace ElleVo.Simulation.Models
{
    internal class SimulatedSuperimposedMotion : SimulationStrategyBase
    {
        public const string DefaultName = "Superimposed Motion";
        public const string DefaultTypeName = "Motion";
        /// <summary>
        /// Both constructors use this when no Period is configured.
        /// </summary>
        private readonly TimeSpan DefaultPeriod = TimeSpan.FromSeconds(20);

        public SimulatedSuperimposedMotion()
        {
            TypeName = DefaultTypeName;
            Name = DefaultName;
            Id = Guid.NewGuid();

            Interval = TimeSpan.FromMilliseconds(100);
            DataSource = DataSourceFactory.CreateForObservations(this, ObservationType.AllMotion);
            Pitch = Angle.Empty;
            PitchAmplitude = Angle.FromDegrees(2);
            PitchError = Angle.FromDegrees(0);
            Roll = Angle.Empty;
            RollAmplitude = Angle.FromDegrees(2);
            RollError = Angle.FromDegrees(0);
            Yaw = Angle.Empty;
            YawAmplitude = Angle.FromDegrees(2);
            Heave = Length.EmptyElevation;
            HeaveAmplitude = Length.FromMetres(1).ToElevation();
            SurgeAmplitude = Length.FromMetres(0.5).ToDistance();
            SwayAmplitude = Length.FromMetres(0.5).ToDistance();
            Period = DefaultPeriod;
        }

        /// <summary>
        /// Reads the base state first, then each amplitude from its own child element. The Length
        /// fallbacks match the parameterless constructor's defaults, and a missing Period gives 20
        /// seconds.
        /// </summary>
        public SimulatedSuperimposedMotion(XElement element)
            : this()
        {
            FromXElement(element);
            PitchAmplitude = new Angle(element.Element("PitchAmplitude"), 0.0);
            RollAmplitude = new Angle(element.Element("RollAmplitude"), 0.0);
            HeaveAmplitude = new Length(element.Element("HeaveAmplitude"), Length.FromMetres(1).ToElevation());
            SurgeAmplitude = new Length(element.Element("SurgeAmplitude"), Length.FromMetres(0.5).ToDistance());
            SwayAmplitude = new Length(element.Element("SwayAmplitude"), Length.FromMetres(0.5).ToDistance());
            YawAmplitude = new Angle(element.Element("YawAmplitude"), 2.0);
            Period = (TimeSpan?)element.Element("Period") ?? DefaultPeriod;
            // Replaces the data source made by the parameterless constructor with one built after
            // the XML has been applied.
            DataSource = DataSourceFactory.CreateForObservations(this, ObservationType.AllMotion);
        }

        /// <summary>
        /// Beyond the base element, only the amplitudes and Period are written. The Pitch, Roll,
        /// Yaw and Heave offsets and the error angles are not saved, so they return to their
        /// defaults on reload.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(PitchAmplitude.ToXElement("PitchAmplitude"),
                 RollAmplitude.ToXElement("RollAmplitude"),
                 HeaveAmplitude.ToXElement("HeaveAmplitude"),
                 SurgeAmplitude.ToXElement("SurgeAmplitude"),
                 SwayAmplitude.ToXElement("SwayAmplitude"),
                 YawAmplitude.ToXElement("YawAmplitude"),
                 new XElement("Period", Period));
            return element;
        }

        public Angle Pitch { get; set; }
        public Angle PitchAmplitude { get; set; }
        public Angle PitchError { get; set; }
        public Angle Roll { get; set; }
        public Angle RollAmplitude { get; set; }
        public Angle RollError { get; set; }
        public Angle Yaw { get; set; }
        public Angle YawAmplitude { get; set; }
        public Length Heave { get; set; }
        public Length HeaveAmplitude { get; set; }
        public Length SurgeAmplitude { get; set; }
        public Length SwayAmplitude { get; set; }
        /// <summary>
        /// Lower bound for Period. A zero period means no oscillation.
        /// </summary>
        public static readonly TimeSpan MinPeriod = TimeSpan.FromSeconds(0);

        private TimeSpan period;
        public TimeSpan Period
        {
            get
            {
                return period;
            }
            // Negative values are clamped to zero. A zero period sets the tick Interval to one
            // second, because the output then stays constant. Any positive period ticks every 100
            // ms.
            set
            {
                period = value;

                if (period < MinPeriod)
                {
                    period = MinPeriod;
                }

                if (period.Ticks == 0)
                {
                    Interval = TimeSpan.FromMilliseconds(1000);
                }
                else
                {
                    Interval = TimeSpan.FromMilliseconds(100);
                }
            }
        }

        public override void DoSimulation(TimeSpan elapsed)
        {
            // With a positive period the phase is 2π·elapsed/Period. For a 20 s period at 5 s
            // elapsed the phase is π/2, so the cosine is 0 and pitch equals the Pitch offset; the
            // sine is 1, so roll reaches RollAmplitude plus Roll. With a zero period each value is
            // just its amplitude, and no offset is added.
            Angle pitch = Period > MinPeriod ? (Angle.FromDegrees(Math.Cos(2.0 * Math.PI / Period.TotalSeconds * (elapsed.TotalSeconds))) * PitchAmplitude + Pitch).Normalize() : PitchAmplitude;
            Angle roll = Period > MinPeriod ? (Angle.FromDegrees(Math.Sin(2.0 * Math.PI / Period.TotalSeconds * (elapsed.TotalSeconds))) * RollAmplitude + Roll).Normalize() : RollAmplitude;
            Angle yaw = Period > MinPeriod ? (Angle.FromDegrees(Math.Cos(2.0 * Math.PI / Period.TotalSeconds * (elapsed.TotalSeconds))) * YawAmplitude + Yaw).Normalize() : YawAmplitude;
            // Heave adds the Heave offset. Surge and sway have no offset, and none of the lengths
            // are normalized.
            Length heave = Period > MinPeriod ? Length.FromElevation(Math.Cos(2.0 * Math.PI / Period.TotalSeconds * (elapsed.TotalSeconds))) * HeaveAmplitude + Heave : HeaveAmplitude;
            Length surge = Period > MinPeriod ? Length.FromElevation(Math.Cos(2.0 * Math.PI / Period.TotalSeconds * (elapsed.TotalSeconds))) * SurgeAmplitude : SurgeAmplitude;
            Length sway = Period > MinPeriod ? Length.FromElevation(Math.Sin(2.0 * Math.PI / Period.TotalSeconds * (elapsed.TotalSeconds))) * SwayAmplitude : SwayAmplitude;

            // All four observations carry this same timestamp from the time controller.
            var now = TimeController.SystemNow;
            // The error angles are added after normalization, so they shift only the published
            // values.
            var pitchRollObservation = new PitchRollObservation(now, pitch + PitchError, roll + RollError);
            var heaveObservation = new HeaveObservation(now, heave);
            var surgeSwayObservation = new SurgeSwayObservation(now, surge, sway);
            var yawObservation = new YawObservation(now, yaw);

            DataSource.PublishObservation(pitchRollObservation);
            DataSource.PublishObservation(heaveObservation);
            DataSource.PublishObservation(surgeSwayObservation);
            DataSource.PublishObservation(yawObservation);
        }
    }
}
