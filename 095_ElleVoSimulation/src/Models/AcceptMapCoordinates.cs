/*
 * Gathers, from the injected provider's simulation strategies, those that can themselves accept
 * coordinates, and exposes them as a read-only child list under the name "Simulations". It acts
 * only as a grouping node. Both CanProcess overloads return false, so the two Process overloads,
 * which throw NotSupportedException, are reached only if a caller skips CanProcess.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;

namespace ElleVo.Simulation.Models
{
    /// <summary>
    /// NonShared makes MEF build a separate instance, with its own child list, for each import.
    /// </summary>
    [Export(typeof(IAcceptCoordinates))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class  AcceptMapCoordinates : IAcceptCoordinates
    {
        private readonly List<IAcceptCoordinates> children;

        [ImportingConstructor]
        public AcceptMapCoordinates(ISimulationProvider simulationProvider)
        {
            children = new List<IAcceptCoordinates>();
            foreach (var simulationObject in simulationProvider.SimulationStrategies)
            {
                if (simulationObject is IAcceptCoordinates child)
                    children.Add(child);
            }

            // Children wraps the same list rather than a copy, so the Clear in Dispose also
            // empties what readers of Children see.
            Children = children.AsReadOnly();
        }


        public string DisplayName => "Simulations";
        public IReadOnlyList<IAcceptCoordinates> Children { get; }

        public bool CanProcess(Projected2D coordinate)
        {
            return false;
        }

        public void Process(Projected2D coordinate)
        {
            throw new System.NotSupportedException();
        }

        public bool CanProcess(IList<Projected2D> coordinates)
        {
            return false;
        }

        public void Process(IList<Projected2D> coordinates)
        {
            throw new System.NotSupportedException();
        }

        public void Dispose()
        {
            this.children.Clear();
        }
    }
}
