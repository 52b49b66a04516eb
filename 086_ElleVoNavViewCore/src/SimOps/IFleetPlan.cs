using System.Collections.Generic;
using ElleVo.Common.Interfaces;

namespace ElleVo.NavViewCore.SimOps
{
    /// <summary>
    /// A named plan of vessel positions for simultaneous operations, found by its Id.
    /// </summary>
    public interface IFleetPlan : IUniqueName
    {
        IReadOnlyList<VesselPosition> Vessels { get; }
    }
}
