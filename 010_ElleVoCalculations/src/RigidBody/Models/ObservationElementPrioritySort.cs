using System.Collections.Generic;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.Models;

/// <summary>
/// Compare and sort observation element using priority.
/// Element with lower priority index (higher priority) is ranked first.
/// </summary>
/// <typeparam name="T">ObservationSource</typeparam>
/// <typeparam name="TU">Observation</typeparam>
/// <typeparam name="TV">SensorConfig</typeparam>
public class ObservationElementPrioritySort<T, TU, TV> : IComparer<T> where T : ObservationSource<TU, TV> where TU : Observation, ILerp<TU> where TV : SensorConfig
{
    /// <summary>
    /// Orders ascending by PriorityIndex, so index 0 sorts first; nulls sort before every non-null
    /// source.
    /// </summary>
    public int Compare(T obj1, T obj2)
    {
        if (obj1 == null && obj2 == null) return 0;
        if (obj1 == null) return -1;
        if (obj2 == null) return 1;

        // Equal indices compare as 0, and List.Sort is not stable, so sources sharing an index may
        // end up in either order.
        return obj1.PriorityIndex.CompareTo(obj2.PriorityIndex);
    }
}
