/*
 * Builds pitch/roll observation sources from XML, then corrects and validates each incoming
 * observation. The factory reads the Strategy element's Type to choose a real-time or simulated
 * strategy, and then the new source restores its base state and Config element from the same XML.
 * Each new observation is checked for valid pitch and roll, corrected with the current
 * PitchRollConfiguration, and the corrected result sets IsValid. Setting a base observation
 * compares the latest corrected observation with it and publishes the time, pitch and roll
 * differences to child data sources under the comparison source.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
    public static class PitchRollSourceFactory
    {
        /// <summary>
        /// The element must have a Strategy child with a Type attribute, because Element and
        /// Attribute return null when absent and the next lines dereference them. Returns null for
        /// a Type other than Real-Time or Simulated.
        /// </summary>
        public static PitchRollSource Create(XElement element, IBodyStateObservationProvider bodyStateObservationProvider)
        {
            IObservationStrategy<PitchRollObservation> strategy = null;
            XElement strategyElement = element.Element("Strategy");
            string type = strategyElement.Attribute("Type").Value;
            switch (type)
            {
                case "Real-Time":
                    strategy = new RealTimeObservationStrategy<PitchRollObservation>(strategyElement);
                    break;
                case "Simulated":
                    // A simulated strategy nests a second Strategy element whose Type names the
                    // simulation. Only FixedPitchRoll.TypeName is recognised; any other value
                    // leaves strategy null, so Create returns null.
                    XElement strategyElement2 = strategyElement.Element("Strategy");
                    if (strategyElement2.Attribute("Type").Value == FixedPitchRoll.TypeName)
                    {
                        strategy = new SimulatedObservationStrategy<PitchRollObservation, FixedPitchRoll>(new FixedPitchRoll(strategyElement2));
                    }
                    break;
            }

            if (strategy != null)
            {
                // The nullable Guid cast gives null when the Id attribute is missing, and a new
                // Guid is then generated.
                Guid? id = (Guid?)element.Attribute("Id");
                PitchRollSource source = new PitchRollSource(id ?? Guid.NewGuid(), strategy);
                // Runs after construction, so the Config read from the element replaces the
                // default configuration set in the constructor.
                source.FromXElement(element);
                return source;
            }
            return null;
        }
    }

    public class PitchRollSource : ObservationSource<PitchRollObservation>
    {
        private readonly DataSource<AngleObservation> deltaPitchDataSource;
        private readonly DataSource<AngleObservation> deltaRollDataSource;
        private readonly DataSource<TimeSpanObservation> deltaTimeDataSource;

        /// <summary>
        /// DeltaPitch and DeltaRoll stay Invalid until the first successful comparison. The three
        /// delta series are registered as children of the base class's ComparisonDataSource, and
        /// UpdateComparison publishes to them.
        /// </summary>
        public PitchRollSource(Guid id, IObservationStrategy<PitchRollObservation> observationStrategy)
            : base(id, observationStrategy)
        {
            Configuration = new PitchRollConfiguration();
            DeltaPitch = Angle.Invalid;
            DeltaRoll = Angle.Invalid;

            deltaPitchDataSource = ComparisonDataSource.AddChild<AngleObservation>("DeltaPitch", "Delta Pitch", null);
            deltaRollDataSource = ComparisonDataSource.AddChild<AngleObservation>("Delta Roll", "Delta Roll", null);
            deltaTimeDataSource = ComparisonDataSource.AddChild<TimeSpanObservation>("DeltaTime", "Delta Time", null);
        }

        public override XElement ToXElement(XName name)
        {
            XElement element = base.ToXElement(name);
            element.Add(Configuration.ToXElement("Config"));
            return element;
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
            XElement configElement = xElement.Element("Config");
            Configuration = new PitchRollConfiguration(configElement);
        }

        public PitchRollConfiguration Configuration { get; set; }

        public PitchRollObservation BaseObservation { get; private set; }

        public TimeSpan DeltaTime { get; private set; }

        public Angle DeltaPitch { get; private set; }

        public Angle DeltaRoll { get; private set; }

        /// <summary>
        /// The item must be non-null. The result pairs the raw item with the output of
        /// ApplyCorrection under this source's current Configuration.
        /// </summary>
        public CorrectedObservation<PitchRollObservation> GetCorrectedObservation(PitchRollObservation item)
        {
            PitchRollObservation corrected = null;
            corrected = item.ApplyCorrection(Configuration);
            return new CorrectedObservation<PitchRollObservation>(item, corrected, this);
        }

        /// <summary>
        /// Validity is checked twice: on the raw item before correcting, and on the corrected
        /// result afterwards. A raw item that fails is never corrected; IsValid becomes false and
        /// null is returned.
        /// </summary>
        public override CorrectedObservation<PitchRollObservation> ProcessNewObservation(PitchRollObservation item)
        {
            if (IsObservationValid(item))
            {
                CorrectedObservation<PitchRollObservation> correctedObs = GetCorrectedObservation(item);
                IsValid = IsObservationValid(correctedObs?.Corrected);
                return correctedObs;
            }
            IsValid = false;
            return null;
        }

        /// <summary>
        /// Null counts as invalid. Only pitch and roll are tested; the other two angles of the
        /// observation are not examined.
        /// </summary>
        private static bool IsObservationValid(PitchRollObservation observation)
        {
            if (observation != null)
            {
                return observation.Pitch.IsValid && observation.Roll.IsValid;
            }
            return false;
        }

        /// <summary>
        /// Example: base at 20 s and current at 25 s give a DeltaTime of 5 s, published with a
        /// timestamp of 25 s. If the base is newer (30 s), DeltaTime is −5 s and the stamp is 30 s,
        /// because the later of the two times is always used.
        /// </summary>
        private void UpdateComparison(PitchRollObservation currentObs, PitchRollObservation baseObs)
        {
            // If either observation is missing, the deltas keep their previous values and nothing
            // is published.
            if (currentObs == null || baseObs == null)
            {
                return;
            }
            DeltaTime = currentObs.SystemTime - baseObs.SystemTime;
            DeltaPitch = currentObs.Pitch - baseObs.Pitch;
            DeltaRoll = currentObs.Roll - baseObs.Roll;

            TimeSpan time = TimeSpan.FromTicks(Math.Max(currentObs.SystemTime.Ticks, baseObs.SystemTime.Ticks));
            deltaTimeDataSource.Publish(new TimeSpanObservation(time, DeltaTime));
            deltaPitchDataSource.Publish(new AngleObservation(time, DeltaPitch));
            deltaRollDataSource.Publish(new AngleObservation(time, DeltaRoll));
        }

        /// <summary>
        /// The comparison uses the corrected form of the current observation, not the raw one. With
        /// no current observation yet, only BaseObservation is stored.
        /// </summary>
        public override void SetBaseObservation(PitchRollObservation value)
        {
            BaseObservation = value;
            UpdateComparison(CurrentObservation?.Corrected, BaseObservation);
        }
    }
}
