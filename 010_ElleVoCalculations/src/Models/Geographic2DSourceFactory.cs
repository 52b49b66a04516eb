/*
 * Builds a Geographic2DSource from XML. The Type attribute of the Strategy child selects the
 * observation strategy, the source is created with the heading and pitch/roll providers of the
 * body-state provider, and the source then loads its remaining state from the same element.
 */
using ElleVo.NavViewCore.Observations;
using System;
using System.Xml.Linq;

namespace ElleVo.Calculations.Models
{
    static class Geographic2DSourceFactory
    {
        public static Geographic2DSource Create(XElement element, IBodyStateObservationProvider bodyStateObservationProvider)
        {
            IObservationStrategy<Geographic2DObservation> strategy = null;
            var stratElement = element.Element("Strategy");
            // A missing Strategy element or Type attribute throws here.
            string type = stratElement.Attribute("Type").Value;
            switch (type)
            {
                case RealTimeObservationStrategy<Geographic2DObservation>.TypeName:
                    strategy = new RealTimeObservationStrategy<Geographic2DObservation>(stratElement);
                    break;
                case SimulatedObservationStrategy<Geographic2DObservation>.TypeName:
                    string simType = stratElement.Element("Strategy").Attribute("Type").Value;
                    break;
            }

            if (strategy != null)
            {
                // Uses the Id attribute when it is present, otherwise a fresh Guid.
                var item = new Geographic2DSource(element.Attribute("Id") is XAttribute ? (Guid)element.Attribute("Id") : Guid.NewGuid(), strategy, bodyStateObservationProvider.HeadingDataProvider, bodyStateObservationProvider.PitchRollDataProvider);
                item.FromXElement(element);
                return item;
            }

            // Null when no strategy was built for the given type.
            return null;
        }
    }
}
