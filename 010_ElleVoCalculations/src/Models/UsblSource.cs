/*
 * Builds USBL observation sources from XML and passes on only observations with valid X, Y and Z.
 * The factory accepts only a Real-Time strategy and returns null for any other Type; it then
 * restores the new source from the same element. ProcessNewObservation uses the incoming
 * observation as both the raw and the corrected value and sets IsValid from the check.
 */
using System;
using System.Xml.Linq;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
    public static class UsblSourceFactory
    {
        /// <summary>
        /// The element needs a Strategy child with a Type attribute. A missing Id attribute
        /// produces a new Guid, and the bodyStateObservationProvider argument is not used.
        /// </summary>
        public static UsblSource Create(XElement element, IBodyStateObservationProvider bodyStateObservationProvider)
        {
            IObservationStrategy<UsblObservation> strategy = null;
            XElement strategyElement = element.Element("Strategy");
            string type = strategyElement.Attribute("Type").Value;
            switch (type)
            {
                case "Real-Time":
                    strategy = new RealTimeObservationStrategy<UsblObservation>(strategyElement);
                    break;
            }

            if (strategy != null)
            {
                Guid? id = (Guid?)element.Attribute("Id");
                UsblSource source = new UsblSource(id ?? Guid.NewGuid(), strategy);
                source.FromXElement(element);
                return source;
            }
            return null;
        }
    }

    public class UsblSource : ObservationSource<UsblObservation>
    {
        public UsblSource(Guid id, IObservationStrategy<UsblObservation> observationStrategy)
            : base(id, observationStrategy)
        {
        }

        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
        }

        /// <summary>
        /// No correction is applied: the same instance is used as both raw and corrected.
        /// </summary>
        public CorrectedObservation<UsblObservation> GetCorrectedObservation(UsblObservation item)
        {
            return new CorrectedObservation<UsblObservation>(item, item, this);
        }

        /// <summary>
        /// A null or invalid item sets IsValid to false and returns null. Because the corrected
        /// value is the same object as the raw one, the second check repeats the result of the
        /// first.
        /// </summary>
        public override CorrectedObservation<UsblObservation> ProcessNewObservation(UsblObservation item)
        {
            if (IsObservationValid(item))
            {
                CorrectedObservation<UsblObservation> correctedObs = GetCorrectedObservation(item);
                IsValid = IsObservationValid(correctedObs?.Corrected);
                return correctedObs;
            }
            IsValid = false;
            return null;
        }

        /// <summary>
        /// Null counts as invalid. Only the X, Y and Z values are tested; the accuracies and the
        /// beacon code are not checked.
        /// </summary>
        private static bool IsObservationValid(UsblObservation observation)
        {
            if (observation != null)
            {
                return observation.XValue.IsValid && observation.YValue.IsValid && observation.ZValue.IsValid;
            }
            return false;
        }

        private void UpdateComparison(UsblObservation currentObs, UsblObservation baseObs)
        {
        }

        public override void SetBaseObservation(UsblObservation value)
        {
        }
    }
}
