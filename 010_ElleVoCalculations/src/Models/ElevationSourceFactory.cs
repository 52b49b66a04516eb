/*
 * Builds an ElevationSource from its saved XML. It first chooses the observation strategy named in
 * the Strategy child, then lets the source read its own settings. Real-Time and Simulated
 * strategies are recognized, a Simulated one only with a nested Fixed strategy, and anything else
 * yields null.
 */
using System;
using System.Xml.Linq;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
    internal static class ElevationSourceFactory
    {
        public static ElevationSource Create(XElement element, ObservationProvider<PitchRollObservation> pitchRollDataProvider)
        {
            IObservationStrategy<ElevationObservation> observationStrategy = null;

            var strategyElement = element.Element("Strategy");
            // A missing Strategy child or Type attribute throws NullReferenceException here.
            string type = strategyElement.Attribute("Type").Value;
            
            switch (type)
            {
                case "Real-Time":
                    observationStrategy = new RealTimeObservationStrategy<ElevationObservation>(strategyElement);
                    break;

                case "Simulated":
                    var subStrategyElement = strategyElement.Element("Strategy");
                    string subType = subStrategyElement.Attribute("Type").Value;
                    if (subType == "Fixed")
                    {
                        observationStrategy = new SimulatedObservationStrategy<ElevationObservation, FixedElevation>(new FixedElevation(subStrategyElement));
                    }
                    break;
            }

            if (observationStrategy != null)
            {
                // A missing Id attribute gets a fresh Guid, so such XML produces a different
                // identity on each load.
                Guid id = (Guid?)element.Attribute("Id") ?? Guid.NewGuid();
                var heading = new ElevationSource(id, observationStrategy, pitchRollDataProvider);
                // FromXElement runs after construction so that priority, usage, maximum age and
                // elevation configuration overwrite the constructor defaults.
                heading.FromXElement(element);
                return heading;
            }

            return null;
        }

        public static ElevationSource Create(XElement element, IBodyStateObservationProvider bodyStateObservationProvider)
        {
            // Takes the pitch/roll provider from the body-state provider and delegates to the
            // overload above.
            return Create(element, bodyStateObservationProvider.PitchRollDataProvider);
        }
    }
}
