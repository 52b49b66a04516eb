/*
 * Untyped observation source contract: a loadable, uniquely named input with a priority index,
 * flags for usage, validity, activity and staleness, a maximum age, XML persistence, and a
 * status-changed event raised through NotifyStatusChanged.
 */
using System;
using System.Xml.Linq;

using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
    public interface IObservationSource : ILoadable, IUniqueName
    {
        int PriorityIndex { get; }

        bool IsUsed { get; }

        bool IsValid { get; }

        bool IsActive { get; set; }

        bool IsStale { get; }

        bool PlotCalcView { get; set; }

        TimeSpan MaxAge { get; }

        DataSource DataSource { get; }

        XElement ToXElement(XName name);

        void FromXElement(XElement element);

        event EventHandler<EventArgs>? StatusChanged;

        void NotifyStatusChanged();
    }
}
