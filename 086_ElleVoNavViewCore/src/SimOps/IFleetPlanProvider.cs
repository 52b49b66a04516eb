/*
 * Finds a fleet plan by Guid, shows one asynchronously, or creates one from an Id, name and vessel
 * positions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElleVo.NavViewCore.SimOps
{
    public interface IFleetPlanProvider
    {
        IFleetPlan FindFleetPlan(Guid id);

        Task ShowFleetPlan(Guid id);

        Task CreateFleetPlan(Guid id, string name, IReadOnlyList<VesselPosition> vessels);
    }
}
