/*
 * Exposes, under a unique name, the simulation strategies that a provider offers.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Simulation.Models;
using System.Collections.Generic;

namespace ElleVo.Simulation
{
    public interface ISimulationProvider : IUniqueName
    {
        IEnumerable<ISimulationStrategy> SimulationStrategies { get; }
    }
}
