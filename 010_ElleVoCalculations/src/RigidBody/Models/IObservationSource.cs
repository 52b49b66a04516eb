/*
 * Rigid-body source contract without loading or XML persistence: age limit, usage, data source,
 * priority, validity, activity, staleness and status notification.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.Models
{
    public interface IObservationSource : IUniqueName
    {
        TimeSpan MaxAge { get; }
        bool IsUsed { get; }
        DataSource DataSource { get; }
        int PriorityIndex { get; }

        bool IsValid { get; }

        bool IsActive { get; set; }

        bool IsStale { get; }

        event EventHandler<EventArgs>? StatusChanged;

        void NotifyStatusChanged();
    }
}
