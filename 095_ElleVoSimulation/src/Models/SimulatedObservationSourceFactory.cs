/*
 * Builds a SimulatedObservationSource from an XML element by asking SimulationStrategyFactory for
 * the matching strategy. When no strategy is returned, the result is null instead of a source
 * wrapping nothing.
 */
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.Common.Observations;

namespace ElleVo.Simulation.Models
{
    [XmlNamedSerializer("SimulationSource", typeof(SimulatedObservationSource))]
    internal static class SimulatedObservationSourceFactory
    {
        public static SimulatedObservationSource Create(XElement element)
        {
            var simulationStrategy = SimulationStrategyFactory.FromElement(element);
            if (simulationStrategy != null)
            {
                var source = new SimulatedObservationSource(simulationStrategy);
                return source;
            }
            return null;
        }
    }
}
